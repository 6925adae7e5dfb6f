/*
 * Types a fixed list of console-style lines one character at a time onto spawned GUI text objects
 * that survive scene loads. Earlier lines scroll upward as each new line starts. MakeScrollQueue
 * records the start position, fills the queue and starts ShowScroll. After each line, the
 * coroutine waits until the static m_LevelLoaded flag is true and then waits another half second.
 * Once all lines are typed, it sets EntryFromTitle_MainGame.m_TextFinished and scrolls the lines
 * up 13 more steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class OpeningTextScroll : MonoBehaviour 
{
	private List<TextBuilder>.Enumerator	m_scrollTextQueueIterator = new List<TextBuilder>.Enumerator();
	private List<GameObject>.Enumerator		m_TexttoMoveIterator = new List<GameObject>.Enumerator();

	public static bool						m_LevelLoaded = false;

	private	List<TextBuilder>				m_scrollTextQueue = new List<TextBuilder>();
	private List<GameObject>				m_TexttoMove = new List<GameObject>();
	private Vector3							m_OrigPos;

	void Start()
	{
		// Kept across scene loads so the scroll keeps running while a level loads.
		DontDestroyOnLoad(gameObject);

		MindSpaceUIManager.MindFont = Resources.Load("Fonts/dlxfont") as Font;

	}

	public void MakeScrollQueue()
	{
		m_OrigPos = transform.localPosition;

		m_scrollTextQueue.Add (new TextBuilder(transform.position, ">SpawnHero(0,0,0)     ...Loading", Color.white));
		m_scrollTextQueue.Add (new TextBuilder(transform.position, ">LiveeditMode=1", Color.white));
		m_scrollTextQueue.Add (new TextBuilder(transform.position, ">ChangeLogs=1", Color.white));
		m_scrollTextQueue.Add (new TextBuilder(transform.position, ">VersionHistory=1", Color.white));
		m_scrollTextQueue.Add (new TextBuilder(transform.position, ">TimeScale=100000", Color.white));

		StartCoroutine(ShowScroll ());
	}


	IEnumerator ShowScroll ()
	{
		for (m_scrollTextQueueIterator = m_scrollTextQueue.GetEnumerator () ; m_scrollTextQueueIterator.MoveNext() ; ) 
		{
			TextBuilder tb = m_scrollTextQueueIterator.Current;
			if(GlobalManagers.s_isAppExecutionPaused)
			{
				yield return null;
			}
			else
			{
				// Every line already shown moves up 0.25 units before the new line spawns at the
				// original position.
				for (m_TexttoMoveIterator = m_TexttoMove.GetEnumerator () ; m_TexttoMoveIterator.MoveNext() ; )
				{
					m_TexttoMoveIterator.Current.transform.Translate (Vector3.up * 0.25f);
				}
				
				transform.localPosition = m_OrigPos;	
				MC_GUIText newText = (MC_GUIText.SpawnGUIText (string.Empty, transform, tb.color)).GetComponent<MC_GUIText>();
				DontDestroyOnLoad( newText.gameObject );
				// curChar advances only on frames when execution is not paused, so a pause holds
				// the typing where it is.
				for (int curChar = 0 ; curChar < tb.text.Length ; )
				{
					if(GlobalManagers.s_isAppExecutionPaused)
					{
						yield return null;
					}
					else
					{
						// Each character waits a random 0.01 to 0.1 s of real time and then one
						// more frame, which gives an uneven typing rhythm.
						float timer = Random.Range(0.01f, 0.1f);
						while (timer > 0.0f)
						{
							timer -= UtilityMethods.GetSafeDeltaRealTime();
							yield return null; 
						}
						
						string alteredT = newText.m_Text.text + tb.text[curChar];
						newText.m_Text.text = alteredT;
						curChar++;

						yield return null; 
					}

				}
				
				// The finished line joins the moving set and is parented to this object, so later
				// scroll steps move it too.
				m_TexttoMove.Add (newText.gameObject);
				
				newText.transform.parent = transform;	

				while (!m_LevelLoaded)
				{
						yield return null;
				}

				float textTimer = 0.5f;
				while (textTimer > 0.0f)
				{
					textTimer -= UtilityMethods.GetSafeDeltaRealTime();
					yield return null; 
				}
			}
		}
		
		EntryFromTitle_MainGame.m_TextFinished = true;		
		
		int scrollsteps = 0;
		
		// 13 steps of 0.25 units each, 0.2 s of scaled time apart, lift the text 3.25 units over
		// about 2.6 s.
		while (scrollsteps < 13)
		{
			for (m_TexttoMoveIterator = m_TexttoMove.GetEnumerator () ; m_TexttoMoveIterator.MoveNext() ; )
			{
				m_TexttoMoveIterator.Current.transform.Translate (Vector3.up * 0.25f);
			}		

			
			float timer = 0.2f;
			while (timer > 0.0f)
			{
				timer -= UtilityMethods.GetSafeDeltaScaledTime();
				yield return null; 
			}
			
			scrollsteps++;
			
		}
	}	
}
