// Stand-in for the Unity engine: LayerMask over a fixed table of the named layers (Unity's built-ins and the game's).
namespace UnityEngine
{
    /// <summary>
    /// Layer names come from a fixed table built once here, not from the project's layer settings
    /// as in Unity; a name not in the table gives -1, as in Unity.
    /// </summary>
    public struct LayerMask
    {
        private static readonly string[] s_layerNames = BuildLayerNames();

        private int m_mask;

        private static string[] BuildLayerNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            string[] game = { "Terrain", "Player", "PlayerGhost", "Ghost", "GhostIgnoreRaycast", "PlayerOnlyCollision",
                "ZapWall", "VisBlocker", "PathMask", "SpaceDungeon", "SpaceDungeonPathMask", "BloodAdded", "ReduxPlacement", "EditorOnly" };
            for (int i = 0; i < game.Length; i++)
            {
                names[8 + i] = game[i];
            }
            names[22] = "TransGhostLayer";
            names[25] = "Map";
            return names;
        }

        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : System.Array.IndexOf(s_layerNames, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < 32 && s_layerNames[layer] != null ? s_layerNames[layer] : "";
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_mask = intVal;
            return mask;
        }
    }
}
