/*
 * A button that sends the elevator up or down, either as a call button or as an in-car button,
 * through ActivateElevator, and plays its click cue on every press. The first press also plays a
 * VO action and sets the goal text if one is given. m_hasBeenPressed is saved, so these extras
 * stay one-time across loads.
 */
using UnityEngine;

public class ElevatorButtonScript : MonoBehaviour, TMCComponentInterface, SaveLoadComponentInterface, FrobbableInterface
{
	public bool m_isCallButton;
	public bool m_callUp;
	public SECTR_AudioCue m_buttonAudio;
	public ElevatorReplaceScript m_elevatorScript;
	public TMCNarrativeThread m_narrativeThread;
	public TMCNarrativeActionVO m_narrativeAction;
	public bool m_hasBeenPressed = false;
	public float m_frobDistance = 3.0f;
	private bool m_frobbable = true;
	public string m_goalUpdate = string.Empty;

	public string GetUseLabel()
	{
		if(m_isCallButton)
		{
			return UtilityMethods.GetLocalizedString("USE_ELEVATORBUTTON");
		}
		else
		{
			return UtilityMethods.GetLocalizedString("USE_ELEVATORBUTTON2");
		}
	}

	public bool CanBeFrobbed(BodyComponent frobber)
	{
		// Ghosted players cannot use this button.
		return m_frobbable && frobber is BodyComponentPlayer && !frobber.IsGhosted();
	}

	public GameObject GetOwningObject()
	{
		return gameObject;
	}

	public void OnFrob( BodyComponent frobber )
	{
		// The elevator ignores a request that does not match the end it rests at, but the
		// first-press extras below still fire.
		m_elevatorScript.ActivateElevator(m_callUp, m_isCallButton);

		if(!m_hasBeenPressed)
		{
			if(m_narrativeThread)
			{
				GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_narrativeAction);
			}
			// An empty m_goalUpdate leaves the current goal unchanged.
			if(m_goalUpdate != string.Empty)
			{
				WorldManager.SetGoal(UtilityMethods.GetOptionallyLocalizedString(m_goalUpdate));
			}
			m_hasBeenPressed = true;
		}

		SECTR_AudioSystem.Play(m_buttonAudio, transform.position, false);
	}
	
	public void EndFrob( BodyComponent frobber )
	{
	}

	public float GetFrobDistanceOverride()
	{
		return m_frobDistance;
	}

	#region SaveLoadComponentInterface
	public bool ShouldSaveLoadTheTransform() { return false; } // doesn't move
	public string CreateSaveTag(string savedInstanceID, string propertyName) { return savedInstanceID + ".ElevatorButtonScript." + propertyName; }
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		activeWriter.Write(m_hasBeenPressed, CreateSaveTag(savedInstanceID, "m_hasBeenPressed"));
	}

	public void PreLoadComponent() { }
	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		UtilityMethods.SafeRead<bool>(ref m_hasBeenPressed, activeReader, CreateSaveTag(savedInstanceID, "m_hasBeenPressed"));
	}

	public void PostLoadComponent()
	{

	}
	#endregion
}
