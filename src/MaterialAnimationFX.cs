/*
 * Animates one property of the material returned by FXManager.ReplaceSharedMaterial, using an
 * AnimationCurve sampled at the effect time until LifeTime.
 */
using UnityEngine;

public class MaterialAnimationFX : FXBase
{
    public Material AnimatedMaterial;
    Material replacementMat;
    private Renderer m_affectedRenderer = null;

    public enum EffectType
    {
        FloatParameter,
        FadeAlpha,
    };

    public string ParameterName;
    public AnimationCurve ParameterValue;
    public EffectType MaterialEffect;

    public override void PlayFX()
    {
        // replacementMat is assigned only here, so PlayFX must come before the ticks that use it.
        replacementMat = FXManager.ReplaceSharedMaterial( AnimatedMaterial );
        Playing = true;
    }

    public override void TickFX( float CurTime )
    {
        if( Playing && CurTime < LifeTime )
        {
            switch( MaterialEffect )
            {
                case EffectType.FloatParameter:
                    replacementMat.SetFloat( ParameterName, ParameterValue.Evaluate( CurTime ) );
                    break;
                case EffectType.FadeAlpha:
                    Color curMatColor = replacementMat.GetColor(ParameterName);
                    // FadeAlpha reads ParameterName as a colour, keeps its RGB and replaces only
                    // the alpha, which is capped at 1 but has no lower limit.
                    Color newMatColor = new Color( curMatColor.r, curMatColor.g, curMatColor.b, Mathf.Min( ParameterValue.Evaluate( CurTime ), 1.0f ) );
                    replacementMat.SetColor( ParameterName, newMatColor );
                    break;
            }
        }
        else if( Playing && CurTime >= LifeTime )
        {
            // After LifeTime the property keeps its last value.
            Playing = false;
        }

    }
}
