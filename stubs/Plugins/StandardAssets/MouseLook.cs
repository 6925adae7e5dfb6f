// Stand-in for Unity Standard Assets' MouseLook (src/ names its type only).
using UnityEngine;

public class MouseLook : MonoBehaviour
{
}
