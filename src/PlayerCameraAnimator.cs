/*
 * Moves the main camera, and in VR mode the hands, through a three-phase scripted move: it lerps
 * into an offset camera, holds with the player placed at the root camera, then lerps back.
 * StartAnim resets the timer and sets LerpingIn. Update runs whichever phase flags are set; each
 * phase evaluates Curve at the elapsed scaled time and hands off to the next phase when the curve
 * value or the scene length crosses a threshold. LateUpdate holds the hand root bone at its
 * starting local pose during every phase and, when the move finishes, may crossfade the hands to
 * an idle clip. RootCam and OffsetCam are cleared at the end of each move.
 */
using UnityEngine;

public class PlayerCameraAnimator : MonoBehaviour 
{   
    public Transform RootCam;
    public Transform OffsetCam;

    public float LerpInTime = 0.5f;
    public float LerpOutTime = 0.5f;
    
    public AnimType AType = AnimType.Override;
    
    private Vector3 OriginalOffset;
    private Quaternion OriginalRotation;
    private GameObject m_mainCam;
    
    private Vector3 HandPosition = new Vector3(0, 0, 0);
    
    private bool LerpingIn;
    private bool LerpingOut;
    public bool Animating;
	

    public AnimationClip CurAnim;
    public float AnimLength;

    private Vector3 RootLastPos;
    private Quaternion RootLastRot;
    
    private Vector3 OffsetLastPos;
    private Quaternion OffsetLastRot;
    
    public float CurAnimTime;

    private Vector3 StartPos;
    private Quaternion StartRot;

    public AnimationCurve Curve;

    private Transform HandsRoot;
	private Vector3	m_handRootOrigPos;
	private Quaternion m_handRootOrigRot;

    //VR STUFF
    private Quaternion HandRotation;
    private bool VRMode = false;
    private OVRPlayerController VRController;
	private OVRCameraController m_VRCamController;

    private GameObject Hands;
    private Transform HandsParent;
    private Vector3 HandOffset;
    
    private Quaternion VRYRot;

    private bool Finalisehands;

    public enum AnimType
    {
        Additive,
        Override,
    }
	
	private Vector3			m_GroundPos;
	private bool			m_usePlayerEndPosition;

	private float						m_sceneLength;

	private ScriptedSequenceEndCondition m_endCondition;
	
	
    // Use this for initialization
    void Start() 
	{
        // Finding the OVR camera controller object turns on VR mode; otherwise the camera tagged
        // MainCamera is used.
        m_mainCam = GameObject.Find("OVRCameraController");

        if (m_mainCam)
        {
            VRMode = true;
            VRController = GetComponent<OVRPlayerController>();
			m_VRCamController = m_mainCam.GetComponent<OVRCameraController>();
        }
        else
        {
            m_mainCam = GameObject.FindGameObjectWithTag("MainCamera");
        }
        

        Hands = GameObject.Find("HandsBase");
        if (Hands)
        {
            HandsParent = Hands.transform.parent;
            HandsRoot = GameObject.Find("HandsBase").transform.FindChild("Bone01");
			// This starting local pose of the hand root is what LateUpdate puts back during every
			// phase.
			m_handRootOrigPos = HandsRoot.transform.localPosition;
			m_handRootOrigRot = HandsRoot.transform.localRotation;
            HandRotation = HandsRoot.localRotation;
            HandOffset = Hands.transform.localPosition;
            Debug.Log("PlayerCameraAnimator: HandsAssigned from parent " + HandsParent.name);
        }

        // The camera's local resting pose, which LerpOut restores when it finishes.
        OriginalOffset = m_mainCam.transform.localPosition;
        OriginalRotation = m_mainCam.transform.localRotation;
    }

    // Update is called once per frame
    void Update()
    {
		// Nothing advances while app execution is paused, so every phase timer freezes.
		if(GlobalManagers.s_isAppExecutionPaused)
			{
				return;
			}
        // The phases are checked in order, so a phase that hands off in this frame lets the next
        // phase run in the same frame.
        if (LerpingIn)
        {
            LerpIn();
        }

        if (Animating)
        {
            Animate();
        }

        if (LerpingOut)
        {
            LerpOut();
        }
    }

    void LateUpdate()
    {
  		if(GlobalManagers.s_isAppExecutionPaused)
		{
			return;
		}
        // Runs after animation, so it overwrites the hand root's animated pose every frame while
        // the move lasts.
        if (LerpingIn && HandsRoot)
        {
            HandsRoot.localPosition = m_handRootOrigPos;
            HandsRoot.localRotation = m_handRootOrigRot;
        }

        if (Animating && HandsRoot)
        {
            HandsRoot.localPosition = m_handRootOrigPos;
			HandsRoot.localRotation = m_handRootOrigRot;
           
        }

        if (LerpingOut && HandsRoot)
        {
            HandsRoot.localPosition = m_handRootOrigPos;
	        HandsRoot.localRotation = m_handRootOrigRot;
		}

        if (Finalisehands && HandsRoot)
        {
			HandsRoot.localPosition = m_handRootOrigPos;
	        HandsRoot.localRotation = m_handRootOrigRot;

            // The idle crossfade is skipped if the hands are still playing, if the player is in
            // SkyBastard input mode, or if the sequence's end condition is NoInput.
            if (!Hands.animation.isPlaying && WorldManager.s_PlayerInputScript.m_PlayerInputType != PlayerInputMode.SkyBastard && m_endCondition != ScriptedSequenceEndCondition.NoInput)
            {
                Hands.animation.CrossFade("Idlebase", 0.1f);
            }

            // The idle check runs only once per finished move.
            Finalisehands = false;
        }
    }

    void LerpIn()
    {
        // Each frame, the camera covers a fraction t of the remaining gap to OffsetCam; for
        // example, t = 0.2 closes a fifth of the gap in this frame.
        float t = Curve.Evaluate(CurAnimTime);

        if (t < 1.0f)
        {
            if (OffsetCam)
            {
                m_mainCam.transform.position = Vector3.Lerp(m_mainCam.transform.position, OffsetCam.position, t);
                

                if (!VRMode)
                {
                    m_mainCam.transform.rotation = Quaternion.Lerp(m_mainCam.transform.rotation, OffsetCam.rotation, t);
                }
                else
                {
                    // VRStuff
                    m_VRCamController.SetYRotation(Quaternion.Lerp(VRYRot, RootCam.rotation, t).eulerAngles.y);
                }
            }
            
            CurAnimTime += UtilityMethods.GetSafeDeltaScaledTime();
        }
        else
        {
            LerpingIn = false;
            Animating = true;
            CurAnimTime += UtilityMethods.GetSafeDeltaScaledTime();
            // When the curve reaches 1, the camera is parented to OffsetCam so it follows it
            // during the hold.
            m_mainCam.transform.parent = OffsetCam;

            if (VRMode)
            {
                m_VRCamController.SetYRotation(RootCam.rotation.eulerAngles.y);
            }
        }
    }

    void Animate()
    {
        float t = Curve.Evaluate(CurAnimTime);
        
        // The hold lasts while the curve stays at or above 1 and the elapsed time is under the
        // scene length; the first frame where either fails ends it.
        if (t >= 1.0f && CurAnimTime < m_sceneLength)
        {
            if (VRMode)
            {
                // In VR the hands are attached to the camera during the hold, so they follow it.
                Hands.transform.parent = m_mainCam.transform;
                Hands.transform.localPosition = HandOffset;
                Hands.transform.localRotation = Quaternion.identity;
            }

            if (RootCam)
            {
                // The player object follows RootCam while the camera sits at zero local offset
                // under OffsetCam.
                transform.position = RootCam.position;
                transform.rotation = RootCam.rotation;
            }

            if (OffsetCam)
            {
                m_mainCam.transform.localPosition = Vector3.zero;
                m_mainCam.transform.localRotation = Quaternion.identity;
            }

            CurAnimTime += UtilityMethods.GetSafeDeltaScaledTime();
        }
        else
        {
            Animating = false;
            LerpingOut = true;
            CurAnimTime += UtilityMethods.GetSafeDeltaScaledTime();
            
            CharacterController myCollider = collider as CharacterController;
            RaycastHit hit;
            
            // Casts up to 4 units down from the collider's centre and puts the body half its
            // height above the hit point; with no hit, the body stays where it is.
            if (Physics.Raycast(collider.bounds.center, Vector3.down, out hit, (4.0f)))
            {
                m_GroundPos = hit.point + new Vector3(0.0f, collider.bounds.extents.y, 0.0f);
            }
            else
            {
                m_GroundPos = transform.position;
            }

            
            if (VRMode)
            {
                Hands.transform.parent = HandsParent;
                Hands.transform.localPosition = HandOffset;
                Hands.transform.localRotation = Quaternion.identity;
            }
            // Moving through the CharacterController, rather than setting the position, lets it
            // collide on its way to the ground point.
            myCollider.Move(m_GroundPos - transform.position);
            
            // The camera is a child of the player again before the lerp back begins.
            m_mainCam.transform.parent = transform;
            LerpOut();
        }
    }

    public void StartAnim(AnimationClip Anim, float sceneLength,ScriptedSequenceTrigger owningSequence)
	{
		StartAnim(Anim, sceneLength, false, owningSequence);
 	}

	public void StartAnim(AnimationClip Anim, float sceneLength, bool bUsePlayerEndPosition, ScriptedSequenceTrigger owningSequence)
    {

		// Without an owning sequence, m_endCondition keeps its value from the previous move.
		if( owningSequence )
		{
			m_endCondition = owningSequence.m_endCondition;
		}

		m_sceneLength = sceneLength;
		m_usePlayerEndPosition = bUsePlayerEndPosition;
        if (VRMode)
        {
            // In VR, tracking stops rotating yaw and player control is disabled until LerpOut
            // finishes, while the camera follows OffsetCam's orientation.
            m_VRCamController.SetTrackerRotatesY(false);
             
            VRController.InitializeInputs();
            VRController.enabled = false;
            // The starting rotation that LerpIn uses for its yaw lerp.
            VRYRot = m_mainCam.transform.rotation;

            m_VRCamController.FollowOrientation = OffsetCam;

        }

        // Resetting the timer to 0 makes each phase evaluate Curve from its start.
        CurAnimTime = 0;
        AnimLength = Anim.length;
        LerpingIn = true;
        StartPos = transform.position;
        StartRot = transform.rotation;
    }

    void LerpOut()
    {
        float t = Curve.Evaluate(CurAnimTime);
		
        // If Animate ended because the scene length was reached, this branch is skipped and the
        // move finishes at once. The lerp back plays only when the curve drops below 1 before
        // that.
        if ((t > 0.0f) && (CurAnimTime < m_sceneLength))
        {
            // When the player end position flag is set, the player keeps its own rotation during
            // the lerp back.
            if (RootCam & !m_usePlayerEndPosition)
            {
                transform.rotation = RootCam.rotation;
            }

            if (OffsetCam)
            {
                // Each frame lerps from the original offset toward the current position, so as t
                // falls toward 0 the camera closes in on OriginalOffset.
                m_mainCam.transform.localPosition = Vector3.Lerp(OriginalOffset, m_mainCam.transform.localPosition, t);
                m_mainCam.transform.localRotation = Quaternion.Lerp(OriginalRotation, OffsetCam.localRotation, t);
            }

            CurAnimTime += UtilityMethods.GetSafeDeltaScaledTime();
        }
        else
        {
            if(RootCam)
            {
                transform.rotation = RootCam.rotation;
            }

            if (OffsetCam)
            {
                m_mainCam.transform.localPosition = OriginalOffset;
                m_mainCam.transform.localRotation = OriginalRotation;
                m_mainCam.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            if (VRMode)
            {
                VRController.enabled = true;
                VRController.InitializeInputs();

                m_VRCamController.FollowOrientation = null;

                m_VRCamController.SetTrackerRotatesY(true);
            }

            LerpingOut = false;
            // Makes LateUpdate reset the hand root and, when the conditions allow, crossfade the
            // hands to idle.
            Finalisehands = true;
            // Clearing both cameras means they have to be assigned again before the next move.
            RootCam = null;
            OffsetCam = null;

            RootLastPos = new Vector3(0, 0, 0);
            OffsetLastPos = new Vector3(0, 0, 0);
            RootLastRot = Quaternion.identity;
            OffsetLastRot = Quaternion.identity;
            CurAnimTime = 0;
        }
    }
}
