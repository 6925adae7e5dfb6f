// Stand-in for Standard Assets' Vignetting image effect: the camera's death effect, switched on and off; nothing is drawn.
using UnityEngine;

public class Vignetting : MonoBehaviour
{
}
