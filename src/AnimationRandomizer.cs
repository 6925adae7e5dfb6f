using UnityEngine;

/// <summary>
/// Simply offsets the Time to play the animation the user selects.  
/// This is so that each animal (owner) doesn't look "Visibly Syncronized" to the player.
/// </summary>
public class AnimationRandomizer : MonoBehaviour 
{
	private Animator m_anim;
	public float fAnimationRate = 0f;
	public float fStartDelay = 0f;
	private float fCountown = 0f;
	public string m_trigger;
	//flag for first play once.
	private bool bPlaying;
	

	void Start()
	{
		fCountown = fStartDelay;
		
		if (animation)
		{
			foreach(AnimationState state in animation)
			{
				// The default rate of 0 freezes both the legacy clips and the Animator, so a rate
				// has to be set in the inspector.
				state.speed = fAnimationRate;
			}
		}
		m_anim = GetComponent<Animator>();
	}

	
	void Update () 
	{
		if(GlobalManagers.s_isAppExecutionPaused)
		{
			return;
		}

		// Legacy Animation plays once the countdown drops below zero. An Animator only has its
		// speed set, on the first unpaused frame, with no delay.
		if (animation && fCountown < 0 && !bPlaying)
		{
			bPlaying = true;
			animation.Play();
		} 
		else if(m_anim && !bPlaying) 
		{
			m_anim.speed = fAnimationRate;
			bPlaying = true;
		}
		else
		{
			fCountown -= UtilityMethods.GetSafeDeltaRealTime();
		}
	}
}
