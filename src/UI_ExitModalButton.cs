using UnityEngine;

public class UI_ExitModalButton : MonoBehaviour {
   

    // Use this for initialization
    void Start () {
	
    }
    
    public void Exit() {
        MindSpaceUIManager.ExitModalHelp();
    }
    
    
    // Update is called once per frame
    void Update () {
        // The menu-exit input closes the modal help every frame it is held.
        if (TMCInputManager.IsAttemptingMenuExit()) {
            Exit();
        }
    }
}
