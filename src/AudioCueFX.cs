/*
 * Holds a single public SECTR_AudioCue reference and defines no behaviour of its own.
 */
using UnityEngine;

public class AudioCueFX : MonoBehaviour 
{
	public SECTR_AudioCue AudioCue;
}
