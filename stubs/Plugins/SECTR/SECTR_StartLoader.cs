// Stand-in for SECTR Stream: SECTR_StartLoader, holding only its Paused flag.
using UnityEngine;

public class SECTR_StartLoader : MonoBehaviour
{
    public bool Paused;
}
