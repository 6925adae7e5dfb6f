// Stand-in for the Unity engine: PointerEventData, the data of a pointer event.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
    }
}
