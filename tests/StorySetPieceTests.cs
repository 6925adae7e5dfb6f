public class StorySetPieceTests
{
}
