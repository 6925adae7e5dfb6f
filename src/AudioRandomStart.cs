/*
 * Starts the AudioSource after a random 0–4 second delay, at a random pitch between RandomPitchLow
 * and RandomPitchHigh.
 */
using UnityEngine;

public class AudioRandomStart: MonoBehaviour {
	
	public float RandomPitchLow = 0.8f;
	public float RandomPitchHigh = 1.1f;
	
    void Start()
    {
		gameObject.GetComponent<AudioSource>().PlayDelayed(Random.Range(0.0f, 4.0f));
		gameObject.GetComponent<AudioSource>().pitch = Random.Range(RandomPitchLow, RandomPitchHigh);
    }
}
