// Stand-in for the Unity engine: Selectable, with real selection through the EventSystem and
// navigation to the explicit neighbours.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        private bool m_Interactable = true;

        public Navigation navigation { get; set; }

        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                EventSystem system = EventSystem.current;
                if (!value && system != null && system.currentSelectedGameObject == gameObject)
                {
                    system.SetSelectedGameObject(null);
                }
            }
        }

        public virtual void Select()
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        /// <summary>
        /// These four give only the explicit neighbour or null; Unity also searches by position in
        /// its automatic navigation modes.
        /// </summary>
        public Selectable FindSelectableOnUp()
        {
            return navigation.selectOnUp;
        }

        public Selectable FindSelectableOnDown()
        {
            return navigation.selectOnDown;
        }

        public Selectable FindSelectableOnLeft()
        {
            return navigation.selectOnLeft;
        }

        public Selectable FindSelectableOnRight()
        {
            return navigation.selectOnRight;
        }
    }
}
