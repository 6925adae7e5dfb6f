/*
 * On start, locks the cursor and runs a coroutine that reads the saved level name from the
 * progress file and loads that level asynchronously, sending a menu-screen save to the overworld
 * once the game is finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class ContinueLoadScript : MonoBehaviour {

	void Start () 
	{			
		StartCoroutine(LoadGame());
		Screen.lockCursor = true;
		WorldManager.m_PlayerCursorLocked = true;  
	}

	private IEnumerator LoadGame() 
	{
		MC_GUIInput.bLockMindspaceExit = false;
		MC_GUIInput.bLockMindspaceInput = false;  
		Debug.Log("Load");

		EntryFromTitle_Continue.m_ContinueFromTitle = true;        
        ES2Reader saveFilePeeker = ES2Reader.Create(SaveLoadManager.GetProgressFileName());
        string loadedLevelName = saveFilePeeker.Read<string>("loadedLevelName");        
        AsyncOperation async = null;
		GlobalManagers gm = GlobalManagers.GetInstance();


        // The bool argument is true for the overworld and for the finished-game menu case, false
        // otherwise.
        switch(loadedLevelName){
            case "5-MenuScreenRedux":
                if(WorldManager.s_playerInventory.m_playerHasFinishedGame){
				    async = gm.LoadLevelAsynchWithPROgress("2-OverWorld",true);
                }
                else{
				    async = gm.LoadLevelAsynchWithPROgress(loadedLevelName,false);
                }
				break;
			case "2-OverWorld":				 
				async = gm.LoadLevelAsynchWithPROgress(loadedLevelName,true);
				break;
			default:
				async = gm.LoadLevelAsynchWithPROgress(loadedLevelName,false);
				break;
		}

		// Input is held off briefly, then the coroutine waits for the load to complete.
		TMCInputManager.InhibitInput(0.25f);
		yield return async;
		Debug.Log("loadFile");
    }
}
