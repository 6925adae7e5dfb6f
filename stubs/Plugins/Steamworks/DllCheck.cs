// Stand-in for the Steam client (Steamworks.NET): DllCheck.Test; there are no native Steam binaries to mismatch.
namespace Steamworks
{
    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }
}
