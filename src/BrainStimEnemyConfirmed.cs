/*
 * Stimulus naming a perpetrator body, a victim body and an ouch flag. MentalStateCombat broadcasts
 * it within the static s_broadcastDistance, which starts at 25.
 */
using UnityEngine;
public class BrainStimEnemyConfirmed : BrainStim
{
	public static float s_broadcastDistance = 25f;
	public readonly BodyComponent m_perpetratorBody = null;
	public readonly BodyComponent m_victimBody = null;
	public readonly bool m_ouch = false;

	public BrainStimEnemyConfirmed(BodyComponent perpetrator, BodyComponent victim, bool ouch)
	{
		m_perpetratorBody = perpetrator;
		m_victimBody = victim;
		m_ouch = ouch;
	}
}
