// Stand-in for the Unity engine: EventTrigger, whose pointer handlers subclasses override.
namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour
    {
        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
