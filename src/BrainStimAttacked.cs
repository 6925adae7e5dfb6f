/// <summary>
/// Stimulus carrying the attacking NPC body and the amount of damage as an integer.
/// </summary>
public class BrainStimAttacked : BrainStim
{
	public readonly BodyComponentNPC m_perpetratorBody = null;
	public readonly int m_damageAmount = 0;

	public BrainStimAttacked(BodyComponentNPC perpetrator, int damageAmount)
	{
		m_perpetratorBody = perpetrator;
		m_damageAmount = damageAmount;
	}
}
