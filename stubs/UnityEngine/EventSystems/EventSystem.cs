// Stand-in for the Unity engine: EventSystem, current while enabled, keeping the selected object.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private GameObject m_CurrentSelected;

        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        /// <summary>
        /// Only stores the object; Unity also sends deselect and select events.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            m_CurrentSelected = selected;
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
