// Stand-in for SECTR Audio: SECTR_AudioEnvironmentTrigger (named by type only in src/).
using UnityEngine;

public class SECTR_AudioEnvironmentTrigger : MonoBehaviour
{
}
