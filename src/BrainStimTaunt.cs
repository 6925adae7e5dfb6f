/// <summary>
/// Stimulus naming the taunting NPC body; MentalStateCombat sends it when this brain's ally is the
/// player.
/// </summary>
public class BrainStimTaunt : BrainStim
{
	public readonly BodyComponentNPC m_perpetratorBody = null;

	public BrainStimTaunt(BodyComponentNPC perpetrator)
	{
		m_perpetratorBody = perpetrator;
	}
}
