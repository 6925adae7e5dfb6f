/*
 * Plays one voice-over cue with its subtitle entries as a narrative action. Each Instance hands
 * the cue to TMCVOManager when started and reports finished once the manager no longer has the cue
 * in progress. Waveform glow is checked ahead of the immediate flag and takes the PlayWaveForm
 * path; otherwise m_playImmediately chooses between the immediate call and the ordinary
 * PlayAudioCue call. Replaying from the archives clears all voice-over first, and does nothing
 * while the cue is already playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TMCNarrativeActionVO : TMCNarrativeAction
{
	[Tooltip("The one and only audio cue associated with this action.")]
	public SECTR_AudioCue m_audioCue;

	[Tooltip("How long after play is finished before this is considered done and the next VO can start")]
	public float m_postAudioDelay;

	[Tooltip("Setting this to true will cut off all other VO")]
	public bool m_playImmediately;

	[Tooltip("What kind of lip-sync synethesia will you induce with this audio?")]
	public GlowAudio m_glowType;

	[Tooltip("Timings and localization tags presented in sync with the audio of this VO")]
	public List<TMCSubtitleEntry> m_subtitleEntries = new List<TMCSubtitleEntry>();

	public override TMCNarrativeAction.Instance CreateNarrativeActionInstance()
	{
		return new Instance(this);
	}

	public override bool IsVisibleInArchives()
	{
		return true;
	}

	public override void OnMindspaceGenericButtonClick(MC_GUIButton_Generic clickedButton)
	{
		// Clicking again while this cue is still playing does nothing, so the cue is not restarted
		// over itself.
		if(TMCVOManager.IsCueInProgress(m_audioCue))
		{
			return;
		}

		// Other voice-over is cleared before the replay, and the replay passes no start delegate.
		GlobalManagers.GetInstance().m_VOManager.ClearAllVO();
		TMCVOManager.PlayWaveForm(m_audioCue, m_subtitleEntries, null);
	}

	public class Instance : TMCNarrativeAction.Instance
	{
		public float m_currentActionTimer;
		public GameObject m_speakerObject;

		public Instance(TMCNarrativeActionVO actionPrefab)
			: base(actionPrefab)
		{}

		public override void StartNarrativeActionDerived(GameObject sourceObject, EffectiveStartDelegate effectiveStartDelegate)
		{			
			TMCNarrativeActionVO actionPrefab = m_actionPrefab as TMCNarrativeActionVO;
			
			// Waveform glow wins over m_playImmediately, and this path does not pass
			// m_postAudioDelay, the glow type or a source transform.
			if(actionPrefab.m_glowType == GlowAudio.Waveform)
			{
				TMCVOManager.PlayWaveForm(actionPrefab.m_audioCue, actionPrefab.m_subtitleEntries, effectiveStartDelegate);
			}
			else if(actionPrefab.m_playImmediately)
			{
				// When no source object is given, the player body's transform is used as the audio
				// position, here and in the ordinary call below.
				TMCVOManager.PlayAudioCueImmediate(
					actionPrefab.m_audioCue,
					sourceObject ? sourceObject.transform : WorldManager.s_PlayerBody.transform,
					actionPrefab.m_postAudioDelay,
					actionPrefab.m_glowType,
					actionPrefab.m_subtitleEntries,
					effectiveStartDelegate);
			}
			else
			{
				TMCVOManager.PlayAudioCue(
					actionPrefab.m_audioCue,
					sourceObject ? sourceObject.transform : WorldManager.s_PlayerBody.transform,
					actionPrefab.m_postAudioDelay,
					actionPrefab.m_glowType,
					actionPrefab.m_subtitleEntries,
					effectiveStartDelegate);
			}
		}

		public override void UpdateNarrativeAction(float deltaSeconds)
		{
		}

		protected override void EndNarrativeActionDerived()
		{
		}

		public override bool IsNarrativeActionFinished()
		{
			TMCNarrativeActionVO actionPrefab = m_actionPrefab as TMCNarrativeActionVO;
			// Completion is polled from the manager rather than tracked here, so the action counts
			// as finished as soon as its cue is no longer in progress.
			return !TMCVOManager.IsCueInProgress(actionPrefab.m_audioCue);
		}
	}
}
