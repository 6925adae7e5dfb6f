using UnityEngine;

public class ButtonSpaz : MonoBehaviour {
	
	public float RandomNoise;
	Vector3 Origpos;
	
	// Use this for initialization
	void Start () {
		// The jitter is always applied around this starting local position, so the button never
		// drifts however long it shakes.
		Origpos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
		// Only x and y shake, by up to RandomNoise either way; z stays fixed so the text keeps its
		// depth.
		transform.localPosition = new Vector3(	Origpos.x + Random.Range (-RandomNoise,RandomNoise),
												Origpos.y + Random.Range (-RandomNoise,RandomNoise),
												Origpos.z);
	}
}
