/*
 * Clicked exits the application through UtilityMethods and returns true.
 */
using UnityEngine;

public class QuitButton : MenuButton
{
    public QuitButton()
    {
    }

    public override bool Clicked()
    {
        UtilityMethods.ExitApplication();
        
        return true;
    }
}
