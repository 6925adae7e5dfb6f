// Stand-in for the Unity engine: Screen (size, full-screen mode, display modes, Unity 4 cursor flags) and Resolution.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        // The display's modes, smallest to largest as Unity lists them; the largest is the default screen size.
        static readonly int[] s_modes = { 800, 600, 1024, 768, 1280, 720, 1280, 800, 1366, 768, 1440, 900, 1600, 900, 1680, 1050, 1920, 1080 };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static bool showCursor { get; set; } = true;
        public static bool lockCursor { get; set; }

        public static Resolution[] resolutions
        {
            get
            {
                Resolution[] modes = new Resolution[s_modes.Length / 2];
                for (int i = 0; i < modes.Length; i++)
                {
                    modes[i] = new Resolution { width = s_modes[2 * i], height = s_modes[2 * i + 1], refreshRate = 60 };
                }
                return modes;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            SetResolution(1920, 1080, true);
            showCursor = true;
            lockCursor = false;
        }
    }
}
