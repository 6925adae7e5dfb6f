/*
 * Marks the load as coming from the title. Each frame it holds input off and waits until no level
 * load or save/load is running and the global frame count is at least 3, then loads LevelLoad
 * once.
 */
using ProtoAPI.TempWorldEventManager;
using UnityEngine;

public class TitletoGameStart : MonoBehaviour
{

    public string LevelLoad;

    bool m_hasLoadedNextScene = false;
    void Start()
    {
        EntryFromTitle_MainGame.m_LoadingFromTitle = true;
        m_hasLoadedNextScene = false;
    }

    void Update()
    {
        if (m_hasLoadedNextScene)
            return;

        TMCInputManager.InhibitInput( 0.25f, false );

        if (Application.isLoadingLevel)
            return;

        GlobalManagers gMan = GlobalManagers.GetInstance();
        if ( gMan.GetFrameCount() < 3 )
        {
            return;
        }

        float loadPercentage;
        if ( gMan.m_SaveLoadManager.IsSaveLoadInProgress( out loadPercentage ) )
            return;

        // Set before the load so that later frames return at the top of Update.
        m_hasLoadedNextScene = true;
        GlobalManagers.GetInstance().LoadLevelWithPROgress( LevelLoad, true, false );
    }
}
