/*
 * Chains scene events through callbacks. When the space ring sequence finishes, a Pro voice line
 * plays. When it completes, a music action starts. When the music finishes, the maze bowl
 * sequence's finish callback is registered and the demo setup trigger is allowed to fire. When the
 * maze bowl sequence finishes, the desert music volume becomes triggerable.
 */
using UnityEngine;

public class SpaceRingSceneFinished : MonoBehaviour {
    public ScriptedSequenceTrigger			m_spaceRingSequence;
    public ScriptedSequenceTrigger			m_MazeBowlSequence;
    public ScriptedSequenceOutsideTrigger	m_demoSetupTrigger;
    public TMCNarrativeThread				m_scriptedThread;
    public TMCNarrativeActionVO				m_proVO1;
    public TMCNarrativeThread				m_musicThread;
    public TMC_MusicVolume					m_desertMusic;
    public TMCNarrativeActionMusic			m_musicAction;
	
	/// <summary>
	/// The chain starts only if the ring sequence finishes after this registration.
	/// </summary>
	void Start()
	{
		m_spaceRingSequence.RegisterDelegateSequenceFinished(RingSequenceFinished);
        m_spaceRingSequence.RegisterDelegateSequenceStarted(RingSequenceStarted);
	}
    void RingSequenceFinished()
    {
        TMCNarrativeThreadManager narrativeManager = GlobalManagers.GetInstance().m_narrativeThreadManager;

        narrativeManager.PlayNarrativeAction(m_scriptedThread, m_proVO1, null, null, OnNarrativeActionCompletion);
    }

    void RingSequenceStarted()
    {
    }

    void PlayMusicFinished(TMCNarrativeAction actionFinished)
    {
		m_MazeBowlSequence.RegisterDelegateSequenceFinished(DemoSetupFinished);
		m_demoSetupTrigger.m_canBeTriggered = true;
    }

	void DemoSetupFinished()
	{
		m_desertMusic.m_canBeTriggered = true;
	}

    void OnNarrativeActionCompletion(TMCNarrativeAction actionThatJustGotCompleted)
    {
        // Completion of any other action is ignored; only m_proVO1 moves the chain on to the music
        // step.
        if (actionThatJustGotCompleted == m_proVO1)
        {
            GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(m_musicThread, m_musicAction, null, null, PlayMusicFinished);
        }
    }
}
