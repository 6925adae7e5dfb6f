/*
 * A simpler draggable highlight component. Start records the starting scale and position and the
 * mind-space camera. Repeated HighlightOn calls ease the scale up to 1.25 times over 0.1 seconds,
 * HighlightOff restores the scale, and Drag moves the object to the given position.
 */
using UnityEngine;

public class MC_GUIButtonFunctons : MonoBehaviour {

	private float kScaleAmnt = 1.25f;
	private float kHighlightTime = 0.1f;
	
	private Vector3		OriginalScale;
	
	private float CurrentTimer;
	
	public bool bHighlighted;
	
	public MonoBehaviour DataType;
	public BehaviorComCreature m_CreatureBehaviorsCom;
	
	private Vector3 OriginalPosition;
	
	private Camera MindCam;

	// Use this for initialization
	void Start () {
		OriginalScale = transform.localScale;
		OriginalPosition = transform.position;
		
		MindCam = GlobalManagers.GetInstance().m_MindSpaceUIManager.m_CurrentCam;
	}
	
	/// <summary>
	/// The first call only arms the timer, and each later call steps the easing, so it has to be
	/// repeated every frame while highlighted.
	/// </summary>
	public void HighlightOn()
	{
		if(!bHighlighted)
		{
			bHighlighted = true;
			CurrentTimer = kHighlightTime;
		}
		else if(bHighlighted && CurrentTimer > 0.0f)
		{

			transform.localScale = Vector3.Lerp(OriginalScale*kScaleAmnt, OriginalScale, CurrentTimer / kHighlightTime);
			CurrentTimer -= UtilityMethods.GetSafeDeltaRealTime();
		}
		else if(bHighlighted)
		{
			transform.localScale = OriginalScale*kScaleAmnt;
		}
		
	}// HighlightOn();
	
	public void HighlightOff()
	{
		if(bHighlighted)
		{
			bHighlighted = false;
			
			
			transform.localScale = OriginalScale;
			
		} // resets highlight
		
	}// HighlightOff();
	
	public void Drag( Vector3 Cursorposition )
	{
		transform.position = Cursorposition;
	}
}
