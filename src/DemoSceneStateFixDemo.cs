/*
 * Handles the demo going wrong before the chamber. On entry it takes the first matching branch: a
 * guard in combat (or just activated), then the baby not combat-ready, then a guard weird or dead,
 * and otherwise nothing. Each branch starts a different Ish reaction, and when there is an
 * interesting guard, Maze receives a noise stim from it. Callbacks then put Maze into follow-ally
 * mode and, in most branches, switch the hero's melee to cheat mode. Ticks let Maze fix the demo,
 * forcing a kill on an enemy she stays on too long. Once VO is quiet and a delay has passed, the
 * state requests PlayToBaby or SecondEditWindow depending on the baby.
 */
using UnityEngine;

[System.Serializable]
public class DemoSceneStateFixDemo : DemoSceneState
{

	private enum FixDemoSubStates
	{
		IshReactingToCombat = 0,
		MazeFixingTheDemo,
		WaitingForIshToFinish,
	}
	private FixDemoSubStates m_fixDemoSubState = FixDemoSubStates.IshReactingToCombat;

	[SerializeField] private TMCNarrativeActionVO m_IshQuicklyRequestsSafetyMontage;
	[SerializeField] private SECTR_AudioCue m_IshQuicklyRequestsSafetyMontageBacking;
	[SerializeField] private TMCNarrativeActionVO m_IshCallsItABlight;

	/// <summary>
	/// Once VO is quiet, WaitingForIshToFinish waits this many seconds before choosing the next
	/// state; the timer is reset on every entry.
	/// </summary>
	private const float kDelayAfterFixIsDone = 3.5f;
	[System.NonSerialized]
	private float m_fixDelayTimer = kDelayAfterFixIsDone;
	/// <summary>
	/// Maze gets this many seconds on one enemy before the tick kills it outright. The timer
	/// restarts whenever her enemy changes.
	/// </summary>
	private const float kMazePatienceDuration = 12.0f;
	[System.NonSerialized]
	private float m_mazePatienceTimer = kMazePatienceDuration;
	[System.NonSerialized]
	private BodyComponent m_mazeEnemyBody;

	public DemoSceneStateFixDemo()
	{
	}

	public override void OnEnterState(FSMStateRequest stateRequest, IFSMStateInterface previousState)
	{
		m_fixDelayTimer = kDelayAfterFixIsDone;

		BodyComponentNPC mostInterestingGuard = m_owningDemo.GetMostInterestingGuardForMazeToStareAt();
		// Because || short-circuits, ActivateCombatReadyGuards is called only when no guard is
		// already in combat.
		if (m_owningDemo.IsAnyGuardInCombat() || m_owningDemo.ActivateCombatReadyGuards())
		{			
			m_fixDemoSubState = FixDemoSubStates.IshReactingToCombat;
			m_owningDemo.m_mocapSceneReactToCombat.StartScene(AfterIshReactsToCombat, true, false, false);
			m_owningDemo.SetMocapToSynchronize(m_owningDemo.m_mocapSceneReactToCombat, 1.0f, 1.0f);
			
			if(mostInterestingGuard)
			{
				// The stim's second argument is the longest clip length of the reaction scene's
				// audio cue.
				m_owningDemo.m_mazeEvelynBrain.ReceiveBrainStim(new BrainStimNoise(mostInterestingGuard, m_owningDemo.m_mocapSceneReactToCombat.m_sceneAction.m_audioCue.MaxClipLength()));
			}
		}
		else if (! m_owningDemo.IsBabyCombatReady())
		{
			m_fixDemoSubState = FixDemoSubStates.IshReactingToCombat;
			
			GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_owningDemo.m_scriptedThread, 
															m_owningDemo.m_IshReactsToPartialFail, null, UponIshReactingToPartialFail, AfterIshReactsToPartialFail);

			if(mostInterestingGuard)
			{
				m_owningDemo.m_mazeEvelynBrain.ReceiveBrainStim(new BrainStimNoise(mostInterestingGuard, m_owningDemo.m_IshReactsToPartialFail.m_audioCue.MaxClipLength()));
			}
			
		}
		else if (m_owningDemo.IsAnyGuardWeirdOrDead())
		{
			m_fixDemoSubState = FixDemoSubStates.WaitingForIshToFinish;
			
			m_owningDemo.m_mocapSceneIshCombatAftermath.StartScene(AfterIshCombatAftermath, true, false, false);
			m_owningDemo.SetMocapToSynchronize(m_owningDemo.m_mocapSceneIshCombatAftermath, 1.0f, 1.0f);

			if(mostInterestingGuard)
			{
				m_owningDemo.m_mazeEvelynBrain.ReceiveBrainStim(new BrainStimNoise(mostInterestingGuard, m_owningDemo.m_mocapSceneIshCombatAftermath.m_sceneAction.m_audioCue.MaxClipLength()));
			}

		}
		else
		{
			// Nothing went wrong, so the state only waits for VO to end and for the delay to pass.
			m_fixDemoSubState = FixDemoSubStates.WaitingForIshToFinish;
		}
	}
	
	private void UponIshReactingToPartialFail()
	{
		SECTR_AudioSystem.Play(m_owningDemo.m_ishReactsToPartialFailBacking, Vector3.zero, false);
	}
	
	private void AfterIshReactsToPartialFail(TMCNarrativeAction actionThatFinished)
	{
		m_fixDemoSubState = FixDemoSubStates.WaitingForIshToFinish;
		
		m_owningDemo.ExitWindowedMode();
		m_owningDemo.m_demoHero.SetMeleeToCheatMode();
		m_owningDemo.m_mazeEvelynBrain.SetFollowAlly(true);
		
		GlobalManagers.GetInstance().m_VOManager.PlayMusic(m_owningDemo.m_safetyMontageMusic);
	}
	
	private void UponIshCallingItBlight()
	{
	}
	
	private void AfterIshCallsItABlight(TMCNarrativeAction actionThatFinished)
	{
	}
	
	private void AfterIshReactsToCombat(MocapSceneNotifies mocapScene, bool wasSkipped)
	{
		m_fixDemoSubState = FixDemoSubStates.MazeFixingTheDemo;
		m_owningDemo.m_demoHero.SetMeleeToCheatMode();
		m_owningDemo.m_mazeEvelynBrain.SetFollowAlly(true);

		// Ish asks for the safety montage, after leaving windowed mode, only when the baby is not
		// ready.
		if(! m_owningDemo.IsBabyCombatReady())
		{
			m_owningDemo.ExitWindowedMode();
			GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_owningDemo.m_scriptedThread, 
															m_IshQuicklyRequestsSafetyMontage, null, UponIshRequestsSafetyMontage, AfterIshRequestsSafetyMontage);
		}
	}

	private void AfterIshCombatAftermath(MocapSceneNotifies mocapScene, bool wasSkipped)
	{
		m_owningDemo.m_mazeEvelynBrain.SetFollowAlly(true);
	}
	
	private void UponIshRequestsSafetyMontage()
	{
		SECTR_AudioSystem.Play(m_IshQuicklyRequestsSafetyMontageBacking, Vector3.zero, false);
	}
	
	private void AfterIshRequestsSafetyMontage(TMCNarrativeAction actionThatFinished)
	{
		GlobalManagers.GetInstance().m_VOManager.PlayMusic(m_owningDemo.m_safetyMontageMusic);
	}

	public override void TickState(float fDeltaSeconds)
	{
		switch (m_fixDemoSubState)
		{
		case FixDemoSubStates.MazeFixingTheDemo:
			// The baby breaking the demo overrides everything else and moves straight to the
			// conclusion.
			if(m_owningDemo.IsBabyBreakingTheDemo())
			{
				m_owningDemo.m_demoSceneFSM.RequestStateChange(new DemoSceneStateConclusion.Request());
			}
			else
			{
				if(m_owningDemo.UpdateMazeFixingTheDemo())
				{
					if(m_owningDemo.m_demoHero.HasCheatModeMelee())
					{
						BodyComponent currentEnemyBody = m_owningDemo.m_mazeEvelynBrain.GetEnemyBody();
						if(currentEnemyBody)
						{
							// Example: if Maze stays on the same enemy, the timer drops from 12 by
							// each frame's delta; at 60 fps it passes zero after about 720 ticks.
							// The enemy then takes damage equal to its max health from the hero,
							// and the timer restarts at 12.
							if(m_mazeEnemyBody == currentEnemyBody)
							{
								m_mazePatienceTimer -= fDeltaSeconds;
								if(m_mazePatienceTimer < 0.0f)
								{
									m_mazePatienceTimer = kMazePatienceDuration;
									currentEnemyBody.TakeDamage(currentEnemyBody.GetMaxHealth(), m_owningDemo.m_demoHero, DamageType.Melee, Vector3.zero, 0.0f);
								}
							}
							else
							{
								m_mazeEnemyBody = currentEnemyBody;
								m_mazePatienceTimer = kMazePatienceDuration;
							}
						}
					}
				}
				else
				{
					// When UpdateMazeFixingTheDemo returns false, the fix is over and the state
					// falls through to waiting.
					m_fixDemoSubState = FixDemoSubStates.WaitingForIshToFinish;
				}
			}
			break;

		case FixDemoSubStates.WaitingForIshToFinish:
			if (!GlobalManagers.GetInstance().m_VOManager.IsAnyVOInProgress())
			{
				// The delay counts down only while no VO plays, so a new line pauses it without
				// resetting it.
				m_fixDelayTimer -= fDeltaSeconds;
				if (m_fixDelayTimer < 0.0f)
				{
					// Once the timer is below zero, this request is repeated every tick until the
					// FSM leaves the state.
					if(m_owningDemo.IsBabyCombatReady())
					{
						m_owningDemo.m_demoSceneFSM.RequestStateChange(new DemoSceneStatePlayToBaby.Request());
					}
					else
					{
						m_owningDemo.m_demoSceneFSM.RequestStateChange(new DemoSceneStateSecondEditWindow.Request());
					}
				}
			}
			break;
		}
	}

	public override void OnExitState(FSMStateRequest pendingStateRequest)
	{
		// Turns off the follow-ally mode set by the callbacks, whichever branch set it.
		m_owningDemo.m_mazeEvelynBrain.SetFollowAlly(false);
	}

	public override string GetDemoStateDebugInfo()
	{
		return "\t" + m_fixDemoSubState.ToString() + "\n";
	}

	public class Request : FSMStateRequest
	{
		public Request()
			: base(typeof(DemoSceneStateFixDemo))
		{
		}
	}
}
