public class FXTests
{
}
