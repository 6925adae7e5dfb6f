/*
 * Turns player input into the body's movement and look intentions each frame, and works out what
 * the player is aiming at. UpdateBrain drives the frame in a fixed order: it eases the camera
 * field of view, applies speed blur, waits out teleports, advances ally cycling, computes look and
 * velocity intentions, requests jumps, acquires targets and highlights the aimed body. It then
 * ticks the input state machine and nudges at most one lover and one hater. Targeting results are
 * held in shared fields (fill-drain, frob, pickup, trap, waypoint and two hit infos). Those fields
 * are cleared and refilled every frame and read by the input states through getters. The lover and
 * hater lists change only through the Acknowledge methods, which also reassign the stored
 * enumerators.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BrainComponentPlayer : BrainComponent
{
	/// <summary>
	/// Gamepad look tuning. Stick speed is degrees per second at full deflection. The three
	/// stickiness values multiply that speed while something is highlighted;
	/// GetLookIntentionsFromAnalogStick picks one by context. Ramp-up duration is the seconds of
	/// full deflection needed to reach full speed. A duration of zero or less turns off both the
	/// ramp and the sensitivity option, because the scaling factor then stays 1.
	/// </summary>
	[Serializable]
	private class AnalogLookSettings
	{
		public float m_stickLookSpeedDeg = 270f;

		public float m_targetStickynessInWorld = 0.75f;

		public float m_targetStickynessDuringAction = 0.5f;

		public float m_targetStickynessInMindspace = 0.5f;

		public float m_lookRampupDuration = 0.25f;
	}

	/// <summary>
	/// Per-frame caps, applied after mouse or stick speed is computed. A long frame or a hard flick
	/// still turns at most 25 degrees on each axis.
	/// </summary>
	private const float kMaxYawDegPerFrame = 25f;

	private const float kMaxPitchDegPerFrame = 25f;

	/// <summary>
	/// Reach of the fallback waypoint-layer cast in AcquireTrapInfo. It is used when no trap hit
	/// lies within m_trapRange, so a trap farther away can still be targeted.
	/// </summary>
	private const float kMaxTrapRecallRange = 300f;

	/// <summary>
	/// Returned by GetMindspaceFOV; UpdateZoom eases the cameras toward it while inside mindspace.
	/// </summary>
	private const float kStandardizedFOV = 60f;

	/// <summary>
	/// Seconds the cycled-ally history survives while no valid ally is looked at.
	/// OnCycleAllyUnPressed sets it, and UpdateCycledAlly refreshes it or counts it down.
	/// </summary>
	private const float kCycleAllyHistoryLifetime = 2.5f;

	/// <summary>
	/// When true, GetGameplayFOV uses the FOV from the options. When false, it uses the FOV read
	/// from the first child camera at init. InitBrainDerived sets it per scene, and
	/// SetUseGameplayFOV can change it.
	/// </summary>
	[NonSerialized]
	private bool m_useGameplayFOV;

	/// <summary>
	/// Seconds, kept within [0, m_lookRampupDuration]. It grows by stick magnitude times time and
	/// decays at one second per second once the stick is released.
	/// </summary>
	[NonSerialized]
	private float m_lookRampupTimer;

	/// <summary>
	/// Ally the camera steers toward after a cycle press. While it is set, look input is ignored,
	/// UpdateCycledAlly does nothing and OnCycleAllyPress returns early.
	/// </summary>
	[NonSerialized]
	private BodyComponentNPC m_lockedOnAlly;

	/// <summary>
	/// Ally kept in view after the lock is released. While set, it replaces the raycast in
	/// AcquireTargetInfo as the targeted body, until movement or look input clears it.
	/// </summary>
	[NonSerialized]
	private BodyComponentNPC m_lingeringCycledAlly;

	/// <summary>
	/// True from the moment an ally is chosen until the look direction is within 1.5 degrees of its
	/// head. Releasing the button during this time keeps the lock.
	/// </summary>
	[NonSerialized]
	private bool m_allyLockPending;

	[HideInInspector]
	public BodyComponentPlayer m_playerBody;

	/// <summary>
	/// Distance limit for trap hit info and trap casts. It is also squared to gate the
	/// flying-creature tutorial.
	/// </summary>
	[SerializeField]
	private float m_trapRange = 20f;

	/// <summary>
	/// Mouse look in degrees per second, before sensitivity and zoom scaling.
	/// </summary>
	[SerializeField]
	private float m_mouseLookSpeedDeg = 270f;

	[SerializeField]
	private AnalogLookSettings m_analogLookSettings = new AnalogLookSettings();

	/// <summary>
	/// Limit in logical degrees above and below horizontal, enforced in
	/// CalculateLookAndMovementIntentions.
	/// </summary>
	[SerializeField]
	private float m_maxPitchDeg = 75f;

	/// <summary>
	/// Frob and pickup reach in world units. It is squared before comparing against squared
	/// distances, and replaced per object when that object's override is positive.
	/// </summary>
	public float m_defaultFrobDistance = 4f;

	/// <summary>
	/// FOV target while the zoom input is held and no teleporter overrides the FOV.
	/// </summary>
	[SerializeField]
	private float m_zoomFOV = 25f;

	/// <summary>
	/// Keeps 60 unless InitBrainDerived finds a child camera and copies its FOV.
	/// </summary>
	[NonSerialized]
	private float m_originalFOV = 60f;

	[NonSerialized]
	private bool m_manualZoomAllowedInThisMap = true;

	/// <summary>
	/// Per-frame targeting results. AcquireTargetInfo clears them at its start and refills them;
	/// the input states, the stick stickiness check and the debug text read them afterwards.
	/// </summary>
	private BodyComponent m_pickupTarget;

	private FrobbableInterface m_frobTarget;

	private FillDrainInterface m_fillDrainTarget;

	private TrapObject m_targetedTrap;

	private AllyWaypoint m_targetedAllyWaypoint;

	/// <summary>
	/// Body whose highlight effect is showing. It is kept across frames so the old effect is killed
	/// only when the highlighted body changes.
	/// </summary>
	private BodyComponent m_highlightedBody;

	/// <summary>
	/// Inside mindspace, a non-null button counts as a highlight for stick stickiness and is
	/// labelled in the debug view.
	/// </summary>
	[HideInInspector]
	public MC_GUIButton m_currentMindspaceButton;

	/// <summary>
	/// Countdown before the name pop-up appears; see UpdateNounReminder.
	/// </summary>
	private float m_reminderTimer;

	/// <summary>
	/// Allies already stepped through. It is passed to ChooseTargetableAlly so those allies are
	/// skipped on the next press.
	/// </summary>
	[NonSerialized]
	private List<BodyComponentNPC> m_cycledAllyHistory = new List<BodyComponentNPC>();

	/// <summary>
	/// A value of -1 means no cycling session is active. A positive value is the remaining lifetime
	/// of m_cycledAllyHistory.
	/// </summary>
	[NonSerialized]
	private float m_timeUntilCycleAllyHistoryExpires = -1f;

	/// <summary>
	/// Outputs of the look and movement step, handed to the body through GetBodyIntentions.
	/// </summary>
	private Vector3 m_velocityIntentions = Vector3.zero;

	private Quaternion m_rotationIntention = Quaternion.identity;

	/// <summary>
	/// Written by the input states through SetPlayerActionIntention. The stick stickiness check
	/// reads it directly, while GetPlayerActionIntention filters it.
	/// </summary>
	private PlayerActionIntention m_actionIntention;

	/// <summary>
	/// Filled once at init. Every FOV change writes all of these cameras so they stay matched.
	/// </summary>
	private Camera[] m_cameraArray;

	/// <summary>
	/// Reused every frame rather than reallocated; m_isValid tells whether the other fields belong
	/// to this frame.
	/// </summary>
	private TargetHitInfo m_trapHitInfo = new TargetHitInfo();

	private TargetHitInfo m_waypointHitInfo = new TargetHitInfo();

	/// <summary>
	/// State instances are created once and registered with the FSM in InitBrainDerived.
	/// </summary>
	private PlayerInputStateIdle m_playerInputStateIdle = new PlayerInputStateIdle();

	private PlayerInputStateFill m_playerInputStateFill = new PlayerInputStateFill();

	private PlayerInputStateDrain m_playerInputStateDrain = new PlayerInputStateDrain();

	private PlayerInputStateCharge m_playerInputStateCharge = new PlayerInputStateCharge();

	private PlayerInputStatePlaceTrap m_playerInputStatePlaceTrap = new PlayerInputStatePlaceTrap();

	private PlayerInputStatePlaceAllyWaypoint m_playerInputStatePlaceAllyWaypoint = new PlayerInputStatePlaceAllyWaypoint();

	private PlayerInputStateRemoveTrap m_playerInputStateRemoveTrap = new PlayerInputStateRemoveTrap();

	private PlayerInputStateRemoveAllyWaypoint m_playerInputStateRemoveAllyWaypoint = new PlayerInputStateRemoveAllyWaypoint();

	private PlayerInputStateFrob m_playerInputStateFrob = new PlayerInputStateFrob();

	private PlayerInputStateThrow m_playerInputStateThrow = new PlayerInputStateThrow();

	private PlayerInputStateMindspace m_playerInputStateMindspace = new PlayerInputStateMindspace();

	private PlayerInputStateScripted m_playerInputStateScripted = new PlayerInputStateScripted();

	[HideInInspector]
	public PlayerInputFSM m_playerInputFSM = new PlayerInputFSM();

	/// <summary>
	/// Each AI brain sits in at most one of these lists, with no duplicates, as kept by
	/// AcknowledgeLove, AcknowledgeHate and AcknowledgeApathy.
	/// </summary>
	private List<BrainComponentAI> m_lovers = new List<BrainComponentAI>();

	private List<BrainComponentAI> m_haters = new List<BrainComponentAI>();

	/// <summary>
	/// Stored across frames so PreachToLoversAndHaters can advance one element per frame. Any
	/// change to a list must reassign its enumerator, since a List enumerator throws on MoveNext
	/// after the list is modified.
	/// </summary>
	private List<BrainComponentAI>.Enumerator m_loversIterator;

	private List<BrainComponentAI>.Enumerator m_allyShieldSuggestionIterator;

	private List<BrainComponentAI>.Enumerator m_hatersIterator;

	/// <summary>
	/// Scratch enumerator used only by HasLovers.
	/// </summary>
	private List<BrainComponentAI>.Enumerator m_brainIterator;

	/// <summary>
	/// Set per scene. It gates name discovery, tutorials, spray-specific targeting and the name
	/// pop-up in AcquireTargetInfo.
	/// </summary>
	[NonSerialized]
	private bool m_showCreatureNames = true;

	private TeleportMotionBlur m_teleportBlurFX;

	/// <summary>
	/// Makes UpdateBrain skip input for one frame after a teleport ends or OnTeleport is called.
	/// </summary>
	[NonSerialized]
	private bool m_teleportedLastFrame;

	[NonSerialized]
	private bool m_isInsideMindspace;

	/// <summary>
	/// Cached value, recomputed only when the highlighted body changes to a non-null body.
	/// </summary>
	[NonSerialized]
	private bool m_hasMultipleAlliesToCycle;

	/// <summary>
	/// The normalized look sensitivity option is mapped into this range for both mouse and stick.
	/// </summary>
	private static RangedFloat s_lookSensitivityRange = new RangedFloat(0.1f, 1.9f);

	/// <summary>
	/// Returns the x Euler angle of the inverse camera local rotation, folded from [0, 360) into
	/// (-180, 180]. Because it reads localRotation, any pitch on the parent transforms is not
	/// included.
	/// </summary>
	private static float ConvertCameraPitchToLogicalPitch()
	{
		// Convert camera pitch (official upside down) to human readable (0 is looking straight forward, negative is down).
		float pitch = Quaternion.Inverse(WorldManager.s_worldCamera.transform.localRotation).eulerAngles.x;
		// Example: a raw angle of 350 becomes -10; a raw angle of 20 stays 20.
		if (pitch > 180.0f)
		{
			pitch -= 360.0f;
		}
		return pitch;
	}

	/// <summary>
	/// Cameras are gathered first because the FOV fields depend on them. The FSM is initialized
	/// before ResetBrain, because ResetBrain sends an idle request to it. The rotation intention is
	/// seeded from the camera so the first frame does not snap.
	/// </summary>
	public override void InitBrainDerived()
	{
		m_cameraArray = base.transform.GetComponentsInChildren<Camera>();
		// With no child cameras, m_originalFOV keeps 60 and every FOV loop in this class does
		// nothing.
		if (0 < m_cameraArray.Length)
		{
			m_originalFOV = m_cameraArray[0].fieldOfView;
		}

		m_playerBody = GetComponent<BodyComponentPlayer>();
		m_teleportBlurFX = WorldManager.s_worldCamera.GetComponent<TeleportMotionBlur>();

		// All twelve state instances are handed to the FSM in this order.
		List<IFSMStateInterface> list = new List<IFSMStateInterface>();
		list.Add(m_playerInputStateIdle);
		list.Add(m_playerInputStateFill);
		list.Add(m_playerInputStateDrain);
		list.Add(m_playerInputStateCharge);
		list.Add(m_playerInputStatePlaceTrap);
		list.Add(m_playerInputStatePlaceAllyWaypoint);
		list.Add(m_playerInputStateRemoveTrap);
		list.Add(m_playerInputStateRemoveAllyWaypoint);
		list.Add(m_playerInputStateFrob);
		list.Add(m_playerInputStateThrow);
		list.Add(m_playerInputStateMindspace);
		list.Add(m_playerInputStateScripted);
		m_playerInputFSM.InitAndStartPlayerInputFSM(this, list);

		m_reminderTimer = 0.0f;

		m_lookRampupTimer = 0.0f;
		m_velocityIntentions = Vector3.zero;
		m_rotationIntention = WorldManager.s_worldCamera.transform.rotation;
		m_lovers.Clear();
		m_haters.Clear();

		ResetBrain(true);

		// Note that special limits are applied for certain maps.

		m_useGameplayFOV = true;
		m_manualZoomAllowedInThisMap = true;
		m_showCreatureNames = true;

		// Scenes not listed keep zoom, gameplay FOV and creature names all enabled.
		switch (Application.loadedLevelName)
		{
			case "0-TitleScreen":
				m_manualZoomAllowedInThisMap = false;
				m_useGameplayFOV = false;
				m_showCreatureNames = false;
				break;
			case "1-IntroScene":
				m_showCreatureNames = false;
				break;
			case "5-MenuScreenRedux":
				m_useGameplayFOV = false;
				break;
		}

		m_isInsideMindspace = false;
	}

	/// <summary>
	/// Manual zoom needs the scene to allow it and the player to be in neither a full nor a partial
	/// cutscene.
	/// </summary>
	public bool CanPlayerManuallyZoom()
	{
		return m_manualZoomAllowedInThisMap && (!m_playerBody.m_InCutscene && !m_playerBody.m_InPartialCutscene);
	}

	protected override void DeActivateBrainDerived()
	{
	}

	/// <summary>
	/// Returns the values last written by UpdateBrain or OnTeleport; nothing is computed here.
	/// </summary>
	public override void GetBodyIntentions(out Vector3 velocityIntentionWorldSpace, out Quaternion rotationWorldSpace)
	{
		velocityIntentionWorldSpace = m_velocityIntentions;
		rotationWorldSpace = m_rotationIntention;
	}

	/// <summary>
	/// Drops any pending velocity and adopts the new rotation so the look does not swing back.
	/// Setting the flag makes the next update that reaches the teleport check skip input for one
	/// frame.
	/// </summary>
	public void OnTeleport(Vector3 newLocation, Quaternion newRotation)
	{
		m_velocityIntentions = Vector3.zero;
		m_rotationIntention = newRotation;
		m_teleportedLastFrame = true;
	}

	/// <summary>
	/// Speed in degrees for this frame is built from stick speed, zoom and delta, then reduced by
	/// stickiness and scaled by sensitivity, deflection and ramp-up. The result is multiplied by
	/// each stick axis.
	/// </summary>
	private void GetLookIntentionsFromAnalogStick(float zoomFactor, float effectiveDelta, Vector2 lookInput, Vector3 movementInput, out float yaw, out float pitch)
	{
		// Example: 270 degrees per second times zoom 1 times 1/60 s gives 4.5 degrees per frame at
		// full deflection before any other scaling.
		float fastestSpeed = zoomFactor * m_analogLookSettings.m_stickLookSpeedDeg * effectiveDelta;

		// Any target indicators will want the speed to slow down so that it's easier to track onto them.
		bool hasTargetHighlight = ((null != m_frobTarget) || (null != m_pickupTarget));
		// Inside mindspace only the focused mindspace button counts as a highlight. In the world,
		// a fill-drain, trap or waypoint target also counts, and so does any held action.
		if (m_isInsideMindspace)
		{
			hasTargetHighlight |= (null != m_currentMindspaceButton);
		}
		else
		{
			hasTargetHighlight |= ((null != m_fillDrainTarget) || (null != m_targetedTrap) || (null != m_targetedAllyWaypoint) || (PlayerActionIntention.None != m_actionIntention));
		}

		// Example: the 4.5 degrees above drops to 3.375 with the world stickiness of 0.75, or to
		// 2.25 with the action or mindspace value of 0.5.
		if (hasTargetHighlight)
		{
			if (m_isInsideMindspace)
			{
				fastestSpeed *= m_analogLookSettings.m_targetStickynessInMindspace;
			}
			else if (PlayerActionIntention.None == m_actionIntention)
			{
				fastestSpeed *= m_analogLookSettings.m_targetStickynessInWorld;
			}
			else
			{
				// User is holding a button, so aiming is separate from whatever the green targets are.
				fastestSpeed *= m_analogLookSettings.m_targetStickynessDuringAction;
			}
		}

		TMCOptions tmcOptions = GlobalManagers.GetInstance().m_options;
		float scalingFactor = 1.0f;
		// Example: at full deflection and 60 fps the timer gains 1/60 per frame and reaches 0.25
		// after 15 frames. At half deflection it gains half as much per frame and needs 30 frames.
		if (0 < m_analogLookSettings.m_lookRampupDuration)
		{
			float inputMagnitude = lookInput.magnitude;
			if (0 < inputMagnitude)
			{
				m_lookRampupTimer += inputMagnitude * effectiveDelta;
				if (m_lookRampupTimer > m_analogLookSettings.m_lookRampupDuration)
				{
					m_lookRampupTimer = m_analogLookSettings.m_lookRampupDuration;
				}

				float normalizedOption = m_isInsideMindspace ? tmcOptions.m_gamepadLookSensitivityMindspace : tmcOptions.m_gamepadLookSensitivity;
				// Magnitude enters here and again through lookInput.x or lookInput.y below, so
				// response is roughly quadratic. A half push along one axis yields about a quarter
				// of full speed once ramped, times sensitivity.
				scalingFactor = s_lookSensitivityRange.GetScaledValue(normalizedOption) * inputMagnitude * (m_lookRampupTimer / m_analogLookSettings.m_lookRampupDuration);
			}
			else
			{
				// Decay ignores magnitude: a fully ramped timer of 0.25 empties after 0.25 s with
				// the stick at rest.
				m_lookRampupTimer -= effectiveDelta;
				if (m_lookRampupTimer < 0.0f)
				{
					m_lookRampupTimer = 0.0f;
				}
			}
		}

		yaw = scalingFactor * fastestSpeed * lookInput.x;

		// The gamepad path negates y by default and keeps its sign only when inverted. The mouse
		// path below negates y only when its own invert option is set.
		if (tmcOptions.m_gamepadLookInvert)
		{
			pitch = scalingFactor * fastestSpeed * lookInput.y;
		}
		else
		{
			pitch = -scalingFactor * fastestSpeed * lookInput.y;
		}
	}

	/// <summary>
	/// True when more than one lover is known, or when the NPC manager reports several targetable
	/// allies. It is only called from PresentHighlightedBody when the highlight changes.
	/// </summary>
	private void CalculateWhetherHasMultipleAlliesToCycle()
	{
		// This is O(n) and somewhat of hack (for a single-purpose gimmick), so prefer calling it in a limited way.
		m_hasMultipleAlliesToCycle = (m_lovers.Count > 1) || GlobalManagers.GetInstance().m_NPCManager.HasMultipleTargetableAllies();
	}

	/// <summary>
	/// Returns the cached value, which stays as it was until the next highlight change.
	/// </summary>
	public bool HasMultipleAlliesToCycle()
	{
		return m_hasMultipleAlliesToCycle;
	}

	/// <summary>
	/// First prefers the current fill-drain target when it is an inspectable ally, is not run by
	/// group-think and is not yet in the history. Otherwise it asks the NPC manager for an ally
	/// outside the history. On success it sets the lock, the lingering ally and the pending flag
	/// together.
	/// </summary>
	private void ChooseCycledAlly()
	{
		// Prefer the ally currently being looked at, if it hasn't been cycled through yet.
		BodyComponentNPC fillTarget = m_fillDrainTarget as BodyComponentNPC;
		if (fillTarget && !fillTarget.IsBeingControlledByGroupThink())
		{
			BehaviorComCreature fillTargetBehaviorCOM = fillTarget.GetBehaviorCapabilities(true) as BehaviorComCreature;
			if (fillTargetBehaviorCOM && fillTargetBehaviorCOM.IsAlly(GroupID.ThePlayerID) && !m_cycledAllyHistory.Contains(fillTarget) && fillTarget.CanBeInspected(WorldManager.s_worldCamera.transform.position))
			{
				m_lockedOnAlly = fillTarget;
				m_lingeringCycledAlly = fillTarget;
				m_allyLockPending = true;
				return;
			}
		}

		// m_cycledAllyHistory makes it appear that there's one list of allies that's cycled through.
		BodyComponentNPC nearestTarget;
		GlobalManagers.GetInstance().m_NPCManager.ChooseTargetableAlly(out nearestTarget, m_cycledAllyHistory);
		if (nearestTarget)
		{
			m_lockedOnAlly = nearestTarget;
			m_lingeringCycledAlly = nearestTarget;
			m_allyLockPending = true;
		}
		else if (m_cycledAllyHistory.Count > 1)
		{
			// If there's nothing found, but we've managed to cycle through a bunch, reset to the most recent history element.
			// This will allow tabbing to start an endless cycle.
			fillTarget = m_cycledAllyHistory[m_cycledAllyHistory.Count - 1];
			// Example: after A, B and C were cycled and no other ally is found, the history
			// becomes just C. The next press can then return to A or B while still skipping C.
			m_cycledAllyHistory.Clear();
			m_cycledAllyHistory.Add(fillTarget);
		}
		else
		{
			// With zero or one history entry and nothing found, the history empties so the next
			// press searches all allies.
			m_cycledAllyHistory.Clear();
		}
	}

	/// <summary>
	/// Called before AcquireTargetInfo in UpdateBrain, so the fill-drain target checked here is the
	/// one from the previous frame. It does nothing while a lock is active or when no session is
	/// running (timer at or below zero).
	/// </summary>
	private void UpdateCycledAlly(float deltaTime)
	{
		if (m_lockedOnAlly)
		{
			return;
		}

		// The ally history expiration logic exists to allow scolling through allies with your tab key.
		// But various cirumstances end that period:
		//	- too much time going by before pressing tab again
		//	- no longer looking at a valid ally

		if (m_timeUntilCycleAllyHistoryExpires > 0.0f)
		{
			bool hasValidAlly = false;
			BodyComponentNPC fillTargetNPC = m_fillDrainTarget as BodyComponentNPC;
			if (fillTargetNPC)
			{
				BehaviorComCreature fillTargetBehaviorCOM = fillTargetNPC.GetBehaviorCapabilities(true) as BehaviorComCreature;
				if (fillTargetBehaviorCOM && fillTargetBehaviorCOM.IsAlly(GroupID.ThePlayerID))
				{
					hasValidAlly = fillTargetNPC.CanBeInspected(WorldManager.s_worldCamera.transform.position);
				}
			}

			if (hasValidAlly)
			{
				// The lifetime acts like an age off that's reset whenever we stare at valid allies.
				m_timeUntilCycleAllyHistoryExpires = kCycleAllyHistoryLifetime;
			}
			else
			{
				m_timeUntilCycleAllyHistoryExpires -= deltaTime;
				// Example: starting from 2.5 s at 60 fps, about 150 frames without a valid ally
				// end the session. The timer is then set to -1, which marks it inactive.
				if ((m_timeUntilCycleAllyHistoryExpires < 0.01f))
				{
					// If you give the game enough time and don't tab, it clears so that the next tab searchs
					// from the top.
					m_timeUntilCycleAllyHistoryExpires = -1.0f;
					m_cycledAllyHistory.Clear();
				}
			}
		}
	}

	/// <summary>
	/// Stops keeping the camera on the lingering ally and ends the cycling session, so the next
	/// press starts a fresh search.
	/// </summary>
	public void ClearLingeringCycledAlly()
	{
		m_lingeringCycledAlly = null;

		// This data should no longer be used at all until cycling starts over.
		m_timeUntilCycleAllyHistoryExpires = -1.0f;
		m_cycledAllyHistory.Clear();
	}

	/// <summary>
	/// Ignored while a lock is active, including a lock still pending from an earlier press.
	/// </summary>
	public void OnCycleAllyPress()
	{
		if (m_lockedOnAlly)
		{
			return;
		}

		ChooseCycledAlly();
	}

	/// <summary>
	/// Completes a cycle step: the ally enters the history, the lock is dropped and the 2.5 s
	/// session timer starts. If the look has not homed in yet, the lock stays, and because presses
	/// are ignored while locked, a later release completes the step.
	/// </summary>
	public void OnCycleAllyUnPressed()
	{
		if (null == m_lockedOnAlly)
		{
			return;
		}

		if (m_allyLockPending)
		{
			// The look direction hasn't homed in on the ally yet.
			return;
		}

		m_cycledAllyHistory.Add(m_lockedOnAlly);
		m_lockedOnAlly = null;
		m_timeUntilCycleAllyHistoryExpires = kCycleAllyHistoryLifetime;
	}

	/// <summary>
	/// Priority order: a locked ally steers the look, then a lingering ally, then free look from
	/// mouse or stick. The first two return before reading sensitivity, zoom or pitch limits.
	/// </summary>
	private void CalculateLookAndMovementIntentions(float deltaTime)
	{
		// inputEnabled is the global input switch. inputIntent also requires that look and
		// movement are not inhibited.
		bool inputEnabled = PlayerInput.InputEnabled;
		bool inputIntent = inputEnabled && !TMCInputManager.IsLookAndMovementInhibited();

		Vector3 movementInputLocalSpace = TMCInputManager.GetMovementInput();

		// During a partial cutscene the velocity intention keeps its value from the previous
		// frame.
		if (!m_playerBody.m_InPartialCutscene)
		{
			// Flying or mindspace movement follows the camera's full orientation and is not gated
			// by inputIntent. Ground movement is relative to this transform and becomes zero
			// without intent.
			if (m_playerBody.CanFly() || m_isInsideMindspace)
			{
				m_velocityIntentions = UtilityMethods.ConvertDirectionFromLocalToWorld(movementInputLocalSpace, WorldManager.s_worldCamera.transform);
			}
			else
			{
				m_velocityIntentions = inputIntent ? UtilityMethods.ConvertDirectionFromLocalToWorld(movementInputLocalSpace, base.transform) : Vector3.zero;
			}
		}

		// Rebuilt from the camera forward with world up, so any camera roll is dropped before
		// rotating.
		Quaternion currentLook = Quaternion.LookRotation(WorldManager.s_worldCamera.transform.forward, Vector3.up);
		// Turns toward the ally's head at 360 degrees per second. At 60 fps that is 6 degrees per
		// frame, so a 90 degree turn takes about 15 frames. The pending check compares against the
		// full target before this frame's step.
		if (inputIntent && m_lockedOnAlly)
		{
			m_rotationIntention.SetLookRotation(m_lockedOnAlly.GetHeadPosition() - WorldManager.s_worldCamera.transform.position, Vector3.up);
			if (m_allyLockPending)
			{
				// Wait until the look direction has gotten close to the ally before the lock counts as done.
				m_allyLockPending = Quaternion.Angle(currentLook, m_rotationIntention) > 1.5f;
			}

			m_rotationIntention = Quaternion.RotateTowards(currentLook, m_rotationIntention, (360.0f * deltaTime));
			return;
		}

		Vector2 lookInput = TMCInputManager.GetLookInput();

		// Finish the lingering target if the player is clearly "walking away" from it or "moving their view to something new".
		if (m_lingeringCycledAlly)
		{
			// A squared magnitude of 0.25 means a magnitude above 0.5, so small stick drift or
			// slow drifting movement keeps the lingering ally in view.
			if ((m_velocityIntentions.sqrMagnitude > 0.25f) || (lookInput.sqrMagnitude > 0.25f))
			{
				ClearLingeringCycledAlly();
			}
			else
			{
				m_rotationIntention.SetLookRotation(m_lingeringCycledAlly.GetHeadPosition() - WorldManager.s_worldCamera.transform.position, Vector3.up);
				m_rotationIntention = Quaternion.RotateTowards(currentLook, m_rotationIntention, (360.0f * deltaTime));
				return;
			}
		}

		// Without input intent, a delta time of 0 means the player does not rotate this frame.
		float inputDeltaTime = inputIntent ? deltaTime: 0.0f;

		// The slow field of view should slow mouse movement even if the player is not mid-zoom.
		float zoomFactor = m_isInsideMindspace ? 1.0f : Mathf.InverseLerp(0, GetGameplayFOV(), WorldManager.s_worldCamera.fieldOfView);
		// zoomFactor is the current FOV divided by the gameplay FOV. With a gameplay FOV of 60 and
		// a zoom FOV of 25 it is about 0.42, so a fully zoomed view turns at 42 percent speed.
		// Inside mindspace it is fixed at 1.
		float yaw, pitch;
		// The mouse path applies sensitivity, zoom and time but no stickiness or ramp-up. A zero
		// inputDeltaTime stops rotation on both paths.
		bool isMouseAndInput = TMCInputManager.IsUsingMouseAndKeyboard();
		if (isMouseAndInput)
		{
			TMCOptions tmcOptions = GlobalManagers.GetInstance().m_options;
			float normalizedOption = m_isInsideMindspace ? tmcOptions.m_mouseLookSensitivityMindspace : tmcOptions.m_mouseLookSensitivity;

			// Note that mouse speed should be tied to time just like the gamepad so that framerate doesn't change how twitchy it is!
			float fastestSpeed = s_lookSensitivityRange.GetScaledValue(normalizedOption) * zoomFactor * m_mouseLookSpeedDeg * inputDeltaTime;

			yaw = (fastestSpeed * lookInput.x);
			if (tmcOptions.m_mouseLookInvert)
			{
				pitch = -(fastestSpeed * lookInput.y);
			}
			else
			{
				pitch = (fastestSpeed * lookInput.y);
			}
		}
		else
		{
			// For joypad input, the look is analog, time-variable, and intended to move the same amount regardless of FPS.
			GetLookIntentionsFromAnalogStick(zoomFactor, inputDeltaTime, lookInput, movementInputLocalSpace, out yaw, out pitch);
		}

		// Clamp the max movement per frame.
		yaw = Mathf.Clamp(yaw, -kMaxYawDegPerFrame, kMaxYawDegPerFrame);
		pitch = Mathf.Clamp(pitch, -kMaxPitchDegPerFrame, kMaxPitchDegPerFrame);

		// If the pitch exceeds the maximums, clamp it.
		float currentPitch = ConvertCameraPitchToLogicalPitch();
		float futurePitch = currentPitch + pitch;
		// Example: at a current pitch of 70 with 10 degrees requested and a limit of 75, the
		// future pitch would be 80, so the request is cut to 5.
		if (futurePitch < -m_maxPitchDeg)
		{
			pitch = (-m_maxPitchDeg) - currentPitch;
		}
		else if (futurePitch > m_maxPitchDeg)
		{
			pitch = m_maxPitchDeg - currentPitch;
		}

		// Composed right to left: the current look is pitched about the camera's right axis, then
		// yawed about world up.
		Quaternion yawRotation = Quaternion.AngleAxis(yaw, Vector3.up);

		// The pitch axis is the camera's right.
		Quaternion pitchRotation = Quaternion.AngleAxis(pitch, -WorldManager.s_worldCamera.transform.right);

		m_rotationIntention = yawRotation * pitchRotation * currentLook;
	}

	/// <summary>
	/// Uses the larger of the teleporter blur and the body's speed blur. Example: teleporter 0.3
	/// and body 0.8 give 0.8; when both are zero the effect is switched off. UpdateBrain calls it
	/// before the cutscene check, so blur keeps updating during cutscenes.
	/// </summary>
	private void UpdateVelocityBlur(SpecialAttributeTeleportOther affectingTeleporter)
	{
		// Favor the largest blur value of the teleporter and the player body.
		float teleportBlur = 0.0f;
		if (null != affectingTeleporter)
		{
			teleportBlur = affectingTeleporter.CalculateBlur();
		}
		float greatspeedBlur = m_playerBody.GetBlurScale();
		if (0 < greatspeedBlur)
		{
			teleportBlur = Mathf.Max(teleportBlur, greatspeedBlur);
		}

		m_teleportBlurFX.enabled = 0.0f < teleportBlur;
		if (m_teleportBlurFX.enabled)
		{
			m_teleportBlurFX.velocityScale = teleportBlur;
		}
	}

	/// <summary>
	/// Reflects the blur state set by the most recent UpdateVelocityBlur.
	/// </summary>
	public bool IsMovingUnnaturallyFast()
	{
		return m_teleportBlurFX.enabled;
	}

	public override void UpdateBrain(float deltaTime)
	{
		// While the map is shown or a mindspace transition runs, the whole update is skipped.
		// Zoom, blur and intentions keep their last values.
		if (MapManager.m_DisplayingMap)
		{
			return;
		}

		if (WorldManager.s_PlayerFunctionsScript.m_mindspaceTransitionInProgress)
		{
			return;
		}

		// An inactive brain or a full cutscene inhibits zoom, so the FOV eases back to its
		// default. The intentions then hold the body still and match the camera.
		bool doNormalUpdate = IsBrainActive() && (!m_playerBody.m_InCutscene);
		UpdateZoom(deltaTime, /*inhibitZoom*/!doNormalUpdate);

		SpecialAttributeTeleportOther affectingTeleporter = m_playerBody.GetAffectingTeleporter();
		UpdateVelocityBlur(affectingTeleporter);

		if (!doNormalUpdate)
		{
			m_velocityIntentions = Vector3.zero;
			m_rotationIntention = WorldManager.s_worldCamera.transform.rotation;

			return;
		}

		// Input is ignored on every frame of an active teleport, and on one more frame after it
		// ends, through m_teleportedLastFrame.
		bool teleportInProgress = (null != affectingTeleporter) && affectingTeleporter.IsTeleportInProgress();
		if (teleportInProgress)
		{
			m_teleportedLastFrame = true;
			return;
		}
		else if (m_teleportedLastFrame)
		{
			// Wait one frame after the teleport before accepting input.
			m_teleportedLastFrame = false;
			return;
		}

		// Both run before AcquireTargetInfo, so their target checks and the stick stickiness see
		// the previous frame's targets.
		UpdateCycledAlly(deltaTime);
		CalculateLookAndMovementIntentions(deltaTime);

		bool inputEnabled = PlayerInput.InputEnabled;
		if (inputEnabled)
		{
			// If the jump button is held, it should still let the player jump immediately when they are eligible.
			bool isAttemptingJump = false;
			// Grounded players query IsAttemptingJump with false and airborne players with true.
			if (m_playerBody.IsOnGround())
			{
				isAttemptingJump = TMCInputManager.IsAttemptingJump(false);
			}
			else
			{
				isAttemptingJump = TMCInputManager.IsAttemptingJump(true);
			}

			if (isAttemptingJump)
			{
				m_playerBody.RequestJump();
			}
		}

		AcquireTargetInfo(deltaTime);

		PresentHighlightedBody();

		// With input off or the map up, the FSM is asked to go idle instead of ticking. The input
		// states therefore only tick after this frame's targets are known.
		if ((!PlayerInput.InputEnabled) || MapManager.m_DisplayingMap)
		{
			m_playerInputFSM.RequestStateChange(new PlayerInputStateIdle.Request());
		}
		else
		{
			m_playerInputFSM.TickFSM(deltaTime);
		}

		// Lovers and haters are not nudged while the world simulation is paused.
		if (!WorldManager.s_isWorldSimulationPaused)
		{
			PreachToLoversAndHaters();
		}
	}

	/// <summary>
	/// Lower scores are better. The score is bias times distance from the shielding creature, plus
	/// the square of bias times current shielding. Example with bias 1: distance 3 and shielding 2
	/// give 3 + 4 = 7.
	/// </summary>
	private static float CalculateShieldingHeuristic(BodyComponent candidateBody, Vector3 shieldCenter, float shieldingBias)
	{
		float distanceFromCenter = shieldingBias * (candidateBody.GetColliderCenter() - shieldCenter).magnitude;
		float normalizedShielding = shieldingBias * candidateBody.GetCurrentShielding();
		normalizedShielding *= normalizedShielding;
		return distanceFromCenter + normalizedShielding;
	}

	/// <summary>
	/// Starts with the player as the answer, scored with bias 0.1, which favours the player.
	/// Example: the player at distance 10 with shielding 5 scores 1 + 0.25 = 1.25. An ally at
	/// distance 2 with shielding 0 scores 2, so the player is still chosen.
	/// </summary>
	public BodyComponent SuggestAnAllyToShield(BodyComponent shieldingCreature)
	{
		BodyComponent bestOption = m_playerBody;
		Vector3 centerWorldSpace = shieldingCreature.GetColliderCenter();
		m_allyShieldSuggestionIterator = m_lovers.GetEnumerator();
		float heuristicScore = CalculateShieldingHeuristic(m_playerBody, centerWorldSpace, 0.1f);
		while (m_allyShieldSuggestionIterator.MoveNext())
		{
			BodyComponent candidateBody = m_allyShieldSuggestionIterator.Current.m_body;
			if (shieldingCreature == candidateBody)
			{
				// A creature doesn't shield itself.
				continue;
			}

			float candidateHeuristic = CalculateShieldingHeuristic(candidateBody, centerWorldSpace, 1.0f);
			// Only a strictly higher score is skipped, so on a tie the later lover replaces the
			// current choice.
			if (candidateHeuristic > heuristicScore)
			{
				continue;
			}

			heuristicScore = candidateHeuristic;
			bestOption = candidateBody;
		}

		return bestOption;
	}

	/// <summary>
	/// Returns whether any lover exists. The out value is true only if at least one lover's body
	/// can navigate, and the loop stops at the first such body.
	/// </summary>
	public bool HasLovers(out bool hasMobileLovers)
	{
		bool hasLovers = m_lovers.Count != 0;

		hasMobileLovers = false;

		m_brainIterator = m_lovers.GetEnumerator();
		while (m_brainIterator.MoveNext())
		{
			if (m_brainIterator.Current.m_body.CanNavigate())
			{
				hasMobileLovers = true;
				break;
			}
		}

		return hasLovers;
	}

	/// <summary>
	/// Handles at most one lover and one hater per frame, in round-robin order. A kept brain has
	/// its dormancy delayed and is made to think; a brain that no longer qualifies is removed. When
	/// an enumerator runs out, that frame only restarts it, so three lovers are each visited once
	/// every four frames.
	/// </summary>
	private void PreachToLoversAndHaters()
	{
		if (0 < m_lovers.Count)
		{
			if (m_loversIterator.MoveNext())
			{
				BrainComponentAI lover = m_loversIterator.Current;
				if (lover.LovesPlayer() && lover.IsBrainActive())
				{
					lover.m_body.m_creatureLOD.DelayDormancy();
					lover.InduceThink();
				}
				else
				{
					// Removing a brain restarts that list's walk from its first element on the
					// next frame.
					m_lovers.Remove(lover);
					m_loversIterator = m_lovers.GetEnumerator();
				}
			}
			else
			{
				// Loop continously.
				m_loversIterator = m_lovers.GetEnumerator();
			}
		}

		if (0 < m_haters.Count)
		{
			if (m_hatersIterator.MoveNext())
			{
				BrainComponentAI hater = m_hatersIterator.Current;
				if (hater.HatesPlayer() && hater.IsBrainActive())
				{
					hater.m_body.m_creatureLOD.DelayDormancy();
					hater.InduceThink();
				}
				else
				{
					m_haters.Remove(hater);
					m_hatersIterator = m_haters.GetEnumerator();
				}
			}
			else
			{
				// Loop continously.
				m_hatersIterator = m_haters.GetEnumerator();
			}
		}
	}

	/// <summary>
	/// The target is the mindspace or gameplay FOV. Unless zoom is inhibited or the world is
	/// paused, a teleporter FOV or the zoom input may replace it. The cameras then move a fraction
	/// of the way there each frame.
	/// </summary>
	private void UpdateZoom(float deltaTime, bool inhibitZoom)
	{
		float defaultTargetFOV;
		if (m_isInsideMindspace)
		{
			defaultTargetFOV = GetMindspaceFOV();
		}
		else
		{
			defaultTargetFOV = GetGameplayFOV();
		}

		float requiredTargetFOV = defaultTargetFOV;
		// Example: at 60 fps the factor is about 0.083, so a gap of 35 degrees closes by about 2.9
		// degrees this frame. Frames longer than 0.2 s jump straight to the target.
		float lerpFactor = Mathf.Min(1.0f, 5.0f * deltaTime);

		if (!inhibitZoom && !WorldManager.s_isWorldSimulationPaused)
		{
			SpecialAttributeTeleportOther teleporter = m_playerBody.GetAffectingTeleporter();
			bool haveOverride = (null != teleporter);

			bool cameraZoomInput = CanPlayerManuallyZoom() && TMCInputManager.IsAttemptingZoom();

			if (haveOverride)
			{
				float teleporterLerpFactor = lerpFactor;
				requiredTargetFOV = teleporter.CalculateFOV(defaultTargetFOV, ref teleporterLerpFactor);
				// The teleporter counts as an override only if it changed the lerp factor;
				// otherwise the zoom input still applies.
				haveOverride = (teleporterLerpFactor != lerpFactor);
				lerpFactor = teleporterLerpFactor;
			}
			if (cameraZoomInput && (!haveOverride))
			{
				requiredTargetFOV = m_zoomFOV;
				WorldManager.s_playerInventory.m_hasZoomed = true;
			}
		}

		float currentFOV = WorldManager.s_worldCamera.fieldOfView;
		if (currentFOV == requiredTargetFOV)
		{
			return;
		}

		// Within 0.1 degrees the exact target is written, which ends the easing; the equality
		// check above then returns early on later frames.
		if (!Extensions.AlmostEquals(currentFOV, requiredTargetFOV, 0.1f))
		{
			requiredTargetFOV = Mathf.Lerp(currentFOV, requiredTargetFOV, lerpFactor);
		}
		for (int count = m_cameraArray.Length, i = 0; i < count; ++i)
		{
			m_cameraArray[i].fieldOfView = requiredTargetFOV;
		}
	}

	/// <summary>
	/// Returns the object owning the current fill-drain target, or null when nothing is targeted
	/// this frame.
	/// </summary>
	public override GameObject GetMentalTarget()
	{
		if (m_fillDrainTarget != null)
		{
			return m_fillDrainTarget.GetOwningObject();
		}

		return null;
	}

	/// <summary>
	/// These getters return this frame's targeting results. The input states, ticked after
	/// AcquireTargetInfo in UpdateBrain, see current values.
	/// </summary>
	public FillDrainInterface GetFillDrainTarget()
	{
		return m_fillDrainTarget;
	}

	public FrobbableInterface GetFrobTarget()
	{
		return m_frobTarget;
	}

	public BodyComponent GetPickupTarget()
	{
		return m_pickupTarget;
	}

	public TrapObject GetTrapTarget()
	{
		return m_targetedTrap;
	}

	public AllyWaypoint GetAllyWaypointTarget()
	{
		return m_targetedAllyWaypoint;
	}

	public TargetHitInfo GetTrapHitInfo()
	{
		return m_trapHitInfo;
	}

	public TargetHitInfo GetWaypointHitInfo()
	{
		return m_waypointHitInfo;
	}

	/// <summary>
	/// Clears every target, then fills them either from the lingering ally or from a camera cast
	/// with a scanning fallback. It then checks line of sight for trappable bodies, records new
	/// names, shows tutorials, gathers waypoint or trap info for the equipped spray and updates the
	/// name pop-up.
	/// </summary>
	private void AcquireTargetInfo(float deltaSeconds)
	{
		m_trapHitInfo.m_isValid = false;
		m_waypointHitInfo.m_isValid = false;
		m_frobTarget = null;
		m_pickupTarget = null;
		m_fillDrainTarget = null;
		m_targetedTrap = null;
		m_targetedAllyWaypoint = null;

		// On this early return all targets stay cleared and the name pop-up timer is not advanced.
		if ((!PlayerInput.InputEnabled) || MapManager.m_DisplayingMap || !DemoSceneControl.s_inspectionIsAllowed)
		{
			return;
		}

		BodyComponent targetedBody = null;
		bool hitInfoCameFromVisionLayer = false;
		Vector3 directRaycastPosition = Vector3.zero;

		Vector3 cameraOrigin = WorldManager.s_worldCamera.transform.position;
		Vector3 cameraDirection = WorldManager.s_worldCamera.transform.forward;

		GlobalManagers managers = GlobalManagers.GetInstance();
		bool isFinalShippingGame = ((null != managers.GetFinalShippingGame()));
		bool isPlayerGhosted = m_playerBody.IsGhosted();
		bool hasTrappableBody = false;
		// The lingering ally is targeted directly, and its collider center stands in as the trap
		// hit, so no cast is made.
		if (m_lingeringCycledAlly)
		{
			targetedBody = m_lingeringCycledAlly;
			ProcessBodyForTargeting(m_lingeringCycledAlly);
			hasTrappableBody = targetedBody.CanBeTrapped();
			m_trapHitInfo.m_isValid = true;
			Vector3 colliderVector = (targetedBody.GetColliderCenter() - cameraOrigin);
			float hitDistance = colliderVector.magnitude;
			m_trapHitInfo.m_hitDistance = hitDistance;
			m_trapHitInfo.m_hitCollider = targetedBody.GetCharController();
			m_trapHitInfo.m_hitPosition = targetedBody.GetColliderCenter();
			m_trapHitInfo.m_hitNormal = targetedBody.transform.up;
		}
		else
		{
			RaycastHit hit;
			// m_sightDistance bounds the cast. A hit counts as trap info only within m_trapRange,
			// but a farther hit can still yield targets.
			bool hitInfoIsValid = UtilityMethods.SprayCast(base.gameObject, cameraOrigin, cameraDirection, out hit, m_sightDistance, WorldManager.s_playerVisionLayerMask);
			if (hitInfoIsValid)
			{
				if (hit.distance < m_trapRange)
				{
					hitInfoCameFromVisionLayer = true;
					directRaycastPosition = hit.point;

					m_trapHitInfo.m_isValid = true;
					m_trapHitInfo.m_hitDistance = hit.distance;
					m_trapHitInfo.m_hitCollider = hit.collider;
					m_trapHitInfo.m_hitPosition = hit.point;
					m_trapHitInfo.m_hitNormal = hit.normal;
				}

				// A true result with a non-body target, such as a plain frobbable, leaves
				// targetedBody null.
				if (AcquireTargetsFromHitInfo(hit, isPlayerGhosted))
				{
					targetedBody = m_fillDrainTarget as BodyComponent;
				}
			}

			// Scanning runs only when the cast found no fill-drain target.
			if (null == m_fillDrainTarget)
			{
				if (AcquireTargetsFromScanning(isPlayerGhosted))
				{
					targetedBody = m_fillDrainTarget as BodyComponent;
				}
			}

			if (null != targetedBody)
			{
				// A group ID is added to the inventory only the first time it is seen and not in
				// the final shipping game. The discovery effect and pop-up are skipped while the
				// UI is hidden.
				bool displayTargetedObjectStuff = m_showCreatureNames && targetedBody.CanHaveNounTaken();
				if (displayTargetedObjectStuff)
				{
					GroupID id = targetedBody.GetSelfIdentifierFromBody();
					if ((null != id) && (!isFinalShippingGame) && !WorldManager.s_playerInventory.HasGroupIDInInventory(id))
					{
						WorldManager.s_playerInventory.AddGroupIDToInventory(id, true);

						if (!TMCScreenManager.s_hideUI)
						{
							targetedBody.ShowNameStolenEffect();

							string discoveredPopUpString = id.GetLocalizedGroupName() + "\n " + UtilityMethods.GetLocalizedString("Discovered");
							managers.m_screenManager.ShowPopUpHelp(discoveredPopUpString, 3f, Color.white, false);
						}
					}
				}

				hasTrappableBody = targetedBody.CanBeTrapped();

				// The spray-layer ray toward the collider center tests line of sight. If something
				// else is hit first, the body is visible but blocked, so the fill-drain, frob and
				// pickup targets are dropped.
				if (hasTrappableBody)
				{
					Vector3 colliderVector = (targetedBody.GetColliderCenter() - cameraOrigin);
					Vector3 castDirection = colliderVector;
					float hitDistance = castDirection.magnitude;

					castDirection.Normalize();
					bool notOccluded = Physics.Raycast(cameraOrigin, castDirection, out hit, hitDistance, WorldManager.s_playerSprayLayerMask);
					// Vision holds when the ray hits nothing, or when its first hit is the
					// target's own object.
					bool targetHasVision = (!notOccluded) || (hit.collider.gameObject == targetedBody.gameObject);
					if (!targetHasVision)
					{
						// Here, we've seen the target, but didn't have a direct line to it.
						m_fillDrainTarget = null;
						m_frobTarget = null;
						m_pickupTarget = null;

						// Override the VisionLayer cast result so that it is more closely associated with the occluding hit.
						if (notOccluded && (hit.distance < m_trapRange))
						{
							hitInfoCameFromVisionLayer = false;

							m_trapHitInfo.m_isValid = true;
							m_trapHitInfo.m_hitDistance = hit.distance;
							m_trapHitInfo.m_hitCollider = hit.collider;
							m_trapHitInfo.m_hitPosition = hit.point;
							m_trapHitInfo.m_hitNormal = hit.normal;
						}
					}
					else if (hitDistance < m_trapRange)
					{
						Vector3 targetPosition = targetedBody.GetColliderCenter();
						m_trapHitInfo.m_isValid = UtilityMethods.SprayCast(base.gameObject, targetPosition, Vector3.down, out hit, m_trapRange, WorldManager.s_waypointLayerMask);
						hitInfoCameFromVisionLayer = false;
						if (m_trapHitInfo.m_isValid)
						{
							m_trapHitInfo.m_hitDistance = hitDistance;
							m_trapHitInfo.m_hitCollider = hit.collider;
							m_trapHitInfo.m_hitPosition = hit.point;
							m_trapHitInfo.m_hitNormal = hit.normal;
						}
						else
						{
							m_trapHitInfo.m_isValid = true;
							m_trapHitInfo.m_hitDistance = hitDistance;
							m_trapHitInfo.m_hitCollider = targetedBody.GetCharController();
							m_trapHitInfo.m_hitPosition = targetedBody.GetColliderCenter();
							m_trapHitInfo.m_hitNormal = targetedBody.transform.up;
						}
					}
				}
			}
		}

		// Tutorials and spray-specific targeting are skipped for ghosted players; the name pop-up
		// still runs.
		if (m_showCreatureNames && !isFinalShippingGame)
		{
			if (!isPlayerGhosted)
			{
				BodyComponentNPC targetedBodyNPC = targetedBody as BodyComponentNPC;

				bool isAlly = targetedBodyNPC && (TMCAllegiance.Ally == (targetedBodyNPC.GetBehaviorCapabilities(true) as BehaviorComCreature).DetermineAllegianceToHero());

				if (isAlly && targetedBodyNPC.CanNavigate())
				{
					managers.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.AlliesFollow, null, null);
				}

				switch (WorldManager.s_PlayerFunctionsScript.m_EquippedSpray)
				{
					case SpraySelection.AllyWaypoint:
						AcquireAllyWaypointInfo(cameraOrigin, cameraDirection);
						break;
					case SpraySelection.Trap:
						// The NPC is passed on as untrappable only when it cannot be trapped, and
						// this holds for allies too. Allies simply get no tutorials here.
						BodyComponentNPC untrappableBody = targetedBodyNPC;
						if (hasTrappableBody)
						{
							untrappableBody = null;
						}
						else if (!isAlly && null != untrappableBody)
						{
							if (untrappableBody.CanFly())
							{
								// The flight tutorial shows when the creature does not inhibit it
								// or the manager allows it. Otherwise it needs the creature within
								// trap range. Example: a range of 20 squares to 400, so a creature
								// 15 away (225) qualifies.
								bool hqFlightTutorialsDoDisplay = !untrappableBody.m_inhibitFlyingCreaturesCantBeTrappedTutorial || managers.m_TutorialManager.IsFlightTutorialUninhibited();
								if (!hqFlightTutorialsDoDisplay)
								{
									// Otherwise, only show the tutorial when the flying creature is within trap range.
									float adjustedDistanceToBody = (m_playerBody.GetHeadPosition() - untrappableBody.GetColliderCenter()).sqrMagnitude;
									hqFlightTutorialsDoDisplay = adjustedDistanceToBody < UtilityMethods.Square(m_trapRange);
								}

								if (hqFlightTutorialsDoDisplay)
								{
									managers.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.FlyingCreaturesCantBeTrapped, null, null);
								}
							}
							else if (untrappableBody.m_tooBigToTrap)
							{
								managers.m_TutorialManager.AttemptTutorialPresentation(TutorialEnum.TooBigToTrap, null, null);
							}
						}

						AcquireTrapInfo(hitInfoCameFromVisionLayer, directRaycastPosition, cameraOrigin, cameraDirection, untrappableBody);
						break;
				}
			}

			// Display the name and current health of the target in the UI.
			UpdateNounReminder(targetedBody, deltaSeconds);
		}
	}

	/// <summary>
	/// The targeted waypoint comes from the NPC manager. Separately, a plain ray up to the
	/// placement range on the waypoint layer gives the point where a new one would go.
	/// </summary>
	private void AcquireAllyWaypointInfo(Vector3 cameraOrigin, Vector3 cameraDirection)
	{
		NPCManager npcManager = GlobalManagers.GetInstance().m_NPCManager;

		m_targetedAllyWaypoint = npcManager.GetTargetedApple(cameraOrigin, cameraDirection);

		RaycastHit hit;
		m_waypointHitInfo.m_isValid = Physics.Raycast(cameraOrigin, cameraDirection, out hit, npcManager.m_allyWaypointPlacementRange, WorldManager.s_waypointLayerMask);
		if (m_waypointHitInfo.m_isValid)
		{
			m_waypointHitInfo.m_hitCollider = hit.collider;
			m_waypointHitInfo.m_hitPosition = hit.point;
			m_waypointHitInfo.m_hitNormal = hit.normal;
		}
	}

	/// <summary>
	/// Decides the trap placement point and which existing trap is targeted. The checks run in
	/// order: the trap hit info, then the direct vision-layer point, then a long recall cast, then
	/// the fill-drain focal point.
	/// </summary>
	private void AcquireTrapInfo(bool hitInfoCameFromVisionLayer, Vector3 directRaycastPosition, Vector3 cameraOrigin, Vector3 cameraDirection, BodyComponentNPC untrappableBody)
	{
		RaycastHit hit;
		// A fresh terrain cast is needed when the current info came from the vision layer, is
		// missing, or lies on the untrappable NPC's own hierarchy.
		bool needNewRaycast = (hitInfoCameFromVisionLayer || (!m_trapHitInfo.m_isValid) || (null != untrappableBody && m_trapHitInfo.m_hitCollider.transform.IsChildOf(untrappableBody.transform)));
		if (needNewRaycast)
		{
			m_trapHitInfo.m_isValid = UtilityMethods.SprayCast(base.gameObject, cameraOrigin, cameraDirection, out hit, m_trapRange, WorldManager.s_terrainLayerMask);
			if (m_trapHitInfo.m_isValid)
			{
				directRaycastPosition = hit.point;
				m_trapHitInfo.m_hitDistance = hit.distance;
				m_trapHitInfo.m_hitCollider = hit.collider;
				m_trapHitInfo.m_hitPosition = hit.point;
				m_trapHitInfo.m_hitNormal = hit.normal;
			}
		}

		// Use raycasting to find whether a trap must be targeted.
		LifePoolManager lifePoolManager = GlobalManagers.GetInstance().m_LifePoolManager;
		if (m_trapHitInfo.m_isValid)
		{
			m_targetedTrap = lifePoolManager.GetTargetedTrap(m_trapHitInfo.m_hitPosition);
			// A zero directRaycastPosition means no vision-layer point was recorded this frame, so
			// this second lookup is skipped.
			if ((null == m_targetedTrap) && (directRaycastPosition.sqrMagnitude > 0) && !directRaycastPosition.Equals(m_trapHitInfo.m_hitPosition))
			{
				m_targetedTrap = lifePoolManager.GetTargetedTrap(directRaycastPosition);
			}
		}
		else
		{
			// Without a valid trap hit, the longer cast up to kMaxTrapRecallRange only looks for
			// an existing trap to target; trap hit info stays invalid.
			bool targetedWaypointInfoIsValid = UtilityMethods.SprayCast(base.gameObject, cameraOrigin, cameraDirection, out hit, kMaxTrapRecallRange, WorldManager.s_waypointLayerMask);
			if (targetedWaypointInfoIsValid)
			{
				m_targetedTrap = lifePoolManager.GetTargetedTrap(hit.point);
			}
		}
		// Even if no raycast hit a trap, the trap at the fill drain target's focal point is still considered.
		if ((null == m_targetedTrap) && (null != m_fillDrainTarget))
		{
			m_targetedTrap = lifePoolManager.GetTargetedTrap(m_fillDrainTarget.GetFillDrainFocalPoint());
		}
	}

	/// <summary>
	/// Does nothing unless colorblind mode or creature pop-ups are on. While a named target is
	/// hovered, the timer counts down; once below zero, the info is shown and the timer pinned at
	/// zero, so each further hovered frame shows it again.
	/// </summary>
	private void UpdateNounReminder(BodyComponent targetedBody, float deltaSeconds)
	{
		TMCOptions tmcOptions = GlobalManagers.GetInstance().m_options;
		bool isColorblindMode = tmcOptions.m_colorBlindMode;
		if ((!isColorblindMode) && (!tmcOptions.m_creaturePopup))
		{
			return;
		}

		string targetDisplayName = ((null != targetedBody) && targetedBody.ShouldDisplayName() ? targetedBody.GetDisplayName() : string.Empty);
		if (0 < targetDisplayName.Length)
		{
			// Begin to display the reminder after hovering for awhile.
			m_reminderTimer -= deltaSeconds;

			// Colorblind mode requires the pop ups every single frame instead of just once upon entering to hover state.
			if ((isColorblindMode) || (m_reminderTimer < 0.0f))
			{
				m_reminderTimer = 0.0f;
				GlobalManagers.GetInstance().m_screenManager.ShowBodyInfo(targetedBody, targetDisplayName);
			}
		}
		else
		{
			// Allow a reminder for whatever we're looking at next.
			m_reminderTimer = Mathf.Min(TMCOptions.s_creaturePopupDelayRange.GetScaledValue(tmcOptions.m_creaturePopupDelay), m_reminderTimer + deltaSeconds);
		}
	}

	/// <summary>
	/// Sets the fill-drain target whenever the body is enabled and targetable, however far away it
	/// is. Frob and pickup are also set only within frob reach; returns false without touching any
	/// target otherwise.
	/// </summary>
	private bool ProcessBodyForTargeting(BodyComponent bodyToProcess)
	{
		if (!bodyToProcess.enabled)
		{
			return false;
		}

		if (!bodyToProcess.CanBeTargetedByPlayer())
		{
			return false;
		}

		m_fillDrainTarget = bodyToProcess;

		// Compared as squares: the default of 4 gives 16, so a body 3 away (9) is in reach and one
		// 5 away (25) is not.
		float frobDistance = m_defaultFrobDistance * m_defaultFrobDistance;
		float frobDistanceOverride = bodyToProcess.GetFrobDistanceOverride();
		if (0 < frobDistanceOverride)
		{
			frobDistance = frobDistanceOverride * frobDistanceOverride;
		}

		Transform viewTransform = WorldManager.s_worldCamera.transform;
		bool eligibleByDistance = (bodyToProcess.GetPositionForSight(viewTransform) - viewTransform.position).sqrMagnitude < frobDistance;
		if (eligibleByDistance)
		{
			if (bodyToProcess.CanBeFrobbed(m_playerBody))
			{
				m_frobTarget = bodyToProcess;
			}
			if (bodyToProcess.CanBePickedUp(m_playerBody.IsGhosted()))
			{
				m_pickupTarget = bodyToProcess;
			}
		}

		return true;
	}

	/// <summary>
	/// Tries in order: a BodyComponent (not for ghosted players), an InteractableObjectScript, then
	/// the first FrobbableInterface component. A plain frobbable can become the frob target but
	/// never the fill-drain target.
	/// </summary>
	private bool AcquireTargetsFromHitInfo(RaycastHit hit, bool isPlayerGhosted)
	{
		GameObject owningObject = hit.collider.gameObject;
		if (null == owningObject)
		{
			return false;
		}

		float frobDistance = m_defaultFrobDistance * m_defaultFrobDistance;
		Transform viewTransform = WorldManager.s_worldCamera.transform;

		if (!isPlayerGhosted)
		{
			BodyComponent bodyToProcess = owningObject.GetComponent<BodyComponent>();
			if (null != bodyToProcess)
			{
				return ProcessBodyForTargeting(bodyToProcess);
			}
		}

		InteractableObjectScript interactable = owningObject.GetComponent<InteractableObjectScript>();
		if (null != interactable)
		{
			m_fillDrainTarget = interactable;

			float frobDistanceOverride = interactable.GetFrobDistanceOverride();
			if (0 < frobDistanceOverride)
			{
				frobDistance = frobDistanceOverride * frobDistanceOverride;
			}

			Vector3 fillDrainFocalPoint = interactable.GetFillDrainFocalPoint();
			bool eligibleByDistance = (fillDrainFocalPoint - viewTransform.position).sqrMagnitude < frobDistance;
			if (eligibleByDistance)
			{
				// Only frob it if its focal point is in front of the camera.
				if ((WorldManager.s_worldCamera.WorldToScreenPoint(fillDrainFocalPoint).z > 0) && interactable.CanBeFrobbed(m_playerBody))
				{
					m_frobTarget = interactable;
				}
			}
			return true;
		}

		// Fall back to scanning the object's components and checking for the FrobbableInterface implementation.
		Component[] components = owningObject.GetComponents(typeof(FrobbableInterface));
		for (int i = 0, count = components.Length; i < count; ++i)
		{
			FrobbableInterface frobbable = components[i] as FrobbableInterface;
			if (frobbable != null)
			{
				float frobDistanceOverride = frobbable.GetFrobDistanceOverride();
				if (0 < frobDistanceOverride)
				{
					frobDistance = frobDistanceOverride * frobDistanceOverride;
				}

				bool eligibleByDistance = (frobbable.GetOwningObject().transform.position - viewTransform.position).sqrMagnitude < frobDistance;
				if (eligibleByDistance && frobbable.CanBeFrobbed(m_playerBody))
				{
					m_frobTarget = frobbable;
				}
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Priority order: the nearest frobbable wins only if it is in reach and frobbable. Next comes
	/// the nearest well, which returns only when it can be frobbed and otherwise stays as the
	/// fill-drain target. Last comes the nearest targetable body.
	/// </summary>
	private bool AcquireTargetsFromScanning(bool isPlayerGhosted)
	{
		GlobalManagers managers = GlobalManagers.GetInstance();
		float frobDistance = m_defaultFrobDistance * m_defaultFrobDistance;

		BodyComponent nearestFillDrainTargetBody;
		FrobbableInterface nearestFrobbable;
		managers.m_WorldManager.ScanForPlayerTargetedBodiesOrFrobbables(this, isPlayerGhosted, out nearestFillDrainTargetBody, out nearestFrobbable);

		Transform viewTransform = WorldManager.s_worldCamera.transform;
		if (null != nearestFrobbable)
		{
			float frobDistanceOverride = nearestFrobbable.GetFrobDistanceOverride();
			if (0 < frobDistanceOverride)
			{
				frobDistance = frobDistanceOverride * frobDistanceOverride;
			}

			bool eligibleByDistance = (nearestFrobbable.GetOwningObject().transform.position - viewTransform.position).sqrMagnitude < frobDistance;
			if (eligibleByDistance && nearestFrobbable.CanBeFrobbed(m_playerBody))
			{
				m_frobTarget = nearestFrobbable;
				return true;
			}
		}

		WellObjectScript nearestWell = managers.m_LifePoolManager.ScanForWells(m_playerBody);
		if (null != nearestWell)
		{
			m_fillDrainTarget = nearestWell;

			float frobDistanceOverride = nearestWell.GetFrobDistanceOverride();
			if (0 < frobDistanceOverride)
			{
				frobDistance = frobDistanceOverride * frobDistanceOverride;
			}

			bool eligibleByDistance = (nearestWell.GetFillDrainFocalPoint() - viewTransform.position).sqrMagnitude < frobDistance;
			if (eligibleByDistance && nearestWell.CanBeFrobbed(m_playerBody))
			{
				m_frobTarget = nearestWell;
				return true;
			}
		}

		if (null != nearestFillDrainTargetBody)
		{
			m_fillDrainTarget = nearestFillDrainTargetBody;

			float frobDistanceOverride = nearestFillDrainTargetBody.GetFrobDistanceOverride();
			if (0 < frobDistanceOverride)
			{
				frobDistance = frobDistanceOverride * frobDistanceOverride;
			}

			Vector3 focalPoint = nearestFillDrainTargetBody.GetPositionForSight(viewTransform);
			bool eligibleByDistance = (focalPoint - viewTransform.position).sqrMagnitude < frobDistance;
			if (eligibleByDistance)
			{
				if (nearestFillDrainTargetBody.CanBeFrobbed(m_playerBody))
				{
					m_frobTarget = nearestFillDrainTargetBody;
				}

				if (nearestFillDrainTargetBody.CanBePickedUp(isPlayerGhosted))
				{
					m_pickupTarget = nearestFillDrainTargetBody;
				}
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Draws a world label for the first non-empty target in priority order, from fill-drain down
	/// to waypoint hit, then returns a text block of input, cutscene, pitch, FOV and FSM state.
	/// </summary>
	public override string GetBrainDebugInfo()
	{
		if (m_isInsideMindspace)
		{
			if (null != m_currentMindspaceButton)
			{
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_currentMindspaceButton.transform.position, m_currentMindspaceButton.name, Color.yellow);
			}
		}
		else if (m_fillDrainTarget != null)
		{
			GameObject targetedObject = m_fillDrainTarget.GetOwningObject();
			if (targetedObject)
			{
				string fillDrainText = "FillDrain\n" + targetedObject.name;
				if (m_fillDrainTarget.CanBeInspected(WorldManager.s_worldCamera.transform.position))
				{
					fillDrainText += "\nInspectable";
				}
				if (m_fillDrainTarget == m_frobTarget)
				{
					fillDrainText += "\nFrobbable";
				}
				if (m_fillDrainTarget as BodyComponent == m_pickupTarget)
				{
					fillDrainText += "\nPickup";
				}

				Vector3 textWorldLocation;
				if (m_trapHitInfo.m_isValid)
				{
					fillDrainText += " (" + m_trapHitInfo.m_hitDistance.ToString("0.0") + ")";
					textWorldLocation = m_trapHitInfo.m_hitPosition;
				}
				else
				{
					fillDrainText += " (too far or unable to trap)";
					textWorldLocation = m_fillDrainTarget.GetFillDrainFocalPoint();
				}
				UtilityMethods.DrawInfoWithArrow(textWorldLocation, targetedObject.transform.forward, fillDrainText);
			}
		}
		else if (m_frobTarget != null)
		{
			string trapText = "Frob\n" + m_frobTarget.GetOwningObject().name;
			if (m_trapHitInfo.m_isValid)
			{
				trapText += " (" + m_trapHitInfo.m_hitDistance.ToString("0.0") + ")";
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_trapHitInfo.m_hitPosition, trapText, Color.yellow);
			}
			else
			{
				trapText += " (Too far to trap)";
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_frobTarget.GetOwningObject().transform.position, trapText, Color.yellow);
			}
		}
		else if (null != m_pickupTarget)
		{
			string trapText = "Pickup\n" + m_pickupTarget.GetOwningObject().name;
			if (m_trapHitInfo.m_isValid)
			{
				trapText += " (" + m_trapHitInfo.m_hitDistance.ToString("0.0") + ")";
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_trapHitInfo.m_hitPosition, trapText, Color.yellow);
			}
			else
			{
				trapText += " (Too far to trap)";
				UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_pickupTarget.GetOwningObject().transform.position, trapText, Color.yellow);
			}
		}
		else if (null != m_targetedAllyWaypoint)
		{
			UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_targetedAllyWaypoint.transform.position, "Targeted\nApple", Color.yellow);
		}
		else if (null != m_targetedTrap)
		{
			UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_targetedTrap.m_TrapLocation + m_targetedTrap.m_exactNormal, "Targeted\nTrap", Color.yellow);

			string trapStatsText = "Cost: " + m_targetedTrap.m_TrapHealth;
			trapStatsText += "\nRadius: " + m_targetedTrap.m_TrapRadius;
			UtilityMethods.DrawTextInWorld(WorldManager.s_worldCamera, m_targetedTrap.m_TrapLocation, trapStatsText, Color.yellow);
		}
		else if (m_trapHitInfo.m_isValid)
		{
			string trapText = "Trap: ";
			trapText += (null != m_trapHitInfo.m_hitCollider ? m_trapHitInfo.m_hitCollider.name : "o");
			trapText += " (" + m_trapHitInfo.m_hitDistance.ToString("0.0") + ")";
			UtilityMethods.DrawInfoWithArrow(m_trapHitInfo.m_hitPosition, m_trapHitInfo.m_hitNormal, trapText);
		}
		else if (m_waypointHitInfo.m_isValid)
		{
			string waypointText = "Waypoint: ";
			waypointText += (null != m_waypointHitInfo.m_hitCollider ? m_waypointHitInfo.m_hitCollider.name : "o");
			waypointText += " (" + m_waypointHitInfo.m_hitDistance.ToString("0.0") + ")";
			UtilityMethods.DrawInfoWithArrow(m_waypointHitInfo.m_hitPosition, m_waypointHitInfo.m_hitNormal, waypointText);
		}

		string debugText = "=== PLAYER BRAIN ===\n";
		debugText += "\tEquipped: " + WorldManager.s_PlayerFunctionsScript.m_EquippedSpray.ToString() + "\n";
		debugText += "\tNumber of Lovers: " + m_lovers.Count.ToString() + "\n";
		debugText += "\tNumber of Haters: " + m_haters.Count.ToString() + "\n";
		debugText += "\tIn Cutscene: " + m_playerBody.m_InCutscene.ToString() + "\n";
		debugText += "\tIn Partial Cutscene: " + m_playerBody.m_InPartialCutscene.ToString() + "\n";
		debugText += "\tInput Enabled: " + PlayerInput.InputEnabled.ToString() + "\n";
		debugText += "\tPlayerCursorLocked: " + WorldManager.m_PlayerCursorLocked.ToString() + "\n";
		debugText += "\tScreen.lockCursor: " + Screen.lockCursor.ToString() + "\n";
		debugText += "\tScreen.showCursor: " + Screen.showCursor.ToString() + "\n";

		bool isMouseAndKeyboard = TMCInputManager.IsUsingMouseAndKeyboard();
		debugText += "\tMouseAndKeyboard: " + isMouseAndKeyboard.ToString() + "\n";
		if (isMouseAndKeyboard)
		{
			debugText += "\tMouseLook: " + TMCInputManager.GetLookInput().ToString() + "\n";
		}
		else
		{
			// Shows how far the stick ramp-up has progressed, as a percentage of
			// m_lookRampupDuration.
			debugText += "\tStickLook: " + TMCInputManager.GetLookInput().ToString() + " (" + (100.0f * m_lookRampupTimer / m_analogLookSettings.m_lookRampupDuration).ToString("0.00") + "%)\n";
		}

		debugText += "\tMoveInput: " + TMCInputManager.GetMovementInput().ToString() + "\n";
		debugText += "\tPitch Degrees: " + ConvertCameraPitchToLogicalPitch().ToString("0.0") + "\n";

		// Arguably the most useful variable when dealing with wide-screen aspect ratios.
		float verticalFOV = WorldManager.s_worldCamera.fieldOfView;
		float halfVerticalFOV = verticalFOV * Mathf.Deg2Rad;
		// Horizontal FOV is 2·atan(tan(v/2)·aspect). Example: a vertical 60 at 16:9 gives tan 30°
		// ≈ 0.577, times 1.778 ≈ 1.026, so about 91.5 degrees.
		float horizontalFOVHalfAngle = 2.0f * Mathf.Atan(Mathf.Tan(halfVerticalFOV / 2.0f) * WorldManager.s_worldCamera.aspect);
		float horizontalFOV = horizontalFOVHalfAngle * Mathf.Rad2Deg;
		debugText += "\tFOV (horizontal x vertical): " + horizontalFOV + " x " + verticalFOV + "\n";

		debugText += m_playerInputFSM.GetPlayerInputFSMDebugInfo();

		return debugText;
	}

	/// <summary>
	/// Optionally clears the targets, and always asks the input FSM to return to idle.
	/// </summary>
	public override void ResetBrain(bool resetTargetsToo)
	{
		if (resetTargetsToo)
		{
			m_fillDrainTarget = null;
			m_frobTarget = null;
			m_pickupTarget = null;
			m_targetedTrap = null;
			m_targetedAllyWaypoint = null;
		}

		m_playerInputFSM.RequestStateChange(new PlayerInputStateIdle.Request());
	}

	/// <summary>
	/// Inside the dilation distance, both cone angles blend toward the camera FOV as the target
	/// nears. Example: at distance 1 with a dilation distance of 2 the blend is 0.5, so a 30 degree
	/// cone under a 60 degree FOV becomes 45.
	/// </summary>
	private void AdjustForAngleDilation(Vector3 targetPosition, Transform cameraTransform, float angleDilationDistance, ref float yawDeg, ref float pitchDeg)
	{
		float distanceOfTargetFromCamera = (targetPosition - cameraTransform.position).magnitude;
		if (distanceOfTargetFromCamera < angleDilationDistance)
		{
			// The closer the target gets, the wider the cone becomes, up to the camera's field of view.
			float currentMax = WorldManager.s_worldCamera.fieldOfView;
			float blendFactor = (1.0f - (distanceOfTargetFromCamera / angleDilationDistance));
			yawDeg = Mathf.Lerp(yawDeg, currentMax, blendFactor);
			pitchDeg = Mathf.Lerp(pitchDeg, currentMax, blendFactor);
		}
	}

	/// <summary>
	/// Range is the larger of sight distance and the body's minimum visibility distance, or the
	/// final shipping game's targeting distance when one exists. Dilation starts at the body's
	/// height plus radius. Ghosted bodies fail unless the player can see ghosts.
	/// </summary>
	public override bool CanSeeBody(BodyComponent targetBody, bool bIsAlly = false)
	{
		Transform cameraTransform = WorldManager.s_worldCamera.transform;
		Vector3 targetPosition = targetBody.GetPositionForSight(cameraTransform);

		TMCFinalShippingGame finalShippingGame = GlobalManagers.GetInstance().GetFinalShippingGame();
		float maxDistance = (null == finalShippingGame) ? Mathf.Max(m_sightDistance, targetBody.m_minVisibilityDistance) : finalShippingGame.GetTargetingDistance();
		float yawConeDeg = m_sightConeYawDeg;
		float pitchConeDeg = m_sightConePitchDeg;

		// A small body very close to the camera needs a wider cone, thus dilation.
		float angleDilationEffectDistance = targetBody.GetEffectiveHeight() + targetBody.GetEffectiveRadius();
		AdjustForAngleDilation(targetPosition, cameraTransform, angleDilationEffectDistance, ref yawConeDeg, ref pitchConeDeg);

		bool eligibleBySight = UtilityMethods.IsWithinTransformDistanceAndAngles(cameraTransform, targetPosition, 0.0f, maxDistance, yawConeDeg, pitchConeDeg);
		if (eligibleBySight)
		{
			if (!WorldManager.s_PlayerBody.CanSeeGhosts())
			{
				eligibleBySight = !targetBody.ShouldBeGhosted();
			}
		}
		return eligibleBySight;
	}

	/// <summary>
	/// Uses a fixed dilation distance of 5 and plain sight distance, with no ghost check.
	/// </summary>
	public override bool CanSeeObject(GameObject targetObject)
	{
		Transform cameraTransform = WorldManager.s_worldCamera.transform;
		Vector3 targetPosition = targetObject.transform.position;
		float yawConeDeg = m_sightConeYawDeg;
		float pitchConeDeg = m_sightConePitchDeg;
		float angleDilationEffectDistance = 5.0f;
		AdjustForAngleDilation(targetPosition, cameraTransform, angleDilationEffectDistance, ref yawConeDeg, ref pitchConeDeg);

		bool eligibleBySight = UtilityMethods.IsWithinTransformDistanceAndAngles(cameraTransform, targetPosition, 0.0f, m_sightDistance, yawConeDeg, pitchConeDeg);
		return eligibleBySight;
	}

	/// <summary>
	/// callingState is not consulted; the last state to call sets the intention.
	/// </summary>
	public void SetPlayerActionIntention(PlayerInputState callingState, PlayerActionIntention actionIntention)
	{
		m_actionIntention = actionIntention;
	}

	/// <summary>
	/// Returns None while input is off, in any cutscene, or while button input is inhibited; the
	/// stored intention is kept for later.
	/// </summary>
	public PlayerActionIntention GetPlayerActionIntention()
	{
		if ((!PlayerInput.InputEnabled) ||
			m_playerBody.m_InCutscene ||
			m_playerBody.m_InPartialCutscene ||
			TMCInputManager.IsButtonInputInhibited(null))
		{
			return PlayerActionIntention.None;
		}

		return m_actionIntention;
	}

	/// <summary>
	/// A fill-drain body is highlighted only if the player can inspect, the body can be interacted
	/// with and it is a vulnerable NPC. On any change the old effect is killed first. The new
	/// effect is shown again every frame it stays highlighted.
	/// </summary>
	private void PresentHighlightedBody()
	{
		BodyComponent newlyHighlightedBody = (WorldManager.s_playerInventory.m_playerCanInspect) ? m_fillDrainTarget as BodyComponent : null;
		if (null != newlyHighlightedBody)
		{
			bool isVulnerableNPC;
			bool isEligibleForTarggeting = newlyHighlightedBody.CanBeInteractedWith(WorldManager.s_worldCamera.transform.position, m_playerBody.IsGhosted(), out isVulnerableNPC);
			if (!isEligibleForTarggeting || !isVulnerableNPC)
			{
				// Below, this will prompt the effect to be released.
				newlyHighlightedBody = null;
			}
		}

		if (m_highlightedBody != newlyHighlightedBody)
		{
			if (null != m_highlightedBody)
			{
				m_highlightedBody.KillHighlightEffect();
			}

			m_highlightedBody = newlyHighlightedBody;
			if (null != m_highlightedBody)
			{
				// Lovers change rarely, so this keeps us from needing to track delta changes to the m_lovers list.
				CalculateWhetherHasMultipleAlliesToCycle();
			}
		}

		if (null != m_highlightedBody)
		{
			m_highlightedBody.ShowHighlightEffect();
		}
	}

	/// <summary>
	/// Moves the brain from haters to lovers without duplicates. Each list that changes gets a
	/// fresh enumerator so PreachToLoversAndHaters does not use a stale one.
	/// </summary>
	public void AcknowledgeLove(BrainComponentAI aiBrain)
	{
		if (m_haters.Contains(aiBrain))
		{
			m_haters.Remove(aiBrain);
			m_hatersIterator = m_haters.GetEnumerator();
		}
		if (!m_lovers.Contains(aiBrain))
		{
			m_lovers.Add(aiBrain);
			m_loversIterator = m_lovers.GetEnumerator();
		}
	}

	/// <summary>
	/// Mirror of AcknowledgeLove: moves the brain from lovers to haters.
	/// </summary>
	public void AcknowledgeHate(BrainComponentAI aiBrain)
	{
		if (m_lovers.Contains(aiBrain))
		{
			m_lovers.Remove(aiBrain);
			m_loversIterator = m_lovers.GetEnumerator();
		}
		if (!m_haters.Contains(aiBrain))
		{
			m_haters.Add(aiBrain);
			m_hatersIterator = m_haters.GetEnumerator();
		}
	}

	/// <summary>
	/// Removes the brain from both lists, reassigning the enumerator of each list it leaves.
	/// </summary>
	public void AcknowledgeApathy(BrainComponentAI aiBrain)
	{
		if (m_lovers.Contains(aiBrain))
		{
			m_lovers.Remove(aiBrain);
			m_loversIterator = m_lovers.GetEnumerator();
		}
		if (m_haters.Contains(aiBrain))
		{
			m_haters.Remove(aiBrain);
			m_hatersIterator = m_haters.GetEnumerator();
		}
	}

	/// <summary>
	/// Changes only the target; UpdateZoom eases the cameras toward the new FOV over the following
	/// frames.
	/// </summary>
	public void SetUseGameplayFOV(bool allowed)
	{
		m_useGameplayFOV = allowed;
	}

	/// <summary>
	/// Snaps all cameras straight to the gameplay FOV instead of easing.
	/// </summary>
	public void OnEverythingFullyLoaded()
	{
		ForceInitialGameplayFOV();
	}

	/// <summary>
	/// Switches the zoom target, look speed scaling, stick stickiness and flying-style movement
	/// over to mindspace behaviour.
	/// </summary>
	public void OnEnterMindSpace()
	{
		m_isInsideMindspace = true;
	}

	public void OnExitMindSpace()
	{
		m_isInsideMindspace = false;
	}

	public float GetMindspaceFOV()
	{
		return kStandardizedFOV;
	}

	/// <summary>
	/// Sets every camera at once. While UpdateZoom keeps running, it then eases them back toward
	/// its own target.
	/// </summary>
	public void ForceFOVForAllCameras(float desiredFOV)
	{
		for (int count = m_cameraArray.Length, i = 0; i < count; ++i)
		{
			m_cameraArray[i].fieldOfView = desiredFOV;
		}
	}	

	public void ForceInitialGameplayFOV()
	{
		float desiredFOV = GetGameplayFOV();
		for (int count = m_cameraArray.Length, i = 0; i < count; ++i)
		{
			m_cameraArray[i].fieldOfView = desiredFOV;
		}
	}

	/// <summary>
	/// Sets every camera to 170; while inside mindspace, UpdateZoom then eases them toward
	/// GetMindspaceFOV.
	/// </summary>
	public void ForceInitialMindspaceFOV()
	{
		float desiredFOV = 170.0f;
		for (int count = m_cameraArray.Length, i = 0; i < count; ++i)
		{
			m_cameraArray[i].fieldOfView = desiredFOV;
		}
	}

	/// <summary>
	/// Reads the options FOV through s_gameplayFOVRange when gameplay FOV is in use, otherwise the
	/// camera FOV captured at init.
	/// </summary>
	public float GetGameplayFOV()
	{
		float defaultGameplayFOV;
		if (m_useGameplayFOV)
		{
			defaultGameplayFOV = TMCOptions.s_gameplayFOVRange.GetScaledValue(GlobalManagers.GetInstance().m_options.m_verticalFOV);
		}
		else
		{
			defaultGameplayFOV = m_originalFOV;
		}

		return defaultGameplayFOV;
	}

	/// <summary>
	/// The save and load overrides write and restore nothing; this brain's state is rebuilt in
	/// InitBrainDerived.
	/// </summary>
	protected override void SaveBrainDerived(ES2Writer activeWriter, string savedInstanceID)
	{
	}

	protected override void PreLoadBrainDerived()
	{
	}

	protected override void LoadBrainDerived(ES2Reader activeReader, string savedInstanceID)
	{
	}

	protected override void PostLoadBrainDerived()
	{
	}
}
