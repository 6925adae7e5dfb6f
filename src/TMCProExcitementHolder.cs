using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TMCProExcitementVal
{
	//Initial Possible Contribution to Excitement
	public float m_excitementAmount;
	//Initial Possible Contribution to Leading Moment Time Buffer
	public float m_timeBuffer;
	//Does this response Decay with repetition, or reset after a time?
	public bool m_resetExcitement;
	//Effect Type
	public ExcitementStimType m_excitementType;
	//Narrative Thread used for Pro commentary (change of pace)
	public TMCNarrativeThread m_proResponseThreadPositive;
	//Narrative Thread used for Pro commentary (change of pace)
	public TMCNarrativeThread m_proResponseThreadNumb;
	//Narrative Thread used for Coda commentary (change of pace)
	public TMCNarrativeThread m_codaResponseThreadPositive;
	//Narrative Thread used for Coda commentary (change of pace)
	public TMCNarrativeThread m_codaResponseThreadNumb;
	//does the player's behavior count as a "changePace" event?
	public bool m_changeOfPace = true;
	//What is the UI label for this excitement stim?
	public string m_onScreenLabel = "none";
	public string m_localizedLabel = "none";
	//Is this response only valid in given contexts or combos.
	public List<ExcitementStimType> m_priorStimRequirement = new List<ExcitementStimType>();
	//How many repetitions before this stim doesn't effect excitement (currently not separated by mono/duo by design)
	public int m_repeatsBeforeNumb = 4;
    
	/// <summary>
	/// How does this excitement metric react to contextual excitement?
	/// <para>prevStim = the last stimType that happened in the game.</para>
	/// <para>heroBody = the body component of the hero (useful for grabbing specifics)</para>
	/// </summary>
	public float GetProExcitement(int repCount, BodyComponentNPC heroBody, ExcitementStimType prevStim, out float timeContribution, out float stimPower)
	{
		// stimPower falls linearly with repeats and never goes below 0. Example:
		// m_repeatsBeforeNumb 4 and repCount 1 give 0.75; repCount 4 or more gives 0.
		// m_repeatsBeforeNumb must not be 0.
		stimPower = Mathf.Max(0, ((float)m_repeatsBeforeNumb - (float)repCount) / (float)m_repeatsBeforeNumb);
		float excitementOut = m_excitementAmount * stimPower;
		timeContribution = m_timeBuffer * stimPower;

        // With requirements set, the stim only counts right after one of the listed stims;
        // otherwise all three outputs become zero.
        if (m_priorStimRequirement.Count > 0)
        {
			bool relevant = m_priorStimRequirement.Contains(prevStim);
			if(	m_excitementType == ExcitementStimType.Treasure)
			{
				// Treasure also counts when CheckInjuryForTreasure is true, even without a
				// matching prior stim.
				relevant = GlobalManagers.GetInstance().GetFinalShippingGame().CheckInjuryForTreasure() || relevant;
			}
            excitementOut = relevant ? excitementOut : 0;
			timeContribution = relevant ? timeContribution : 0;
			stimPower = relevant ? stimPower : 0;
        }
        return excitementOut;
    }
    
	//re-localize the label, useful for in the editor
	public void RefreshLocalizedText()
	{
		m_localizedLabel = UtilityMethods.GetOptionallyLocalizedString(m_onScreenLabel);
	}

	//returns whether a comment was used (or voice over is already in progress)
	//"Pro" Hero commentary in response to extreme interest spikes or in dull moments
	public bool ProResponseToExcitement(ProInterestLevel interest, ExcitementStimType prevStim, BodyComponentNPC heroBody, bool codaPlaying)
	{
		//react with a special comment from the Pro!
		GlobalManagers glob = GlobalManagers.GetInstance();
		bool usedComment = false;

		TMCNarrativeThread ptrThreadPositive = codaPlaying ? m_codaResponseThreadPositive : m_proResponseThreadPositive;
		TMCNarrativeThread ptrThreadNumb = codaPlaying ? m_codaResponseThreadNumb : m_proResponseThreadNumb;

		// Returns true while any voice over plays, so callers treat the moment as covered and do
		// not queue another comment.
		if(glob.m_VOManager.IsAnyVOInProgress(true))
		{
			usedComment = true;
			return usedComment;
		}

		TMCNarrativeThreadManager narrativeThreadManager = glob.m_narrativeThreadManager;
		switch(interest)
		{
		case ProInterestLevel.Excited:
			// This checks the thread chosen for the current moment, so a coda comment
			// plays only if the coda thread is set.
			if(ptrThreadPositive)
			{
				TMCNarrativeAction nextPositiveAction = narrativeThreadManager.GetNextUnplayedActionPrefab(ptrThreadPositive);
				if(null != nextPositiveAction)
				{
					usedComment = narrativeThreadManager.PlayNarrativeAction(ptrThreadPositive,
						nextPositiveAction,
						null,
						null,
						null);
				}
			}
			break;
		case ProInterestLevel.Numb:
			// Same as the Excited case: the numb thread chosen for the current moment must be set
			// to be used.
			if(ptrThreadNumb)
			{
				TMCNarrativeAction nextNumbAction = narrativeThreadManager.GetNextUnplayedActionPrefab(ptrThreadNumb);
				if(null != nextNumbAction)
				{
					usedComment = narrativeThreadManager.PlayNarrativeAction(ptrThreadNumb,
						nextNumbAction,
						null,
						null,
						null);
				}
			}
			break;
		default:
			break;
		}
		return usedComment;
	}
}

[System.Serializable]
public class TMCProExcitementHolder
{
	[SerializeField]
	public TMCProExcitementVal m_damageDealt = new TMCProExcitementVal();
	[SerializeField]
	public TMCProExcitementVal m_damageTaken = new TMCProExcitementVal();
	[SerializeField]
	public TMCProExcitementVal m_exploration = new TMCProExcitementVal();
	[SerializeField]
	public TMCProExcitementVal m_healthConsumed = new TMCProExcitementVal();
	[SerializeField]
	public TMCProExcitementVal m_TreasureReceived = new TMCProExcitementVal();
	[SerializeField]
	public TMCProExcitementVal m_jeopardyBonus = new TMCProExcitementVal();
	[SerializeField]
	public TMCProExcitementVal m_storyTold = new TMCProExcitementVal();
	[SerializeField]
	public TMCProExcitementVal m_musicChanged = new TMCProExcitementVal();
	[SerializeField]
	public TMCProExcitementVal m_exoticBehavior = new TMCProExcitementVal();
	[SerializeField]
	public TMCProExcitementVal m_allyMeet = new TMCProExcitementVal();
	[SerializeField]
	public TMCProExcitementVal m_allyKill = new TMCProExcitementVal();
	[SerializeField]
	public TMCProExcitementVal m_allyDeath = new TMCProExcitementVal();

	//we update our localized strings on various occasions because the ui elements need updating.
	//currently that's at the beginning of the game and when we want to inspect changes in the excitement holder.
	public void UpdateLocalizedLabels()
	{
		m_damageDealt.RefreshLocalizedText();
		m_damageTaken.RefreshLocalizedText();
		m_exploration.RefreshLocalizedText();
		m_healthConsumed.RefreshLocalizedText();
		m_TreasureReceived.RefreshLocalizedText();
		m_jeopardyBonus.RefreshLocalizedText();
		m_storyTold.RefreshLocalizedText();
		m_musicChanged.RefreshLocalizedText();
		m_exoticBehavior.RefreshLocalizedText();
		m_allyMeet.RefreshLocalizedText();
		m_allyKill.RefreshLocalizedText();
		m_allyDeath.RefreshLocalizedText();
	}
}
