/*
 * Slides a door between its start position and a point m_openDistance along m_openDirection,
 * taking m_openTime seconds, with at most one coroutine at a time. Only the open flag is saved,
 * and PostLoadComponent snaps the door to the matching end.
 */
using UnityEngine;
using System.Collections;

public class DoorScript : MonoBehaviour, SaveLoadComponentInterface
{
	//leaving this here - not sure if useful later
	public GameObject m_openFX = null;
	public GameObject m_closeFX = null;

	private bool m_open = false;
	private bool m_transitioning = false;

	private Vector3 m_originalPosition;
	private Vector3 m_openPosition;

	public float m_openTime = 1.0f;
	public float m_openDistance = 2.0f;
	public Vector3 m_openDirection = Vector3.up;

	// Use this for initialization
	void Start ()
	{
		m_originalPosition = transform.position;
		m_openPosition = transform.position + (m_openDirection * m_openDistance);
	}

	/// <summary>
	/// The coroutine sets m_transitioning before its first yield, so only one of the two branches
	/// starts and any call made during motion is ignored.
	/// </summary>
	public void ToggleDoor()
	{
		if(!m_open && !m_transitioning)
		{
			StartCoroutine("DoorOpen");
		}
		if(m_open && !m_transitioning)
		{
			StartCoroutine("DoorClose");
		}
	}

	IEnumerator DoorOpen() 
	{
		m_transitioning = true;
		// The timer counts down from m_openTime, so timer/m_openTime goes from 1 to 0 and the Lerp
		// moves from the original position to the open one. For example, with m_openTime 1 and 0.5
		// seconds left, the door is halfway open.
		float timer = m_openTime;
		GameObject doorFX = FXManager.PlayEffect(gameObject, m_openFX);
		
		while (timer > 0)
		{
			transform.position = Vector3.Lerp (m_openPosition, m_originalPosition, timer / m_openTime);
			timer -= UtilityMethods.GetSafeDeltaScaledTime();
			yield return null;
		}

		// Snaps to the end point, because the last frame with time left stops just short of it.
		transform.position = m_openPosition;

		FXManager.StopEffect(doorFX);
		
		m_transitioning = false;
		m_open = true;
	}
	
	IEnumerator DoorClose() 
	{
		m_transitioning = true;
		float timer = m_openTime;
		GameObject doorFX = FXManager.PlayEffect(gameObject, m_openFX);
		
		while (timer > 0)
		{
			transform.position = Vector3.Lerp (m_originalPosition, m_openPosition, timer / m_openTime);
			timer -= UtilityMethods.GetSafeDeltaScaledTime();
			yield return null;
		}

		transform.position = m_originalPosition;

		FXManager.StopEffect(doorFX);
		
		m_transitioning = false;
		m_open = false;
	}
	
	#region SaveLoadComponentInterface
	public bool ShouldSaveLoadTheTransform() { return false; } // doesn't move
	public string CreateSaveTag(string savedInstanceID, string propertyName) { return savedInstanceID + ".Door." + propertyName; }
	public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
	{
		activeWriter.Write(m_open, CreateSaveTag(savedInstanceID, "m_open"));
	}

	public void PreLoadComponent() { }
	public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
	{
		m_open = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_open"));
	}

	public void PostLoadComponent()
	{
		if (m_open)
		{
			transform.position = m_openPosition;
		}
		else
		{
			transform.position = m_originalPosition;
		}
	}
	#endregion
}
