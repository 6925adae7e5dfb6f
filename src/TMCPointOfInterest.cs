/*
 * Defines a spot that registers itself with the NPC and world managers. It offers itself to AI
 * brains that pass a chain of filters and can be used ("frobbed") once. EvaluateBrain applies
 * health, distance, object, group, movement, action, special and pathability filters in turn, then
 * acknowledges this point to the brain. The first frob sets a flag that blocks both further frobs
 * and any more AI acknowledgement until Start or a game start or end clears it. Save/load stores
 * only the transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TMCPointOfInterest : MonoBehaviour, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface
{
	/// <summary>
	/// Used both as the reaction position and as the destination of the ground path check in
	/// IsCompatible.
	/// </summary>
	[Tooltip("if null, then self is used as the marker, otherwise, stand on marker and look at self")]
	[SerializeField] private GameObject m_reactionMarker = null;
	[Tooltip("if null, then self is used as the look focus, otherwise, stand on reaction marker and look at self")]
	[SerializeField] private Transform m_lookMarker = null;

	/// <summary>
	/// Compared as a squared distance, so it should be non-negative.
	/// </summary>
	public float m_broadcastRadius = 10f;
	public List<GameObject> m_objectFilters = new List<GameObject>();
	public List<GroupID> m_groupIDFilters = new List<GroupID>();
	public List<MovementData> m_movementFilters = new List<MovementData>();
	public List<ActionData> m_actionFilters = new List<ActionData>();
	public List<SpecialData> m_specialFilters = new List<SpecialData>();

	public MovementSpeed m_approachSpeed = MovementSpeed.Run;
	/// <summary>
	/// A maximum below 0.01 makes IsCompatible check ground pathability before accepting a
	/// non-flying brain.
	/// </summary>
	public RangedFloat m_reactionRadius = new RangedFloat(3f, 5f);
	public RangedFloat m_minReactionDuration = new RangedFloat(3f, 8f);

	public AnimationClip m_reactionAnim;
	public bool m_loopAnim = true;
	public bool m_isHealth;

	public bool m_canBeFrobbedByPlayer;
	public bool m_disappearUponFrob;
	/// <summary>
	/// Not serialized, so it is reset in Start, OnReduxGameStart and OnReduxGameEnd rather than
	/// restored.
	/// </summary>
	[System.NonSerialized] private bool m_hasBeenFrobbed;

	[Tooltip("Localized tag that represents reticle text that appears when human player is about to frob this thing. Defaults to 'Use' if blank")]
	[SerializeField] private string m_localizedTagForUseReticle = string.Empty;

	/// <summary>
	/// Held as fields and reassigned from GetEnumerator on each IsCompatible call.
	/// </summary>
	private List<GroupID>.Enumerator m_groupIDFiltersIterator;
	private List<ActionData>.Enumerator m_actionFiltersIterator;
	private List<SpecialData>.Enumerator m_specialFiltersIterator;

	void Start()
	{
		m_hasBeenFrobbed = false;

		GlobalManagers managers = GlobalManagers.GetInstance();
		managers.m_NPCManager.RegisterPointOfInterest(this);
		managers.m_WorldManager.RegisterFrobbable(this);
	}
	public void OnReduxGameStart()
	{
		m_hasBeenFrobbed = false;
	}
	public void OnReduxGameEnd()
	{
		m_hasBeenFrobbed = false;
	}
	void OnDestroy()
	{
		// Unregistration is skipped during shutdown, when the managers may already be gone.
		if(GlobalManagers.AreShuttingDown())
			return;

		GlobalManagers managers = GlobalManagers.GetInstance();
		managers.m_WorldManager.UnRegisterFrobbable(this);
		managers.m_NPCManager.UnregisterPointOfInterest(this);
	}

	public void EvaluateBrain(BrainComponentAI aiBrain)
	{
		if(m_hasBeenFrobbed)// already done. Nothing to do
			return;

		if(IsCompatible(aiBrain))
		{
			aiBrain.AcknowledgePOI(this);
		}
	}

	private bool IsCompatible(BrainComponentAI aiBrain)
	{
		// A health point is ignored by NPCs already at full health.
		if(m_isHealth && aiBrain.m_body.GetCurrentHealth() == aiBrain.m_body.GetMaxHealth())
			return false;

		// out of broadcast radius
		float sqrDistance = (aiBrain.transform.position - this.transform.position).sqrMagnitude;
		// Squared comparison avoids a square root. With radius 10, a brain 11 away gives 121 > 100
		// and is rejected.
		if(sqrDistance > (m_broadcastRadius * m_broadcastRadius))
			return false;

		// not in object list
		if(m_objectFilters.Count > 0 && !m_objectFilters.Contains(aiBrain.gameObject))
			return false;

		//Check Groups
		//Checking What the POI Filters are set at -specific name from above
		//Checking Gameobject we're checking against
		BodyComponentNPC body = aiBrain.m_body;

		if(!body.CanNavigate())// not in navegatable state
			return false;

		// An empty filter list means no restriction. Otherwise one matching group is enough, and
		// null entries are skipped.
		if(m_groupIDFilters.Count > 0)
		{
			GroupID selfID = body.GetSelfIdentifierFromBody();
			bool match = false;

			m_groupIDFiltersIterator = m_groupIDFilters.GetEnumerator();
			while(m_groupIDFiltersIterator.MoveNext())
			{
				GroupID filterGroup = m_groupIDFiltersIterator.Current;
				if( null == filterGroup )
					continue;

				if(filterGroup.IsCandidateWithinThisGroup(selfID))
				{
					match = true;
					break;
				}
			}
			if(!match)
			{
				return false;
			}
		}

		// The movement, action and special filters all read this cast result, so each assumes the
		// behaviour is a BehaviorComCreature.
		BehaviorComCreature behavior = body.GetBehaviorCapabilities(true) as BehaviorComCreature;
		if(m_movementFilters.Count > 0)
		{
			// A creature with no movement data is rejected whenever movement filters exist.
			if(null == behavior.m_movementData || !m_movementFilters.Contains(behavior.m_movementData))
			{
				return false;
			}
		}

		if(m_actionFilters.Count > 0)
		{
			bool match = false;
			m_actionFiltersIterator = m_actionFilters.GetEnumerator();
			while(m_actionFiltersIterator.MoveNext())
			{
				ActionData filterAction = m_actionFiltersIterator.Current;
				if( null == filterAction )
					continue;

				// Only the behaviour's current action data is compared, and any one listed action
				// passes.
				if(filterAction == behavior.m_actionData)
				{
					match = true;
					break;
				}
			}
			if(!match)
			{
				return false;
			}
		}

		if(m_specialFilters.Count > 0)
		{
			bool match = false;
			m_specialFiltersIterator = m_specialFilters.GetEnumerator();
			while(m_specialFiltersIterator.MoveNext())
			{
				SpecialData filterSpecial = m_specialFiltersIterator.Current;
				// Unlike the group and action loops, null entries are passed to HasSpecial
				// unchanged.
				if(behavior.HasSpecial(filterSpecial))
				{
					match = true;
					break;
				}
			}
			if(!match)
			{
				return false;
			}
		}

		// With the default reaction radius (3 to 5), this check is skipped. Only a ground-bound
		// creature with a near-zero radius gets a path test here.
		if(!body.CanFly() && m_reactionRadius.m_max < 0.01f)//need to check pathability if creature can't fly, and it won't be secondarily checked when the AI actually approaches the POI
		{
			Vector3 dest = (null != m_reactionMarker) ? m_reactionMarker.transform.position : transform.position;
			if(!UtilityMethods.CanPathAlongGround(aiBrain, dest))
			{
				return false;
			}
		}

		return true;
	}

	public GameObject GetOwningObject()
	{
		return gameObject;
	}

	public string GetUseLabel()
	{
		// A blank tag falls back to the default use label.
		if(m_localizedTagForUseReticle.Length > 0)
			return UtilityMethods.GetLocalizedString(m_localizedTagForUseReticle);

		return TMCStrings.USE;//return "Use"
	}
	public bool CanBeFrobbed(BodyComponent frobber)
	{
		// Non-player frobbers only need the object enabled, active and unused. Players also need
		// m_canBeFrobbedByPlayer.
		return enabled && gameObject.activeInHierarchy && !m_hasBeenFrobbed && (m_canBeFrobbedByPlayer || frobber is BodyComponentPlayer == false);
	}
	public void OnFrob(BodyComponent frobber)
	{
		if(CanBeFrobbed(frobber))
		{
			// Set before notifying the PlaceableLevelObject, so later CanBeFrobbed calls already
			// fail.
			m_hasBeenFrobbed = true;

			PlaceableLevelObject plo = GetComponent<PlaceableLevelObject>();
			if(null != plo)
				plo.OnInterestedFrob(frobber);

			//disappearance? We save in PLO instead because PLO contents (this poi) will be disabled by its parent
			if(m_disappearUponFrob)
			{
				gameObject.SetActive(false);
			}
		}
	}
	public void EndFrob(BodyComponent frobber)
	{
	}
	public float GetFrobDistanceOverride()
	{
		// -1 means no override of the frob distance.
		return -1;//invalid
	}

	/************** Save/Load Interfaces ***************/
	//nothing to save, PlaceableLevelObject ( or StateManager? ) should reenable.

	public bool ShouldSaveLoadTheTransform()
	{
		// Nothing else is saved, but the transform still is.
		return true;
	}
	public string CreateSaveTag(string savedInstanceID, string propertyName)
	{
		// Uses the runtime type name, so a subclass gets its own tag prefix.
		string uniqueTag = savedInstanceID + "." + GetType().ToString() + "." + propertyName;
		return uniqueTag;
	}
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
	}
	public void PreLoadComponent()
	{
	}
	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
	}
	public void PostLoadComponent()
	{
	}
	/************** End Save/Load Interfaces ***************/

	public Vector3 GetReactionPosition()
	{
		if(null != m_reactionMarker)
			return m_reactionMarker.transform.position;
		else
			return transform.position;
	}
	public Transform GetLookFocus()
	{
		if(null != m_lookMarker)
			return m_lookMarker;
		else
			return transform;
	}
}
