using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Shared steps of the save/load, options and input-mapping tests.</summary>
static class SaveAndOptionsScene
{
    /// <summary>Game.Boot, running the scene's first 30 frames.</summary>
    public static void Boot(string scene, Action content = null)
    {
        Game.Boot(scene, frames: 30, content: content);
    }

    /// <summary>A file in the player's save folder (persistentDataPath/profile ID).</summary>
    public static string SaveFile(string name)
    {
        return Path.Combine(Application.persistentDataPath, "76561190000000001", name);
    }

    /// <summary>The active instance of a screen's canvas, such as "OptionsCanvas(Clone)".</summary>
    public static Transform Canvas(string name)
    {
        foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>())
        {
            if (canvas.name == name && canvas.transform.parent == null)
            {
                return canvas.transform;
            }
        }
        Assert.Fail(name + " not shown:\n" + string.Join("\n", Game.Log));
        return null;
    }

    public static bool Shown(string name)
    {
        return Array.Exists(UnityEngine.Object.FindObjectsOfType<Canvas>(), c => c.name == name && c.transform.parent == null);
    }

    /// <summary>Esc on the title: the options screen, once its opening inhibition is over.</summary>
    public static Transform OpenOptions()
    {
        Game.Press(KeyCode.Escape);
        Game.Run(30);
        return Canvas("OptionsCanvas(Clone)");
    }

    public static void Click(Transform canvas, string button)
    {
        canvas.Find(button).GetComponent<Button>().onClick.Invoke();
    }
}
