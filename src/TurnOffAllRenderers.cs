/*
 * On start, disables the renderer and collider of this object and of every descendant, handling
 * children before their parent; objects lacking either component are left as they are.
 */
using UnityEngine;

public class TurnOffAllRenderers : MonoBehaviour
{
    void Start()
    {
        ProcessChildren(transform);
    }

    void ProcessChildren (Transform curTransform)
    {
        // Both branches disable the same components; a leaf simply skips the recursion.
        if (curTransform.childCount > 0)
        {
            int childCount = curTransform.childCount;
            for (int Index = 0; Index < childCount; Index ++)
            {
                ProcessChildren(curTransform.GetChild(Index));
            }

            if (!!curTransform.renderer)
                curTransform.renderer.enabled = false;

            if (!!curTransform.collider)
                curTransform.collider.enabled = false;
        }
        else
        {
            if (!!curTransform.renderer)
                curTransform.renderer.enabled = false;

            if (!!curTransform.collider)
                curTransform.collider.enabled = false;
        }
    }
}
