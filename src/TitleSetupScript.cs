/*
 * On start, turns fog off and disables spraying and the inventory; ghost sight is switched on when
 * the final shipping game flag is set.
 */
using UnityEngine;

public class TitleSetupScript : MonoBehaviour {

    void Start()
    {
        RenderSettings.fog = false;
        WorldManager.s_playerInventory.m_playerCanSpray = false;
        WorldManager.s_playerInventory.m_playerInventoryEnabled = false;
        if(GlobalManagers.GetInstance().GetFinalShippingGame())
            WorldManager.s_playerInventory.m_playerCanSeeGhosts = true;

    }
}
