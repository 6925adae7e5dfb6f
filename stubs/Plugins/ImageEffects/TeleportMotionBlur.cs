// Stand-in for the motion-blur image effect TeleportMotionBlur (keeps its strength; nothing is drawn).
using UnityEngine;

public class TeleportMotionBlur : MonoBehaviour
{
    public float velocityScale = 1f;
}
