/*
 * Runs the first window in which the player can edit. On entry it hands control back, lifts the
 * edit lockdown and plays Pro's objective. Ish's vamp lines then play one at a time from a
 * narrative thread. After each one, the completion callback checks whether the demo can start and,
 * if so, requests PlayToChamber. When the thread runs out, either Pro's showtime line plays or the
 * state moves straight to IshIsOutOfVamps. In IshIsOutOfVamps, every tick polls the same start
 * check.
 */
using UnityEngine;


	[System.Serializable]
	public class DemoSceneStateFirstEditWindow : DemoSceneState
	{
		private enum FirstEditWindowSubStates
		{
			ProGivesObjective = 0,
			IshIsVamping,
			IshIsOutOfVamps,
		}
		private FirstEditWindowSubStates m_firstEditWindowSubState = FirstEditWindowSubStates.ProGivesObjective;
		/// <summary>
		/// Index into m_ishVampBackground; it is advanced once for each vamp started, in the Upon
		/// callbacks.
		/// </summary>
		private int m_currentVamp = 0;

		[SerializeField] private TMCNarrativeActionVO m_proShowtimeVO;

		public DemoSceneStateFirstEditWindow()
		{
		}

		public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
		{
			WorldManager.s_PlayerBody.m_InCutscene = false;
			UtilityMethods.LockPlayerCursorToMouseLook(true);

			m_owningDemo.DoEditLockdown(false);
			m_firstEditWindowSubState = FirstEditWindowSubStates.ProGivesObjective;

			m_owningDemo.m_rebootSequence.ITProSpeaking();
			GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_owningDemo.m_scriptedThread, m_owningDemo.m_proBabyDemoScript, null, null, AfterProFinishedGivingPlayerObjective);
		}

		public override void TickState(float fDeltaSeconds)
		{
			switch (m_firstEditWindowSubState)
			{
			case FirstEditWindowSubStates.ProGivesObjective:
				break;
			case FirstEditWindowSubStates.IshIsVamping:
				break;
			case FirstEditWindowSubStates.IshIsOutOfVamps:
				// Passes true here, whereas the check made between vamps passes false, so the
				// PlayToChamber request differs depending on when the demo starts.
				CheckForDemoStart(true);
				break;
			}
		}

		public override void OnExitState(FSMStateRequest pendingStateRequest)
		{

		}

		private void AfterProFinishedGivingPlayerObjective(TMCNarrativeAction actionThatJustGotFinished)
		{
			m_owningDemo.m_rebootSequence.ITProSilent();
			// The goal UI is shown only while inspection is allowed; CheckForDemoStart clears that
			// flag once the demo starts.
			if(DemoSceneControl.s_inspectionIsAllowed)
			{
				m_owningDemo.m_goalUI.gameObject.SetActive(true);
			}
			
			m_firstEditWindowSubState = FirstEditWindowSubStates.IshIsVamping;
			
			TMCNarrativeThreadManager narrativeManager = GlobalManagers.GetInstance().m_narrativeThreadManager;
			TMCNarrativeActionVO firstVamp = narrativeManager.GetNextUnplayedActionPrefab(m_owningDemo.m_IshVampThread) as TMCNarrativeActionVO;
			
			// The first vamp gets its own start callback, which also swaps the crowd to the
			// listening loop. Later vamps only play their background cue.
			narrativeManager.PlayNarrativeAction(m_owningDemo.m_IshVampThread, firstVamp, null, UponIshJustGotDoneWithFirstVamp, AfterIshJustGotDoneWithAVamp);
		}
		
		private bool CheckForDemoStart(bool doSuperCutOutro)
		{
			bool insideMindSpace;
			// The demo can start only with the mind space closed and at least one of the baby or a
			// guard combat-ready. The out value is not read.
			bool demoCanStart = ! MindSpaceUIManager.IsInsideMindSpace(out insideMindSpace) && (m_owningDemo.IsBabyCombatReady()|| m_owningDemo.IsAnyGuardCombatReady(true));

			if(demoCanStart)
			{
				DemoSceneControl.s_inspectionIsAllowed = false;
				m_owningDemo.m_demoSceneFSM.RequestStateChange(new DemoSceneStatePlayToChamber.Request(doSuperCutOutro));
			}

			return demoCanStart;
		}

		private void UponIshJustGotDoneWithFirstVamp()
		{
			SECTR_AudioSystem.Play(m_owningDemo.m_ishVampBackground[m_currentVamp], Vector3.zero, false);
			m_owningDemo.m_currentCrowdBase.Stop();
			m_owningDemo.m_currentCrowdBase = SECTR_AudioSystem.Play(m_owningDemo.m_crowdListenLoop, Vector3.zero, false);
			
			m_currentVamp++;
		}
		
		private void UponIshJustGotDoneWithAVamp()
		{
			SECTR_AudioSystem.Play(m_owningDemo.m_ishVampBackground[m_currentVamp], Vector3.zero, false);
			m_currentVamp++;
		}
		
		private void AfterIshJustGotDoneWithAVamp(TMCNarrativeAction actionThatJustGotFinished)
		{
			TMCNarrativeThreadManager narrativeManager = GlobalManagers.GetInstance().m_narrativeThreadManager;

			TMCNarrativeAction nextAction = narrativeManager.GetNextUnplayedActionPrefab(m_owningDemo.m_IshVampThread);
			// No unplayed vamp remains. If something is already combat-ready, Pro announces
			// showtime and AfteProShowtimeVO moves the sub-state on; otherwise the tick takes over
			// polling. Pre-demo music starts in both cases.
			if(nextAction == null)
			{
				if(m_owningDemo.IsBabyCombatReady() || m_owningDemo.IsAnyGuardCombatReady(true))
				{
					narrativeManager.PlayNarrativeAction(m_owningDemo.m_scriptedThread, m_proShowtimeVO, null, null, AfteProShowtimeVO);
					m_owningDemo.m_rebootSequence.ITProSpeaking();
				}
				else
				{
					m_firstEditWindowSubState = FirstEditWindowSubStates.IshIsOutOfVamps;
				}
					
				GlobalManagers.GetInstance().m_VOManager.PlayMusic(m_owningDemo.m_preDemoMusic);
			}
			else
			{
				// The next vamp plays only if the demo did not just start. This same callback is
				// passed again, so vamps chain until the thread is empty or the demo starts.
				if( ! CheckForDemoStart(false))
				{
					narrativeManager.PlayNarrativeAction(m_owningDemo.m_IshVampThread, nextAction, null, UponIshJustGotDoneWithAVamp, AfterIshJustGotDoneWithAVamp);
					nextAction = narrativeManager.GetNextUnplayedActionPrefab(m_owningDemo.m_IshVampThread);
				}
			}
			
		}

		private void AfteProShowtimeVO(TMCNarrativeAction actionThatJustGotFinished)
		{
			m_owningDemo.m_rebootSequence.ITProSilent();
			m_firstEditWindowSubState = FirstEditWindowSubStates.IshIsOutOfVamps;
		}

		public override string GetDemoStateDebugInfo()
		{
			return "\t" + m_firstEditWindowSubState.ToString() + "\n";
		}

		public class Request : FSMStateRequest
		{
			public Request()
				: base(typeof(DemoSceneStateFirstEditWindow))
			{
			}
		}
	}
