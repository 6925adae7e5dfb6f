/*
 * A screen effect that registers itself with a camera's PostProcessFX. That component ticks it
 * each frame and blits the image through its material, using the curve-driven Intensity.
 */
using UnityEngine;

public class PostAnimationFX : MonoBehaviour 
{
    public Material ScreenMat;
    Material replacementMat;
    public AnimationCurve IntensityCurve;

    public float Intensity;
    float CurTime;
    bool playing;
    public PostProcessFX CamFX;
    public bool bLooping;

    public float lifetime = 1.0f;

    void Awake()
    {
        CurTime = 0;
    }

    public void PlayFX( GameObject MainCam )
    {
        // Each play builds a new material copy, and the effect is registered once in the given
        // camera's list.
        replacementMat = new Material(ScreenMat);
        playing = true;
        CurTime = 0;
        CamFX = MainCam.GetComponent<PostProcessFX>();
        CamFX.FX.Remove( this );
        // Adding it again puts the effect at the end of the list, so it is applied after the
        // others.
        CamFX.FX.Add( this );
        // Ticking with zero fills Intensity from the start of the curve before the first render.
        TickFX( 0 );

    }

    public void Loop()
    {
        CurTime = 0;
    }

    public void Play()
    {
        PlayFX( WorldManager.s_worldCamera.gameObject );
    }

    public void SetFloat( float val )
    {
        replacementMat.SetFloat("_Intensity", val);
    }
    public Material GetMat()
    {
        return replacementMat;
    }

    public bool TickFX( float deltaTime )
    {
        bool ranOutOfTime = false;
        if( playing && CurTime <= lifetime )
        {
            // The curve is sampled before time advances. For example, lifetime 1 with steps of 0.4
            // samples 0, 0.4 and 0.8; the next call then removes the effect and returns true.
            Intensity = IntensityCurve.Evaluate( CurTime );
            CurTime += deltaTime;
        }
        else if( CurTime > lifetime && !bLooping )
        {
            playing = false;
            CamFX.FX.Remove( this );
            CurTime = 0;
            ranOutOfTime = true;
        }

        return ranOutOfTime;
    }

    public void Stop()
    {
        playing = false;
        CamFX.FX.Remove( this );
        CurTime = 0;
    }
}
