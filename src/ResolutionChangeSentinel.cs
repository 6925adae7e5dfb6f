/*
 * Polls the screen size and reports whether it changed since the previous check.
 */
using UnityEngine;

public class ResolutionChangeSentinel : MonoBehaviour
{
	private int m_screenWidth;
	private int m_screenHeight;
	
	void  Start ()
	{
		m_screenWidth = Screen.width;
		m_screenHeight = Screen.height;
	}

	public bool ResolutionHasChanged()
	{
		bool result = (Screen.width != m_screenWidth) || (Screen.height != m_screenHeight);
		// Storing the new size means each change reports true only once.
		m_screenHeight = Screen.height;
		m_screenWidth = Screen.width;
		return result;
	}
}
