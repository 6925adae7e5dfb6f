/*
 * Plays a scripted scene when a collider enters this trigger. OnTriggerEnter starts the
 * world-object animations, post effects and audio, shows the Show objects, starts the FX
 * animations and sets ScenePlaying. It also configures the player's camera animator and, when
 * MyAnim is set, starts the camera clip. Update then ticks the FX with the elapsed scene time
 * until SceneLength is reached, skipping frames while the app is paused. At that point it clears
 * ScenePlaying, resets the timer and hides the Show objects again.
 */
using UnityEngine;

public class PlayerAnimationTrigger : MonoBehaviour {
    PlayerCameraAnimator PlayerAnim;
    public AnimationClip MyAnim;
    public Animation MyAnimator;
    public AnimationCurve EaseInandOut;
    public float LerpIn = 0.4f;
    public float LerpOut = 0.4f;
    /// <summary>
    /// Length of the scene in seconds of real time; it bounds the FX ticking and is passed to the
    /// camera animator.
    /// </summary>
    public float SceneLength = 1.0f;
    public GameObject[] Show;
    public GameObject[] Hide;
    
    public PostAnimationFX[] PostFXToPlay;
    
    float CurSceneTime;
    bool ScenePlaying;
    
    public Light[] AnimatedLights;
    public AnimationCurve[] LightCurves;
    
    public FXBase[] FXAnimations;
    
    GameObject MainCam;
    
    [System.Serializable]
    public class WorldAnimations {
        public Animation AnimatedObject;
        public AnimationClip WorldClip;
    }

    public WorldAnimations[] WorldObjectAnimation;
    
    [System.Serializable]
    public class AudioCalls {
        public AudioClip SoundClip;
        public AudioSource SoundSource;
    }

    public AudioCalls[] ScriptedAudio;
	void Start () {
        // Requires an object named Player with a PlayerCameraAnimator and an Animation component
        // on this object.
        PlayerAnim = GameObject.Find("Player").GetComponent<PlayerCameraAnimator>();
        MyAnimator = gameObject.GetComponent<Animation>();
        if (MyAnim != null) {
            // The clip is added under its own name and made the default, so MyAnimator.Play() in
            // OnTriggerEnter plays it.
            MyAnimator.AddClip(MyAnim, MyAnim.name);
            MyAnimator.clip = MyAnim;
        }
        MainCam = GameObject.FindGameObjectWithTag("MainCamera");
    }
	
	void Update () {
        if (GlobalManagers.s_isAppExecutionPaused) {
            return;
        }
        
        if (ScenePlaying && CurSceneTime < SceneLength) {
            // Each FX gets the time from before this frame's increment, so the first tick gets 0.
            for (int i = 0; i < FXAnimations.Length; i++) {
               FXAnimations[i].TickFX(CurSceneTime);
            }
            CurSceneTime += UtilityMethods.GetSafeDeltaRealTime();
            
        }  
        else if(ScenePlaying && CurSceneTime >= SceneLength) {
            ScenePlaying = false;
            CurSceneTime = 0;
            for (int i = 0; i < Show.Length; i++) {
                if(Show[i].renderer)
                Show[i].renderer.enabled = false;
            if(Show[i].light)
                Show[i].light.enabled = false;
            }
        }
	}

    void OnTriggerEnter(Collider other) {
        // Any collider entering starts the scene; the other collider is not inspected.
        for ( int i = 0; i < WorldObjectAnimation.Length; i++) {
            // Each world clip is added and set as the default before Play, so Play runs that clip.
            WorldObjectAnimation[i].AnimatedObject.AddClip(WorldObjectAnimation[i].WorldClip, WorldObjectAnimation[i].WorldClip.name);
            WorldObjectAnimation[i].AnimatedObject.clip = WorldObjectAnimation[i].WorldClip;
            WorldObjectAnimation[i].AnimatedObject.Play();
        }
        for (int i = 0; i < PostFXToPlay.Length; i++) {
            PostFXToPlay[i].PlayFX(MainCam);
        }
        for (int i = 0; i < ScriptedAudio.Length; i++) {
            
            ScriptedAudio[i].SoundSource.clip = ScriptedAudio[i].SoundClip;
            ScriptedAudio[i].SoundSource.Play();
            
        }
        for (int i = 0; i < Show.Length; i++) {
            if (Show[i].renderer != null) { Show[i].renderer.enabled = true; }
            if(Show[i].light != null) { Show[i].light.enabled = true; }
        }
        for (int i = 0; i < FXAnimations.Length; i++) {
            FXAnimations[i].PlayFX();
        }
        ScenePlaying = true;
    
        // The lerp times and the ease curve are set on the player animator before StartAnim.
        PlayerAnim.LerpInTime = LerpIn;
        PlayerAnim.LerpOutTime = LerpOut;
        PlayerAnim.Curve = EaseInandOut;
        if (MyAnim != null)
        {
            // A clip requires a child RootCam with its own child OffsetCam, which become the
            // animator's camera transforms.
            PlayerAnim.RootCam = transform.FindChild("RootCam");
            PlayerAnim.OffsetCam = transform.FindChild("RootCam").FindChild("OffsetCam");

            MyAnimator.Play();
            PlayerAnim.StartAnim(MyAnim, SceneLength, null);
        }
    }
}
