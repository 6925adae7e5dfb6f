// Stand-in for the Steam client (Steamworks.NET): Packsize.Test; there is no native struct packing to get wrong.
namespace Steamworks
{
    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }
}
