/*
 * Clicked opens the options screen through the global screen manager and always returns true.
 */
using UnityEngine;

public class OptionsButton : MenuButton
{
    public OptionsButton() {
    }
    public override bool Clicked() {
        GlobalManagers.GetInstance().m_screenManager.ShowOptions();
        
        return true;
    }
}
