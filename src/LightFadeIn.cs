/*
 * Fades a light once from zero up to its authored intensity. The light is disabled in Start, and
 * the fade advances by FadeInSpeed times the step returned by GetSafeDeltaScaledTime.
 */
using UnityEngine;

public class LightFadeIn : MonoBehaviour
{
	private Light MyLight;

	private float MyBrightness;

	public float FadeInSpeed = 4f;

	private bool FadingIn = true;

	private float LightLerp;

	private void Start()
	{
		MyLight = base.gameObject.GetComponent<Light>();
		MyLight.enabled = false;
		MyBrightness = MyLight.intensity;
	}

	private void Update()
	{
		if (FadingIn && LightLerp <= 1f)
		{
			MyLight.enabled = true;
			MyLight.intensity = Mathf.Lerp(0f, MyBrightness, LightLerp);
			LightLerp += UtilityMethods.GetSafeDeltaScaledTime() * FadeInSpeed;
		}
		else if (FadingIn && LightLerp > 1f)
		{
			// Clamping to 1 makes the last step land exactly on the authored brightness.
			LightLerp = 1f;
			MyLight.intensity = Mathf.Lerp(0f, MyBrightness, LightLerp);
			FadingIn = false;
		}
	}
}
