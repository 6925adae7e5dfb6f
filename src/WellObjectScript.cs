using UnityEngine;
using System.Collections;
using Pathfinding;

/// <summary>
/// A well holds a view of the shared life reserve kept by LifePoolManager, so every well drains and
/// fills the same pool. It also serves as the return point after death.
/// </summary>
public class WellObjectScript : InteractableObjectScript
{
    public string m_areaDescription = string.Empty;
    
    public bool m_VisibleOnMap = true;
	
	public GameObject WellBlood;
	public Animation  WellAnimation;
	
	public bool bWellActive;
	public GameObject TeleportFX;
	
	private Renderer m_CrackRender;

	public bool m_allowSuicide = true;
	public bool m_announceDiscoveryMessage = true;
	
	private GameObject m_MainCam;
	private Vector3 m_MaincamPos;
	private Quaternion m_MainCamRot;
	private Transform m_VisibleMarker;
	private float m_flyoutTime = 1.0f;
	
	private BodyComponentPlayer body;
	
	private SECTR_AudioSource m_soundSource;

    public int m_lifeToAddToWorld = 15;

    private float m_CurrentlyDisplayedLife;
    private AnimationState m_bloodShrinkAnimState;

	[System.NonSerialized]
	private bool m_hasAwakened = false;
	
	public GameObject DeathTeleport;
	
	public static bool bTeleportingEnabled = true;

	public override void InitAwake()
	{
		// The guard is needed because SaveComponent and PreLoadComponent call this too, and they
		// can run before or after the normal Awake.
		if( m_hasAwakened )
		{
			return;
		}
		
		// The blood pool animation is a piece of geometry under the
		// transform and we cache it off to fill it later
        WellAnimation = WellBlood.GetComponent<Animation>();
        m_bloodShrinkAnimState = WellAnimation["BloodShrink"];
        // Speed is set to zero so the clip never plays on its own. The pool level is set by
        // writing the clip time directly in UpdateVisiblePool.
        m_bloodShrinkAnimState.speed = 0.0f;

        m_VisibleMarker = transform.FindChild( "BloodCenter");

		if ( m_VisibleMarker )
		{
			m_soundSource = m_VisibleMarker.GetComponent<SECTR_AudioSource>();
		}
        // This requires a child named HoleVis with a Renderer. Without one it throws, while
        // BloodCenter is allowed to be missing.
        m_CrackRender = transform.FindChild("HoleVis").GetComponent<Renderer>();
        
        m_hasAwakened = true;
        
	}
	
	// Use this for initialization
	public override void InitStart ()
	{
		GameObject cameraObject = WorldManager.s_worldCamera.gameObject;
		m_MainCam = cameraObject;
		// The camera's local pose is saved here so that FlyOut can restore it after a teleport.
		m_MaincamPos = m_MainCam.transform.localPosition;
		m_MainCamRot = m_MainCam.transform.localRotation;
				
		base.InitStart();

        // Register with LPM
        GlobalManagers gms = GlobalManagers.GetInstance();
        LifePoolManager lpm = gms.m_LifePoolManager;
        lpm.RegisterWell( this );

        // See what our blood level should be
        UpdateVisiblePool(m_CurrentlyDisplayedLife);
	}

	public void PlayerDeathTeleport( GameObject play )
	{
        if (bTeleportingEnabled)
        {
            NPCManager npcManager = GlobalManagers.GetInstance().m_NPCManager;

            body = WorldManager.s_PlayerBody;

            Vector3 colliderCenter = body.GetColliderCenter();

            // NPCs are told the position before the body moves, so they react to where the player
            // was.
            npcManager.BroadcastBrainStimToAllNPCs(null, new BrainStimPlayerTeleported(colliderCenter), colliderCenter);

            // teleporting the player sets the player's position
            body.TeleportBody(DeathTeleport.transform.position, DeathTeleport.transform.rotation, true, true);
            {
                // proper order to reset all the NPC-related stuff: LivingCreatures first then recall all apples
                npcManager.ResetLivingCreatures();
                npcManager.RecallAllApples();
            }

            // With no BloodCenter marker there is no camera flyout and no FX, only the teleport.
            if (null != m_VisibleMarker)
            {
                m_MainCam.transform.position = m_VisibleMarker.position;
                m_MainCam.transform.rotation = m_VisibleMarker.rotation;

                // Play the special FX
                if (TeleportFX)
                {
                    FXManager.PlayEffect(play, TeleportFX);
                    PostAnimationFX fxScript = this.TeleportFX.GetComponent<PostAnimationFX>();
                    if (fxScript)
                    {
                        // Input stays blocked for the FX lifetime. FlyOut waits for that block to
                        // end before it re-equips the spray.
                        TMCInputManager.InhibitInput(fxScript.lifetime);
                    }
                }

                StartCoroutine(FlyOut());
            }
        }
	}
	
	private IEnumerator FlyOut()
	{
		// Animate the camera from where it was when you met the well to the teleport position
		// over a specified time
		float timer = m_flyoutTime;
		body.m_InCutscene = false;
		while (timer > 0.0f)
		{   
			// While paused, the loop yields without using any of the flyout time.
			if (GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			
			// convert the marker position into the local space of the body so it matches with the teleport
			Vector3 markerLocal = body.transform.worldToLocalMatrix.MultiplyPoint3x4( m_VisibleMarker.position );
			
			// The 1.2 factor keeps the blend at the marker for about the first sixth of the
			// flyout. After that it eases back to the saved local pose. Real time is used, so time
			// scale does not stretch the flyout.
			m_MainCam.transform.localPosition = Vector3.Lerp(m_MaincamPos, markerLocal, Mathf.Clamp01( 1.2f * timer / m_flyoutTime));
			m_MainCam.transform.localRotation = Quaternion.Lerp(Quaternion.identity, m_MainCam.transform.localRotation, Mathf.Clamp01( 1.2f * timer / m_flyoutTime));
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			
			yield return null;	
		}
		m_MainCam.transform.localPosition = m_MaincamPos;
		m_MainCam.transform.localRotation = Quaternion.identity;
		
		// wait for input to be uninhibited, thus matching the teleporting climax
		while (TMCInputManager.IsButtonInputInhibited())
		{
			yield return null;
		}
			
		// raise the hands using the special call in the function
		if (SpraySelection.Trap == WorldManager.s_PlayerFunctionsScript.m_EquippedSpray)
		{
			// if the player is already spraying a trap, just go back to normal
			WorldManager.s_PlayerFunctionsScript.BloodLine.RaiseHandsToNormalPosition();
		}
		else
		{
			// if the player is not spraying a trap, equip the player with one of 
			// the spray traps 
			WorldManager.s_PlayerFunctionsScript.SetEquippedSpray(SpraySelection.Trap);
		}
	}
	
	/// <summary>
	/// A well has no life of its own, so these overrides do nothing on purpose.
	/// </summary>
	public override void Revive (){}
	public override void Die (){}
	public override void CheckLife(){}
	
	
	public void ActivateWell ()
	{
		// the Well will now show the life it has collected
		bWellActive = true;
	}
    /// <summary>
    /// Displayed life eases toward the real reserve at about 3 per second, as a fraction. Once it
    /// gets within 0.5, it snaps to the reserve so the easing does not go on forever.
    /// </summary>
    public void UpdateVisibleLife(float deltaSeconds, float actualLifeReserve)
    {
        if (!bWellActive)
        {
            return;
        }
        
        float delta = m_CurrentlyDisplayedLife- actualLifeReserve;
        
        // Updates stop once the gap is 0.01 or less, which also skips redrawing the pool when
        // nothing has changed.
        if (Mathf.Abs(delta) > 0.01f)
        {
            float speed = Mathf.Min((3.0f * deltaSeconds), 1.0f);
            m_CurrentlyDisplayedLife = Mathf.Lerp(m_CurrentlyDisplayedLife, actualLifeReserve, speed); // LIFE/SECOND
            
            delta = m_CurrentlyDisplayedLife - actualLifeReserve;
            if (Mathf.Abs(delta) < 0.5f)
            {
                m_CurrentlyDisplayedLife = actualLifeReserve;
            }
            UpdateVisiblePool(m_CurrentlyDisplayedLife);
        }
    }
    private void UpdateVisiblePool(float currentlyDisplayedLife)
    {
        if (!m_VisibleOnMap)
        {
            return;
        }
        
        // At 150 life the pool is full, with clip time 0. At 0 life it is empty, with clip time 1.
        // Above 150 the value is not clamped by this line.
        m_bloodShrinkAnimState.time = Mathf.Lerp(1.0f, 0.0f, currentlyDisplayedLife / 150f);

        var materials = m_CrackRender.materials;
        int materialCount = materials.Length;
        Material mat;
        // The crack glow and loop sound show only when the well is active and at least 1 life is
        // displayed.
        bool suppressVis = !(bWellActive && currentlyDisplayedLife >= 1.0f);

        // play sound loop if there is any blood
        if (m_soundSource)
        {
            if ( suppressVis )
            { 
                m_soundSource.Stop(false );
            }
            else if ( !m_soundSource.IsPlaying )
            {                            
                m_soundSource.Play();
            }
        }
        
        for (int i = 0; i < materialCount; i++)
        {
            mat = materials[i];
            if (suppressVis)
            {
                mat.SetFloat("_Active", 0.0f);
            }
            else 
            {
                mat.SetFloat("_Active", 1.0f);
            }
        }
    }
    public void AddBlood(int bloodAdded)
    {
        GlobalManagers gms = GlobalManagers.GetInstance();
        LifePoolManager lpm = gms.m_LifePoolManager;
        lpm.AddCollectiveLifeReserve(bloodAdded);
    }
    /// <summary>
    /// The return value may be less than asked for if the reserve holds less.
    /// </summary>
    public int RemoveBlood(int attemptedAmountToRemove)
    {
        GlobalManagers gms = GlobalManagers.GetInstance();
        LifePoolManager lpm = gms.m_LifePoolManager;
        int actualAmountDrained = lpm.RemoveCollectiveLifeReserve(attemptedAmountToRemove);
        return actualAmountDrained;
    }
    public override void OnFrob(BodyComponent frobber)
    {
        base.OnFrob(frobber);
        
        // Check for a teleport sequence
        ScriptedSequenceTrigger Seq = GetComponent<ScriptedSequenceTrigger>();
        if (null != Seq)
        {
            Seq.RunSequence(false);
        }  
    }

	public override Vector3 GetFillDrainFocalPoint()
	{
		if (null == m_VisibleMarker)
		{
			// no visible marker? use the center of our body.
			return transform.position;
		}
		return m_VisibleMarker.transform.position;
	}

	/// <summary>
	/// Drain is allowed only when the well is active, the reserve is not empty, the player is below
	/// max health, and the player is within DrainDistance of the focal point.
	/// </summary>
	public override bool CanStartDrain(Vector3 drainerPosition)
	{
		bool result = bWellActive;
        
		if (result)
		{
			GlobalManagers gms = GlobalManagers.GetInstance();
			LifePoolManager lpm = gms.m_LifePoolManager;
			result = lpm.GetCollectiveLifeReserve() > 0;
		}

		if (result)
		{
			BodyComponentPlayer player = WorldManager.s_PlayerBody;
			result = player.GetMaxHealth() > player.GetCurrentHealth();
		}
		
		if (result)
		{
			// test to see if the player is close enough to the wall
			float playerDist2 = WorldManager.s_PlayerFunctionsScript.DrainDistance * WorldManager.s_PlayerFunctionsScript.DrainDistance;
			Vector3 wallVector = this.GetFillDrainFocalPoint() - drainerPosition;
			float distance2 = wallVector.sqrMagnitude;
			result = distance2 < playerDist2;
		}

		return result;
	}
	
	public override bool DoLifeDrain(BodyComponentPlayer drainingPlayer)
	{
		int currentHealth = drainingPlayer.GetCurrentHealth();
		int requested = drainingPlayer.GetMaxHealth() - currentHealth;
				
		if (requested <= 0)
		{
			return false;
		}
        // This grants only what the reserve actually gave up, not the full request.
        requested = RemoveBlood(requested);
        if (requested <= 0)
        {
            return false;
        }
        drainingPlayer.SetCurrentHealth(currentHealth + requested);
		
		CheckLife();
		WorldManager.s_PlayerObjectScript.CheckLife();
		
		//Tutorial for filling the blood from a well
		GlobalManagers gms = GlobalManagers.GetInstance();
		gms.m_TutorialManager.AttemptTutorialPresentation( TutorialEnum.HowToTrap );

		return true;
	}
	
	public override bool CanStartFill(out bool notifyInsufficientLife )
	{
		// doesn't work on the well right now.
		notifyInsufficientLife = false;
		return false;
	}

	public override void StartLifeFill()
	{
		
		WorldManager.s_PlayerFunctionsScript.m_isCurrentlySprayingIntoAWell = true;
	}
	
	public override void StopLifeFill()
	{
		
		WorldManager.s_PlayerFunctionsScript.m_isCurrentlySprayingIntoAWell = false;
	}

	/// <summary>
	/// Filling pours all of the player's life into the reserve. It leaves 0 when suicide is
	/// allowed, and 1 otherwise.
	/// </summary>
	public override bool DoLifeFill(BodyComponentPlayer fillingPlayer)
	{
		int currentHealth = fillingPlayer.GetCurrentHealth();
		int minAllowedLife = m_allowSuicide ? 0 : 1;
		if (currentHealth <= minAllowedLife)
		{
			return false;
		}
		int delta = currentHealth - minAllowedLife;
		fillingPlayer.SetCurrentHealth(minAllowedLife);
		AddBlood( delta );

		CheckLife();
		WorldManager.s_PlayerObjectScript.CheckLife();

		return true;
	}

    /// <summary>
    /// The well's transform is not saved. Only the active and frobbable flags are stored.
    /// </summary>
    public override bool ShouldSaveLoadTheTransform()
    {
        return false;
    }
    public override void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
    {
        InitAwake();
        
        activeWriter.Write(bWellActive, CreateSaveTag(savedInstanceID, "bWellActive"));
        activeWriter.Write(IsFrobbable, CreateSaveTag(savedInstanceID, "IsFrobbable"));
    }
    public override void PreLoadComponent()
    {
        InitAwake();
        
        // we will load the well state later, since the transform took care of most of it
        bWellActive = false;
    }
    public override void LoadComponent(ES2Reader activeReader, string savedInstanceID)
    {
        // load the state
        bWellActive = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "bWellActive"));
        IsFrobbable = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "IsFrobbable"));
    }
    public override void PostLoadComponent()
    {
        // refresh visuals
        UpdateVisiblePool(m_CurrentlyDisplayedLife);
    }
}
