/*
 * Component that caches its GameObject's AudioSource when it starts.
 */
using UnityEngine;

public class MountainAudioProcess : MonoBehaviour {
	
	private AudioSource audioS;
	public Material[] Mats;
	public Light[] Lights;
	
	void Start()
	{

		audioS = gameObject.audio;
		
	
	}
	
	
}
