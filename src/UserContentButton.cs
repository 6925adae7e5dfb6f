/*
 * Clicked runs DoUserContentPreparation(true) on the assigned TMCFinalShippingGame and always
 * returns true to report the click as handled.
 */
using UnityEngine;

public class UserContentButton : MenuButton
{
    
	public Animation m_MenuAnim;
                  
    public GameObject m_UI;
    
    public TMCFinalShippingGame m_shippingGameScript;
    
    public Renderer m_GridWalls;
    public Renderer m_FloatingGrid;
    	
	
    public UserContentButton()
    {
    }

    public override bool Clicked()
    {
        m_shippingGameScript.DoUserContentPreparation(true);

        return true;
	}
}
