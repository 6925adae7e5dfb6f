using UnityEngine;
using UnityEngine.UI;

/// <summary>The screen manager's canvas prefabs, with the named children its screens look up.</summary>
public static partial class GameScenes
{
    static void AddScreenPrefabs(TMCScreenManager screens)
    {
    }
}
