/*
 * Serializable data holder for a speaker, material, time and fired flag.
 */
using UnityEngine;

[System.Serializable]
public class VoiceNotify 
{
	public bool VoiceOn;
	public Material SpeakerMaterial;
	public string Speaker;
	public float time;
	public bool fired;
}
