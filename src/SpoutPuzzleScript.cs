/*
 * A puzzle socket that, when solved, hides one set of objects, shows another and stops the
 * waterfall sequence from being triggered; reversing undoes all three.
 */
using UnityEngine;

public class SpoutPuzzleScript : PuzzleSocket
{
	public GameObject[] ActiveWhenUnsolved;
	public GameObject[] ActiveWhenSolved;
	
	public ScriptedSequenceTrigger WaterfallAnim;
	
	public override void SolvePuzzle()
	{
		// The base call sets bSolved and sends the FSM events before any objects are switched.
		base.SolvePuzzle();
		
		for (int i = ActiveWhenUnsolved.Length, iter = 0; iter < i; iter++)
		{
			ActiveWhenUnsolved[iter].SetActive(false);
		}
		
		for (int i = ActiveWhenSolved.Length, iter = 0; iter < i; iter++)
		{
			ActiveWhenSolved[iter].SetActive(true);
		}

		if (WaterfallAnim)
		{
			WaterfallAnim.m_canBeenTriggered = false;
		}
	}
	
	public override void ReverseSolution()
	{
		// The base call clears bSolved before the object sets are switched back.
		base.ReverseSolution();
		
		for (int i = ActiveWhenUnsolved.Length, iter = 0; iter < i; iter++)
		{
			ActiveWhenUnsolved[iter].SetActive(true);
		}
		
		for (int i = ActiveWhenSolved.Length, iter = 0; iter < i; iter++)
		{
			ActiveWhenSolved[iter].SetActive(false);
		}
		
		if (WaterfallAnim)
		{
			WaterfallAnim.m_canBeenTriggered = true;
		}
	}
}
