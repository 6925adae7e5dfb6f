/*
 * Covers the non-interactive opening. The mind space is blocked from entry until exit, and the
 * state sits in NonInteractive while the public methods, called from outside, hand over control
 * and start the take-control mocap. When that scene ends, the player is teleported to the
 * post-mocap placement facing the demo camera. The state then waits until no modal dialog is
 * showing and requests FirstEditWindow.
 */
using UnityEngine;

[System.Serializable]
public class DemoSceneStateOpeningSequences : DemoSceneState
{
	private enum OpeningSequenceSubStates
	{
		NonInteractive = 0,
		WaitingForSBTutorial,
	}
	private OpeningSequenceSubStates m_openingSequenceSubState;

	public DemoSceneStateOpeningSequences()
	{
	}

	public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		m_openingSequenceSubState = OpeningSequenceSubStates.NonInteractive;
		GlobalManagers.GetInstance().m_MindSpaceUIManager.AddMindspaceBlocker(this);
	}

	public void GrantPlayerOverride()
	{
		// The header shows a localized label followed by the player's persona name in cyan.
		// Lockdown is switched on here, while FirstEditWindow passes false on entry.
		m_owningDemo.m_BastardHeaderText.text = UtilityMethods.GetLocalizedString("DEMO_EMPLOYEE") + ": <color=cyan>" + GlobalManagers.GetInstance().m_steamManager.GetPersonaName() + "</color>";
		WorldManager.s_PlayerBody.m_InCutscene = false;
		UtilityMethods.LockPlayerCursorToMouseLook(true);
		m_owningDemo.DoEditLockdown(true);
	}
	
	public void TakeSkybastardControlAwayFromCoda()
	{
		WorldManager.s_PlayerBody.m_InCutscene = true;
		m_owningDemo.m_mocapScene.SetActive(true);
		m_owningDemo.m_mocapSceneScript.StartScene(OnTakeControlSceneEnded, true, true, true);
		m_owningDemo.m_controlButton.gameObject.SetActive(false);
	}

	private void OnTakeControlSceneEnded(MocapSceneNotifies mocapScene, bool wasSkipped)
	{
		BodyComponentPlayer playerBody = WorldManager.s_PlayerBody;
		// Direction from the placement toward the camera, so the teleported body ends up facing
		// the demo camera.
		Vector3 forward = m_owningDemo.m_demoCamera.transform.position - m_owningDemo.m_postMocapPlacement.position;
		playerBody.TeleportBody(m_owningDemo.m_postMocapPlacement.position, Quaternion.LookRotation(forward.normalized), false, true);
		
		m_openingSequenceSubState = OpeningSequenceSubStates.WaitingForSBTutorial;
	}

	public override void TickState(float fDeltaSeconds)
	{
		switch (m_openingSequenceSubState)
		{
			case OpeningSequenceSubStates.NonInteractive:
				break;
			
			case OpeningSequenceSubStates.WaitingForSBTutorial:
				// The request is made on the first tick with no modal dialog showing, and repeats
				// every tick until the state changes.
				if (MindSpaceUIManager.IsPresentingModalDialog())
				{
					break;
				}
				else
				{
					m_owningDemo.m_demoSceneFSM.RequestStateChange(new DemoSceneStateFirstEditWindow.Request());
				}
				break;
		}
	}

	public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
		// Removes the blocker added on entry; the blocker is keyed by this state object.
		GlobalManagers.GetInstance().m_MindSpaceUIManager.RemoveMindspaceBlocker(this);
	}

	public override string GetDemoStateDebugInfo()
	{
		return "\t" + m_openingSequenceSubState.ToString() + "\n";
	}

	public class Request : FSMStateRequest
	{
		public Request()
			: base(typeof(DemoSceneStateOpeningSequences))
		{
		}
	}
}
