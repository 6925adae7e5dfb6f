// Stand-in for SECTR demos: SECTR_DemoUI, an intro message passed by a key release.
using UnityEngine;

public class SECTR_DemoUI : MonoBehaviour
{
    [Multiline]
    public string DemoMessage;

    protected bool passedIntro;

    protected virtual void OnEnable()
    {
        passedIntro = string.IsNullOrEmpty(DemoMessage);
    }

    // The intro is passed once a key is released while the message shows (at once if there is none).
    protected virtual void OnGUI()
    {
        if (!passedIntro && (string.IsNullOrEmpty(DemoMessage) || (Event.current != null && Event.current.type == EventType.KeyUp)))
        {
            passedIntro = true;
        }
    }
}
