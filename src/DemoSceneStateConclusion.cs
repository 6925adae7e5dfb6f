/*
 * Runs the end of the demo after the baby engages in combat. On entry it clears VO and music,
 * spawns guards to fight the baby, starts Ish's mocap reaction and a crowd laugh, and turns the
 * hero against the baby. A sub-state enum then sequences the ending. The first tick plays Pro's
 * laugh, and later ticks wait for VO to end before starting Pro's narrative action. After that,
 * narrative and mocap callbacks move the enum to its last two values, where ticking only keeps the
 * baby fighting. A hero-alive flag relaxes mocap synchronization once the hero dies during the
 * laugh.
 */
using UnityEngine;

[System.Serializable]
public class DemoSceneStateConclusion : DemoSceneState
{

	private enum ConclusionSubStates
	{
		IshReacting = 0,
		ProLaughing,
		ProBeingHappy,
		WaitingToPresentButton, 
		WaitingToLeave,
	}
	private ConclusionSubStates m_conclusionSubState = ConclusionSubStates.IshReacting;
	/// <summary>
	/// Set true on entry and cleared the first time the hero is seen not alive during the laugh, so
	/// the sync change happens only once.
	/// </summary>
	private bool m_heroIsAlive = true;

	public DemoSceneStateConclusion()
	{
	}

	public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		TMCVOManager vOManager = globalManagers.m_VOManager;
		vOManager.ClearAllVO();
		vOManager.StopMusic();

		m_owningDemo.SpawnBabyFightingGuards();

		m_owningDemo.m_mocapSceneIshReactsToFail.StartScene(null, true, false, false);
		m_owningDemo.SetMocapToSynchronize(m_owningDemo.m_mocapSceneIshReactsToFail,1.0f, 0.0f);
		m_heroIsAlive = true;

		// The old crowd loop is stopped before its handle is replaced; otherwise it would keep
		// playing with nothing left to stop it.
		m_owningDemo.m_currentCrowdBase.Stop();
		m_owningDemo.m_currentCrowdBase = SECTR_AudioSystem.Play(m_owningDemo.m_crowdLaughLoop, Vector3.zero, false);
		SECTR_AudioSystem.Play(m_owningDemo.m_crowdStartLaugh, Vector3.zero, false);
		m_owningDemo.m_crowdController.HugeLaugh();

		m_conclusionSubState = ConclusionSubStates.IshReacting;

		BehaviorComCreature heroCom = m_owningDemo.m_demoHero.GetBehaviorCapabilities() as BehaviorComCreature;
		heroCom.ClearAllAllies();
		heroCom.AddEnemy(m_owningDemo.m_babyBody.GetSelfIdentifierFromBody());
		
		m_owningDemo.m_ishGuilderBrain.m_home = m_owningDemo.m_demoHero.gameObject;
		m_owningDemo.m_mazeEvelynBrain.m_home = m_owningDemo.m_babyBody.gameObject;

		m_owningDemo.m_demoHero.m_bodySockets.ForceBodyLook(m_owningDemo.m_babyBody);
	}
	
	public override void TickState(float fDeltaSeconds)
	{
		// Make the baby fight.
		m_owningDemo.AggroTheBaby();
		// Maze is pointed at the baby each tick, but only while the hero was alive last frame.
		if(m_owningDemo.m_demoHero.WasAliveAndWellLastFrame())
		{
			m_owningDemo.m_mazeEvelynBrain.SetPersonalEnemy(m_owningDemo.m_babyBody);
		}

		m_owningDemo.m_demoHero.m_bodySockets.ForceBodyLook(m_owningDemo.m_babyBody);

		switch (m_conclusionSubState)
		{
			// This sub-state lasts exactly one tick: it starts the laugh cue and moves straight
			// on.
			case ConclusionSubStates.IshReacting:
				TMCVOManager.PlayAudioCueConcurrent(m_owningDemo.m_proLaughs, WorldManager.s_PlayerBody.transform, GlowAudio.None);
				m_conclusionSubState = ConclusionSubStates.ProLaughing;
				break;

			case ConclusionSubStates.ProLaughing:
				// While any VO, including the laugh, is still playing, only the hero-death check
				// runs. Once VO ends, Pro speaks and the state sits in ProBeingHappy until
				// AfterProAfterFail fires.
				if ( ! GlobalManagers.GetInstance().m_VOManager.IsAnyVOInProgress())
				{
					m_owningDemo.m_rebootSequence.ITProSpeaking();
					m_conclusionSubState = ConclusionSubStates.ProBeingHappy;
					GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_owningDemo.m_scriptedThread, m_owningDemo.m_proAfterFail, null, null, AfterProAfterFail);
				}
				else
				{
					CheckForHeroAliveSynchronizationAdjustment();
				}
				break;

			case ConclusionSubStates.ProBeingHappy:
				break;

			case ConclusionSubStates.WaitingToPresentButton:
			case ConclusionSubStates.WaitingToLeave:
				break;
		}
	}

	private void CheckForHeroAliveSynchronizationAdjustment()
	{
		if(m_heroIsAlive && ! m_owningDemo.m_demoHero.WasAliveAndWellLastFrame())
		{
			m_heroIsAlive = false;
			m_owningDemo.SetMocapToSynchronize(null, 0.5f, 0.0f);
		}
	}

	private void AfterProAfterFail(TMCNarrativeAction actionThatFinished)
	{
		// This is invoked when Pro is actually done talking.
		AfterProSeizesFeed();
	}

	/// <summary>
	/// Pauses the simulation with this state as the pauser and mutes the non-sequence buses. It
	/// then starts the post-demo mocap, whose end callback sets the final sub-state. It also
	/// releases the cursor lock and inhibits input for 0.1 seconds.
	/// </summary>
	private void AfterProSeizesFeed()
	{
		GlobalManagers globalManagers = GlobalManagers.GetInstance();
		globalManagers.AddSimPauser(this);
		globalManagers.m_VOManager.MuteNonSequenceBusses(true);

		m_owningDemo.m_rebootSequence.ITProSilent();

		m_owningDemo.m_mocapScenePostDemo.gameObject.SetActive(true);
		m_owningDemo.m_mocapScenePostDemo.StartScene(OnIshMeltdownSpeechEnded, true, false, true);
		m_owningDemo.SetMocapToSynchronize(null, 0.5f, 0.0f);

		m_owningDemo.m_crowdController.StopLaughing();
		UtilityMethods.LockPlayerCursorToMouseLook(false);
		WorldManager.s_PlayerBody.m_InCutscene = true;
		m_owningDemo.m_currentCrowdBase.Stop();
		m_owningDemo.m_currentCrowdBase = SECTR_AudioSystem.Play(m_owningDemo.m_crowdListenLoop, Vector3.zero, false);

		TMCInputManager.InhibitInput(0.1f);

		m_conclusionSubState = ConclusionSubStates.WaitingToPresentButton;
	}
	
	/// <summary>
	/// A skipped speech kills the feed directly. A completed one instead marks the speech as
	/// complete and sets the kill-feed colour and flag.
	/// </summary>
	private void OnIshMeltdownSpeechEnded(MocapSceneNotifies mocapScene, bool wasSkipped)
	{
		m_conclusionSubState = ConclusionSubStates.WaitingToLeave;
		if (wasSkipped)
		{
			m_owningDemo.KillFeed();
		}
		else
		{
			m_owningDemo.m_starfatherHasCompletedHisEntireSpeech = true;
			m_owningDemo.m_rebootSequence.KillFeedColor();
			m_owningDemo.m_killFeedActive = true;
		}
	}

	public override void OnExitState(FSMStateRequest pendingStateRequest)
	{

	}

	public override string GetDemoStateDebugInfo()
	{
		return "\t" + m_conclusionSubState.ToString() + "\n";
	}

	public class Request : FSMStateRequest
	{
		public Request()
			: base(typeof(DemoSceneStateConclusion))
		{
		}
	}
}
