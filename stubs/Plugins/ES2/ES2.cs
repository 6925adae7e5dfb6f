// Stand-in for Easy Save 2 (ES2): file checks and deletes; a relative path is under Application.persistentDataPath.
using System.IO;
using UnityEngine;

public static class ES2
{
    internal const string kMagic = "ES2 stand-in save file 1";

    public static bool Exists(string path)
    {
        return File.Exists(FullPath(path));
    }

    public static void Delete(string path)
    {
        File.Delete(FullPath(path));
    }

    // ES2's default folder on desktop is Application.persistentDataPath: it is emptied.
    public static void DeleteDefaultFolder()
    {
        string folder = Application.persistentDataPath;
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        Directory.CreateDirectory(folder);
    }

    internal static string FullPath(string path)
    {
        return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path);
    }
}
