using UnityEngine;

//TRIGGERS - volumes that attempt to detect if the player has explored an area or gone about and progressed the game.
//for the sake of this demo game, when the player interacts with exploration, a trigger happens
//when the player triggers the final trigger game is over.

public class LevelTileTrigger : MonoBehaviour
{
	public bool m_triggered = false;
	public LevelTriggerType m_triggerType;
	
	void OnTriggerEnter(Collider other)
	{
		switch(m_triggerType)
		{
		case LevelTriggerType.Exploration:
			// Each exploration volume counts once, and only for the object tagged "DemoHero".
			if ((other.gameObject.tag == "DemoHero") && (!m_triggered))
			{
				TMCFinalShippingGame finalShippingGame = GlobalManagers.GetInstance().GetFinalShippingGame();
				finalShippingGame.m_ExploredAreas++;
				finalShippingGame.m_levelTriggers.Add(this);
				finalShippingGame.PassInExcitement(finalShippingGame.m_ExcitementValues.m_exploration);

				m_triggered = true;
			}
			break;
		case LevelTriggerType.Completion:
			if ((other.gameObject.tag == "DemoHero") && (!m_triggered))
			{
				TMCFinalShippingGame finalShippingGame = GlobalManagers.GetInstance().GetFinalShippingGame();
				// Reaching a completion volume requests the success state, which ends the game.
				finalShippingGame.m_shippingGameFSM.RequestStateChange(new TMCShippingGameStateSuccess.Request());
				m_triggered = true;
				finalShippingGame.m_levelTriggers.Add(this);
			}
			break;
		default:
			break;
		}
	}
}
