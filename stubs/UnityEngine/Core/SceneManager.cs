// Stand-in for the Unity engine: the UnityEngine.SceneManagement namespace (src/ only names it in a using line).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
