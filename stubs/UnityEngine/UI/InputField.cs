// Stand-in for the Unity engine: UI InputField, keeping its text (typing is not simulated).
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
