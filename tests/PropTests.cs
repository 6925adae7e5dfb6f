public class PropTests
{
}
