// Stand-in for the Unity engine: Application (level loading through EngineHost's scene builders, Quit, paths, the UI culture's language).
namespace UnityEngine
{
    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static bool isLoadingLevel { get { return EngineHost.s_loadName != null; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static string persistentDataPath
        {
            get { System.IO.Directory.CreateDirectory(EngineHost.PersistentDataPath); return EngineHost.PersistentDataPath; }
        }
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Other UI cultures give English here, where Unity reports the actual language.
                switch (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "fr": return SystemLanguage.French;
                    case "it": return SystemLanguage.Italian;
                    case "de": return SystemLanguage.German;
                    case "es": return SystemLanguage.Spanish;
                    default: return SystemLanguage.English;
                }
            }
        }

        public static void LoadLevel(string name)
        {
            EngineHost.s_loadName = name;
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            EngineHost.s_loadName = levelName;
            EngineHost.s_loadOps.Add(new AsyncOperation());
            return EngineHost.s_loadOps[EngineHost.s_loadOps.Count - 1];
        }

        public static void Quit()
        {
            EngineHost.s_quit = true;
        }

        /// <summary>
        /// Only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        /// <summary>
        /// Saves no file, unlike Unity, which writes the screenshot.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
        }
    }
}
