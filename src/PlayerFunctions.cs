/*
 * Central camera-side controller for the player. On wake it gathers components from the object
 * named "Player" and from its own object, and it creates hidden previs instances from two prefabs.
 * Each frame it switches a vignette component and the parent object's layer to match the ghosted
 * state. Most of the code is coroutines that animate the world camera's pose or field of view into
 * and out of a creature's mind space or the player inventory; while they run they turn off
 * PlayerInput.InputEnabled and set m_mindspaceTransitionInProgress, which PlayerGUI reads to hide
 * its life bar. MindSpaceFlyIn stores the camera poses that MindSpaceFlyOut later restores, so a
 * fly-out expects an earlier fly-in.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This class is attached to the camera object for the player entity.
/// It acts as a central handler for all external calls which control the player.
/// </summary>
public class PlayerFunctions : MonoBehaviour
{
	private PlayMakerFSM[] camFSM;
	
	/// <summary>
	/// Cleared by DropObject after ThrowCreature is called on the player body.
	/// </summary>
	public GameObject heldObject;

    private GameObject Player;
    public PlayerObjectScript baseScript;
    private PlayerInput    m_PlayerInput;
	
	/// <summary>
	/// Effect played at the start of the fly-in, both inventory transitions and the creature exit,
	/// but not the fly-out; the running instance is kept in m_InventoryTransFXInstance so the next
	/// transition can stop it before starting a new one.
	/// </summary>
	public GameObject		m_InventoryTransFX;
	[NonSerialized]
	private GameObject		m_InventoryTransFXInstance;
	/// <summary>
	/// Looked up by the type name "Vignetting" in Awake; Update reads and sets its enabled flag
	/// every unpaused frame, so that component must be on this object.
	/// </summary>
	[NonSerialized]
	private MonoBehaviour	DeathEffect;
	
	public float DrainRate = 100f, DrainAccelerate = 10f;
	public float InspectDistance = 5f;
	public float DrainDistance = 8f;
	public GameObject InspectTarget;
	protected GameObject OldInspectTarget;
	public InteractableObjectScript InspectTargetScript;
	public PlayerGUI MyPlayerGUI;
	
	public GUIStyle DotStyle;
	public GUIStyle TrapStyle, UntrapStyle;
	public GUIStyle WaypointStyle;
	
	public GUIStyle FillStyle, DrainStyle, EyeStyle, FrobStyle, ComboStyle;
	public GUIStyle EyeStyleGamePad;
	public GUIStyle FrobStyleGamePad;
	public GUIStyle ComboStyleGamePad;
	public GUIStyle InventoryStyle;
	public GUIStyle InventoryStyleGamePad;
	
	public bool NotCollecting = true;
	public bool amCollecting = false;
	public bool amSpraying = false;
	public bool CanOpen = false;
	[HideInInspector]
	public float m_allowedFrobDistance = 5;
	[HideInInspector]
	public BloodLineC BloodLine;
	public bool BloodSprayed;
	public bool FinishingSpray;
	private BodyComponentPlayer		m_playerBody;
	
	// base camera transform and rotation (the brain sets this automatically)
	protected Vector3 m_CameraBasePos;
	/// <summary>
	/// Both base fields are written at the start of MindSpaceFlyIn from the camera's local pose,
	/// and both MindSpaceFlyIn and MindSpaceFlyOut restore the camera to them when they finish.
	/// </summary>
	protected Quaternion m_CameraBaseRot;
	
	[HideInInspector]
	public bool			m_continuedFrob;
	
	public GameObject	m_RingSprayPrevisPrefab;
	public GameObject	m_ApplePlacementPrevisPrefab;
	public float		m_RingSprayRadiusGrowthPerSecond = 1.0f;
	public float		m_RingSprayStartRadius = 1.0f;
	[HideInInspector]
	public GameObject	m_ringSprayPrevisInstance;
	[HideInInspector]
	public GameObject	m_applePlacementPrevisInstance;
	public SpraySelection m_EquippedSpray;
	
	/// <summary>
	/// World pose the camera reached at the end of the MindSpaceFlyIn animation; MindSpaceFlyOut
	/// snaps the camera here before easing it back to the base local pose.
	/// </summary>
	private Vector3		m_FlyInPosition;
	private Quaternion	m_FlyInRotation;
	
	public GameObject	m_MindspaceTransFX;
	/// <summary>
	/// Disabled in Awake and at the start of MindSpaceFlyOut and enabled only at the end of
	/// MindSpaceFlyIn, so mind-space GUI input runs only after a fly-in has finished.
	/// </summary>
	private MC_GUIInput m_mindSpaceInputScript;
	
	[HideInInspector]
	public bool			m_isCurrentlySprayingIntoAWell; //for tutorial purposes
	
	/// <summary>
	/// PlayerGUI reads this through WorldManager.s_PlayerFunctionsScript and hides the life bar
	/// while it is set.
	/// </summary>
	[HideInInspector]
	public bool			m_mindspaceTransitionInProgress;
	
	/// <summary>
	/// Player is found by name and m_PlayerInput through the MainCamera tag, so both objects must
	/// exist when this one wakes, or the GetComponent calls on the results throw.
	/// </summary>
	void Awake()
	{
		Player = GameObject.Find("Player");
        camFSM = (PlayMakerFSM[]) GetComponents<PlayMakerFSM>();
        baseScript = Player.GetComponent<PlayerObjectScript>();
        m_playerBody = Player.GetComponent<BodyComponentPlayer>();
        MyPlayerGUI = GetComponent<PlayerGUI>();
		DeathEffect = GetComponent("Vignetting") as MonoBehaviour;
		m_mindSpaceInputScript = GetComponent<MC_GUIInput>();
		m_mindSpaceInputScript.enabled = false;
		BloodLine = GetComponent<BloodLineC>();
		m_PlayerInput = (GameObject.FindGameObjectWithTag("MainCamera")).GetComponent<PlayerInput>();

		// A missing prefab only logs an error, and the instance field then stays null.
		if (null == m_RingSprayPrevisPrefab)
		{
			Debug.LogError(gameObject.ToString() + " is missing 'Ring Spray Previs Prefab'");
		}
		else
		{
			m_ringSprayPrevisInstance = Instantiate(m_RingSprayPrevisPrefab) as GameObject;
			m_ringSprayPrevisInstance.SetActive(false);
		}
		
		if (null == m_ApplePlacementPrevisPrefab)
		{
			Debug.LogError(gameObject.ToString() + " is missing 'Apple Placement Previs Prefab'");
		}
		else
		{
			m_applePlacementPrevisInstance = Instantiate(m_ApplePlacementPrevisPrefab) as GameObject;
			m_applePlacementPrevisInstance.SetActive(false);
		}
		
		m_mindspaceTransitionInProgress = false;
	}

    /// <summary>
    /// Nothing changes while the app is paused, so the vignette and layer keep their last state.
    /// </summary>
    void Update()
    {
        if (GlobalManagers.s_isAppExecutionPaused)
        {
            return;
        }


		// handle death
		bool isInsideMindSpace;
		// The vignette and ghost layer apply when the player script reports ghosted and
		// MindSpaceUIManager.IsInsideMindSpace returns false.
		bool isGhostedWhileInMindspace = baseScript.isGhosted && !MindSpaceUIManager.IsInsideMindSpace(out isInsideMindSpace);
		if (isGhostedWhileInMindspace)
		{
			DeathEffect.enabled = true;
			transform.parent.gameObject.layer = WorldManager.s_ghostLayer;
		}
		else if (DeathEffect.enabled) // changes on reenable
		{
			// Restoring only when the vignette was on means the player layer is written once on
			// leaving the ghost state rather than every frame.
			DeathEffect.enabled = false;
			transform.parent.gameObject.layer = WorldManager.s_playerLayer;
		}
    }
	
    public void DropObject()
    {
        m_playerBody.ThrowCreature(1.0f, 1.0f);
        heldObject = null;
    }

    /// <summary>
    /// Waits half a second measured on GlobalManagers.s_appRealTimeSinceStartup, then checks the
    /// flags again, so a collect or spray that began during the wait keeps the blood line on.
    /// </summary>
    IEnumerator BloodLineDelayOff()
    {
        float start = GlobalManagers.s_appRealTimeSinceStartup;
        while (GlobalManagers.s_appRealTimeSinceStartup < start + 0.5f) { yield return null; }

        if (NotCollecting && !amSpraying)
        {
            BloodLine.BloodLineOff(true);
        }
    }	
	
	/// <summary>
	/// Toggles between Trap and AllyWaypoint, with None moving to Trap; any other value is left as
	/// it is. SetEquippedSpray can refuse a change, so with Trap equipped and no waypoint tool the
	/// selection stays Trap.
	/// </summary>
	public void CycleEquippedSpray()
	{
		switch (m_EquippedSpray)
		{
		case SpraySelection.None:
		case SpraySelection.AllyWaypoint:
			SetEquippedSpray( SpraySelection.Trap );
			break;
		case SpraySelection.Trap:
			SetEquippedSpray( SpraySelection.AllyWaypoint );
			break;	
		}
	}
	
	public void SetEquippedSpray(SpraySelection wantedSpray)
	{
		if (wantedSpray == m_EquippedSpray)
		{
			return;
		}
		
		// Starts true, so any value other than the two tool sprays, such as None, is always
		// accepted; the two tool sprays depend on inventory flags.
		bool canchange = true;
		switch (wantedSpray)
		{
		case SpraySelection.AllyWaypoint:
			canchange = WorldManager.s_playerInventory.m_playerHasWaypointTool;
			break;
		case SpraySelection.Trap:
			canchange = WorldManager.s_playerInventory.m_playerCanSpray;
			break;
		}
		
		if (canchange)
		{
			m_EquippedSpray = wantedSpray;
			// The blood line is told only when the selection actually changes.
			BloodLine.ChangeSprayType(wantedSpray);
		}
	}
	
	/// <summary>
	/// Reverses the fly-in. It locks gameplay and mind-space input, snaps the world camera to the
	/// pose saved at the end of MindSpaceFlyIn, then eases its local pose back to the saved base
	/// over 0.25 s of safe real delta time.
	/// </summary>
	IEnumerator MindSpaceFlyOut()
	{
		PlayerInput.InputEnabled = false;
		MC_GUIInput.bLockMindspaceInput = true;
		m_mindspaceTransitionInProgress = true;
		
		float FlyInTime = 0.25f, FlyInTimeCur = FlyInTime;
		WorldManager.s_worldCamera.transform.position = m_FlyInPosition;
		WorldManager.s_worldCamera.transform.rotation = m_FlyInRotation;
		m_mindSpaceInputScript.enabled = false;
		// The start pose is read in local space after the world snap, so the lerp below runs
		// between two local poses.
		Vector3 CameraStartPos = WorldManager.s_worldCamera.transform.localPosition;
		Quaternion CameraStartRot = WorldManager.s_worldCamera.transform.localRotation;
		
		while (FlyInTimeCur > 0.0f)
		{
			if (GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			
			// The ratio falls from 1 to 0. At 0.1 s elapsed it is 0.15 / 0.25 = 0.6, so the camera
			// is 40% of the way from the start pose to the base pose. Paused frames skip the
			// decrement, which freezes the animation.
			WorldManager.s_worldCamera.transform.localPosition = Vector3.Lerp( m_CameraBasePos, CameraStartPos, FlyInTimeCur / FlyInTime );
			WorldManager.s_worldCamera.transform.localRotation = Quaternion.Lerp( m_CameraBaseRot, CameraStartRot, FlyInTimeCur / FlyInTime );
			FlyInTimeCur -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}
		if (FlyInTimeCur <= 0)
		{
			// Final snap, because the last lerp ran with a ratio still above zero.
			WorldManager.s_worldCamera.transform.localPosition = m_CameraBasePos;
			WorldManager.s_worldCamera.transform.localRotation = m_CameraBaseRot;
		}
		
		m_mindspaceTransitionInProgress = false;
		PlayerInput.InputEnabled = true;
		MC_GUIInput.bLockMindspaceInput = false;
	}
	
	/// <summary>
	/// Public so a caller can run it with StartCoroutine, passing the inspected behaviour and body.
	/// It saves the camera's local base pose, moves the camera's world position toward the body's
	/// m_BodyCenter over 0.25 s, and records the pose it reached for MindSpaceFlyOut. It then calls
	/// MindSpaceUIManager.EnterMindSpace and snaps the camera back to the base pose with the
	/// mind-space FOV.
	/// </summary>
	public IEnumerator MindSpaceFlyIn(BehaviorComponent InspectedBehaviorCom, bool bBehaviorComesFromRemoteTarget, BodyComponent body)
	{
		PlayerInput.InputEnabled = false;
		m_mindspaceTransitionInProgress = true;
		
		// play transition fx
		FXManager.StopEffect( m_InventoryTransFXInstance );
		m_InventoryTransFXInstance = FXManager.PlayEffect( gameObject, m_InventoryTransFX );
		
		// play backIn camera anim
		float FlyInTime = 0.25f, FlyInTimeCur = FlyInTime;
		Vector3 CameraStartWorldPos = WorldManager.s_worldCamera.transform.position;
		m_CameraBasePos = WorldManager.s_worldCamera.transform.localPosition;
		m_CameraBaseRot = WorldManager.s_worldCamera.transform.localRotation;
		
		while (FlyInTimeCur > 0.0f)
		{
			if (GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			
			// m_BodyCenter is read every frame, so a moving body is followed; the ratio runs from
			// 1 to 0 as in MindSpaceFlyOut.
			WorldManager.s_worldCamera.transform.position = Vector3.Lerp( body.m_BodyCenter.position, CameraStartWorldPos, FlyInTimeCur / FlyInTime );
			FlyInTimeCur -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}
		// Stored before the snap below so that MindSpaceFlyOut starts from where the fly-in ended.
		m_FlyInPosition = WorldManager.s_worldCamera.transform.position;
		m_FlyInRotation = WorldManager.s_worldCamera.transform.rotation;
		if (FlyInTimeCur <= 0)
		{
			// notify UI
			MindSpaceUIManager.EnterMindSpace(body, InspectedBehaviorCom, bBehaviorComesFromRemoteTarget);
		}
		
		// snap camera back to base
		WorldManager.s_worldCamera.transform.localPosition = m_CameraBasePos;
		WorldManager.s_worldCamera.transform.localRotation = m_CameraBaseRot;
		WorldManager.s_PlayerBrain.ForceInitialMindspaceFOV();
		
		m_mindspaceTransitionInProgress = false;
		PlayerInput.InputEnabled = true;
		// Enabled last so mind-space input does not react during the animation.
		m_mindSpaceInputScript.enabled = true;
	}
	
	/// <summary>
	/// Narrows the field of view from the gameplay value to 10 over 0.25 s, then enters the
	/// inventory UI and replaces the narrowed value with the initial mind-space FOV. For example, a
	/// gameplay FOV of 60 gives 35 halfway through, when the timer is 0.125.
	/// </summary>
	IEnumerator InventoryTransition()
	{
		PlayerInput.InputEnabled = false;
		m_mindspaceTransitionInProgress = true;
		
		float startFOV = WorldManager.s_PlayerBrain.GetGameplayFOV();
		float newFOV = 10;
		float timer = 0.25f;
		
		FXManager.StopEffect( m_InventoryTransFXInstance );
		m_InventoryTransFXInstance = FXManager.PlayEffect( gameObject, m_InventoryTransFX );
		
		while (timer > 0)
		{
			if (GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			
			WorldManager.s_PlayerBrain.ForceFOVForAllCameras( Mathf.Lerp( newFOV, startFOV, timer / 0.25f ) );
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}

		MindSpaceUIManager.EnterPlayerInventory();		
		
		WorldManager.s_PlayerBrain.ForceInitialMindspaceFOV();
		
		m_mindspaceTransitionInProgress = false;
		PlayerInput.InputEnabled = true;
	}
	
	/// <summary>
	/// Runs two 0.25 s phases around ExitMindSpace. First the FOV widens from the mind-space value
	/// to 170. After the UI exits, it eases from 170 back to that same mind-space value, and then
	/// ForceInitialGameplayFOV sets the gameplay FOV.
	/// </summary>
	IEnumerator InventoryTransitionOut()
	{
		PlayerInput.InputEnabled = false;
		m_mindspaceTransitionInProgress = true;
		
		float startFOV = WorldManager.s_PlayerBrain.GetMindspaceFOV();
		float newFOV = 170;
		float timer = 0.25f;
		
		FXManager.StopEffect( m_InventoryTransFXInstance );
		m_InventoryTransFXInstance = FXManager.PlayEffect( gameObject, m_InventoryTransFX );
		
		while (timer > 0)
		{
			if (GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			
			WorldManager.s_PlayerBrain.ForceFOVForAllCameras( Mathf.Lerp( newFOV, startFOV, timer / 0.25f ) );
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}

		// notify UI
		MindSpaceUIManager.ExitMindSpace();
		
		timer = 0.25f;
		
		while (timer > 0)
		{
			if (GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			
			// The Lerp arguments are swapped relative to the first phase, so as the timer falls
			// the FOV moves from 170 toward startFOV.
			WorldManager.s_PlayerBrain.ForceFOVForAllCameras( Mathf.Lerp( startFOV, newFOV, timer / 0.25f ) );
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}
		
		WorldManager.s_PlayerBrain.ForceInitialGameplayFOV();
		
		m_mindspaceTransitionInProgress = false;
		PlayerInput.InputEnabled = true;
	}
	
	/// <summary>
	/// Widens the FOV to 170 like the first phase of InventoryTransitionOut, then calls
	/// ExitMindSpace and sets the gameplay FOV. Gameplay input is re-enabled before leaving mind
	/// space, and the mind-space input lock is released last.
	/// </summary>
	IEnumerator CreatureExitFOV()
	{
		PlayerInput.InputEnabled = false;
		MC_GUIInput.bLockMindspaceInput = true;
		m_mindspaceTransitionInProgress = true;
		
		FXManager.StopEffect( m_InventoryTransFXInstance );
		m_InventoryTransFXInstance = FXManager.PlayEffect( gameObject, m_InventoryTransFX );
		
		float startFOV = WorldManager.s_PlayerBrain.GetMindspaceFOV();
		float newFOV = 170;
		float timer = 0.25f;
		
		while (timer > 0)
		{
			if (GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
				continue;
			}
			
			WorldManager.s_PlayerBrain.ForceFOVForAllCameras( Mathf.Lerp( newFOV, startFOV, timer / 0.25f ) );
			timer -= UtilityMethods.GetSafeDeltaRealTime();
			yield return null;
		}
		PlayerInput.InputEnabled = true;
		
		// return to world
		MindSpaceUIManager.ExitMindSpace();
		
		WorldManager.s_PlayerBrain.ForceInitialGameplayFOV();
		MC_GUIInput.bLockMindspaceInput = false;
	}
	
	/// <summary>
	/// InspectTarget is cleared at once, while the fly-out coroutine is still running.
	/// </summary>
	public void DoneInspecting()
	{
		StopCoroutine("MindSpaceFlyIn");
		StartCoroutine("MindSpaceFlyOut");
		InspectTarget = null;
	}
	
	/// <summary>
	/// Both directions are stopped by name before starting, so an enter and an exit transition do
	/// not run together. This works because both are started with their string names, which is what
	/// StopCoroutine(string) can stop.
	/// </summary>
	public void EnterInventory()
	{
		StopCoroutine("InventoryTransition");
		StopCoroutine("InventoryTransitionOut");
		StartCoroutine("InventoryTransition");
	}
	
	public void ExitInventory()
	{
		StopCoroutine("InventoryTransitionOut");
		StopCoroutine("InventoryTransition");
		StartCoroutine("InventoryTransitionOut");
	}
	
	/// <summary>
	/// Started from an IEnumerator rather than a name, so the name-based StopCoroutine calls in
	/// this class do not stop it.
	/// </summary>
	public void ExitCreature()
	{
		StartCoroutine(CreatureExitFOV());
	}
}
