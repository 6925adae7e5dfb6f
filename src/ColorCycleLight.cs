/*
 * Each frame while its light's intensity is positive, recolours it from sine waves of unscaled
 * time, so it keeps cycling even when time scale is zero.
 */
using UnityEngine;

public class ColorCycleLight : MonoBehaviour {

	// Update is called once per frame
	void Update () 
	{
		if(light.intensity>0)
		{
						float r = Mathf.Sin (Time.unscaledTime * 9.9f) * 0.5f + 0.5f;
						// Clamped rather than remapped to 0..1, so the final blend toward cyan is
						// off about half of each cycle.
						float b = Mathf.Max (Mathf.Sin (Time.unscaledTime * 5.5f + .3f), 0.0f);
						float g = Mathf.Sin (Time.unscaledTime * 6.8f + .8f) * 0.5f + 0.5f;

						Color cycleColor = Color.Lerp (Color.Lerp (Color.Lerp (Color.yellow, Color.cyan, r), Color.magenta, g), Color.cyan, b);

						light.color = cycleColor;
		}

	}
}
