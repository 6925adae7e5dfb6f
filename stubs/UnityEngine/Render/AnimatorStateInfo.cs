// Stand-in for the Unity engine: AnimatorStateInfo (the state an Animator was last told to play).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string m_name;

        internal AnimatorStateInfo(string name)
        {
            m_name = name;
        }

        internal static string ShortName(string name)
        {
            return name.Substring(name.LastIndexOf('.') + 1);
        }

        // Matches the state's name with or without its layer path.
        public bool IsName(string name)
        {
            return m_name != null && name != null && ShortName(name) == ShortName(m_name);
        }
    }
}
