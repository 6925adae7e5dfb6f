using UnityEngine;

// has the scripted well loop associated with it
public class WellTrigger : MonoBehaviour
{
    void OnTriggerEnter( Collider other )
    {
        // only the player triggers the well
        PlayerObjectScript player = other.gameObject.GetComponent<PlayerObjectScript>();
        if (player == null)
        {
            return;
        }
        // if the player is ghosted and the well is not active... nothing happens
        WellObjectScript well = transform.parent.GetComponent<WellObjectScript>();
        bool playerIsGhosted = player.isGhosted;

        // A ghosted player can only use a well that is already active.
        if (!well.bWellActive && playerIsGhosted) 
        {
            return;
        }

        GlobalManagers globalManagers = GlobalManagers.GetInstance();           

        // check if a well is visible on the map - if so this well should be part of the auto save system and contribute life
        if( well.m_VisibleOnMap )
        {
            // if the well is NOT active, add it's life to the overall total
            if( well.bWellActive == false )
            {
                // Life is added only while the well is still inactive, that is, on the first
                // arrival before ActivateWell below.
                globalManagers.m_LifePoolManager.AddCollectiveLifeReserve( well.m_lifeToAddToWorld );
            }																																		
           
			// CurrentWell is only updated below, so re-entering the same well does not save again.
			if (!playerIsGhosted && player.CurrentWell != well )
			{
				// initiate a save
				globalManagers.m_SaveLoadManager.InitiateSave( true, true, null );
			}
        }

        // regardless, mark it as the most recent well to this manager and the player
        globalManagers.m_LifePoolManager.SetCurrentWell( well );
        player.CurrentWell = well;

        // activate the well either way
        well.ActivateWell();
    }
}
