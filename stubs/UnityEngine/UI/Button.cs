// Stand-in for the Unity engine: UI Button; onClick.Invoke() calls the listeners as a click does.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Listeners added at run time are not copied by Instantiate, as in Unity.
        [field: System.NonSerialized]
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
