/*
 * Base menu button holding static menu flags and sound cues; Clicked returns false unless
 * overridden.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour
{
    public static bool HiddenMenuButtons = true;
    public static bool s_DemoFinished = false;
    
    public SECTR_AudioCue m_selectSound;
    public SECTR_AudioCue m_scrollSound;

	
	public virtual bool Clicked()
	{
		return false;
	}
}
