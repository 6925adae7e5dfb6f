/*
 * Clicked plays the MenuScreen animation, starts the title walk on the Player-tagged
 * MainMenuSequence, clears MenuInput.bTakingInput to stop menu handling, and locks the cursor.
 */
using UnityEngine;

public class PromodeButton : MenuButton
{
    
    public string LevelLoad;
    private Animation MenuAnim;
	// Use this for initialization
	void Start () {
        MenuAnim = GameObject.Find("MenuScreen").GetComponent<Animation>();
	}
    
    public override bool Clicked() {
        
        MenuAnim.Play();
        GameObject.FindGameObjectWithTag("Player").GetComponent<MainMenuSequence>().StartTitleWalk();

        MenuInput.bTakingInput = false;
        Screen.lockCursor = true;
        WorldManager.m_PlayerCursorLocked = true;
        
        return true;
    }
    
    
}
