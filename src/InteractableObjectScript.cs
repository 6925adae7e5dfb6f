/*
 * Base behaviour for objects the player can use. Frobbing forwards an "OnFrob" event to every
 * PlayMakerFSM on the object. The virtual hooks for life, drain and fill, and save/load default to
 * doing nothing or returning false. Awake caches the FSMs before calling InitAwake, and Start
 * calls InitStart, so subclasses add setup through those overrides. Calls that reach OnFrob before
 * Awake would find MyFSMs unset.
 */
using System;
using UnityEngine;

public class InteractableObjectScript : MonoBehaviour, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface, FillDrainInterface
{
	public bool isGhosted;

	public bool isPickup;

	public bool IsFrobbable;

	public Animator ObjectAnimator;

	public Animation ObjectAnimation;

	public ParticleSystem ColorParticles;

	public GameObject ColorMesh;

	protected PlayMakerFSM[] MyFSMs;

	[SerializeField]
	private float m_frobDistanceOverride = -1f;

	[SerializeField]
	[TooltipAttribute("Localized tag that represents reticle text that appears when human player is about to frob this thing. Defaults to 'Use' if blank")]
	private string m_localizedTagForUseReticle = string.Empty;

	private void Awake()
	{
		MyFSMs = GetComponents<PlayMakerFSM>();
		InitAwake();
	}

	private void Start()
	{
		InitStart();
	}

	public string GetUseLabel()
	{
		if (m_localizedTagForUseReticle.Length > 0)
		{
			return UtilityMethods.GetLocalizedString(m_localizedTagForUseReticle);
		}
		return TMCStrings.USE;
	}

	public float GetFrobDistanceOverride()
	{
		return m_frobDistanceOverride;
	}

	public bool CanBeFrobbed(BodyComponent frobber)
	{
		// Only player bodies may frob, and only when the object is a pickup or marked frobbable.
		// For example, isPickup true with a non-player frobber returns false.
		if ((!isPickup && !IsFrobbable) || !(frobber is BodyComponentPlayer))
		{
			return false;
		}
		return true;
	}

	public virtual void OnFrob(BodyComponent frobber)
	{
		PlayMakerFSM[] myFSMs = MyFSMs;
		foreach (PlayMakerFSM obj in myFSMs)
		{
			obj.Fsm.Event("OnFrob");
		}
	}

	public void EndFrob(BodyComponent frobber)
	{
	}

	public virtual void InitAwake()
	{
	}

	public virtual void InitStart()
	{
	}

	public virtual void CheckLife()
	{
	}

	public virtual void Die()
	{
	}

	public virtual void Revive()
	{
	}

	public GameObject GetOwningObject()
	{
		return base.gameObject;
	}

	public virtual Vector3 GetFillDrainFocalPoint()
	{
		// The collider's bounds centre is used only for a non-trigger collider. With no collider,
		// or with a trigger collider, the transform position is used instead.
		return (!((UnityEngine.Object)null != (UnityEngine.Object)base.collider) || base.collider.isTrigger) ? base.transform.position : base.collider.bounds.center;
	}

	public float GetEffectiveHeight()
	{
		// With no collider the height defaults to 1.
		return (!base.collider) ? 1f : base.collider.bounds.size.y;
	}

	public bool CanBeInspected(Vector3 inspectorPosition)
	{
		return false;
	}

	public virtual bool CanStartDrain(Vector3 DrainerPosition)
	{
		return false;
	}

	public virtual void StartLifeDrain()
	{
	}

	public virtual bool DoLifeDrain(BodyComponentPlayer drainingPlayer)
	{
		return false;
	}

	public virtual void StopLifeDrain()
	{
	}

	public virtual bool CanStartFill(out bool notifyInsufficientLife)
	{
		notifyInsufficientLife = false;
		return false;
	}

	public virtual void StartLifeFill()
	{
	}

	public virtual bool DoLifeFill(BodyComponentPlayer fillingPlayer)
	{
		return false;
	}

	public virtual void StopLifeFill()
	{
	}

	/// <summary>
	/// Subclasses have their transform saved unless they override this to return false.
	/// </summary>
	public virtual bool ShouldSaveLoadTheTransform()
	{
		return true;
	}

	public string CreateSaveTag(string savedInstanceID, string propertyName)
	{
		// The runtime type name keeps tags of different subclasses apart. For example, ID "A7" on
		// subclass Door with property "open" gives "A7.Door.open".
		string text = savedInstanceID + "." + GetType().ToString() + "." + propertyName;
		return text;
	}

	public virtual void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
	}

	public virtual void PreLoadComponent()
	{
	}

	public virtual void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
	}

	public virtual void PostLoadComponent()
	{
	}

}
