/*
 * Sets a light's intensity from an AnimationCurve sampled at the effect time while Playing and
 * before LifeTime.
 */
using UnityEngine;

public class LightAnimationFX : FXBase
{
    public Light AnimatedLight;
    public AnimationCurve LightIntensity;

    public override void PlayFX()
    {
        Playing = true;
    }

    public override void TickFX( float CurTime )
    {
        if( Playing && CurTime < LifeTime )
        {
            AnimatedLight.intensity = LightIntensity.Evaluate( CurTime );
            // A resulting intensity of zero or below switches the light off.
            if( AnimatedLight.intensity <= 0 )
            {
                AnimatedLight.enabled = false;
            }
            else
            {
                AnimatedLight.enabled = true;
            }
        }
        else if( Playing && CurTime >= LifeTime )
        {
            // Once LifeTime is reached, the light keeps its last intensity and enabled state.
            Playing = false;
        }
    }
}
