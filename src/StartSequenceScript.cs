/*
 * When triggered, strips colour from the scene and takes the player's abilities away for a fresh
 * start. Start fetches the PlayerInput and PlayerFunctions components from the MainCamera-tagged
 * object, and Trigger needs them. Trigger resets every listed colour object, unequips the spray,
 * clears the inventory permissions, hides the player's own colour mesh and activates the first
 * crack's material.
 */
using UnityEngine;

public class StartSequenceScript : CustomTriggerScript
{
    public GameObject[] ColorDisables;
    public Renderer m_FirstCrack;
    public PlayerInput PlayerInputVar;
    public PlayerFunctions m_PlayerFunc;
    void Start()
    {
        GameObject cameraGo;
        cameraGo = GameObject.FindGameObjectWithTag("MainCamera");

        PlayerInputVar = cameraGo.GetComponent<PlayerInput>();

        m_PlayerFunc = cameraGo.GetComponent<PlayerFunctions>();
    }

    public override void Trigger()
    {
        // At the start of the game, all color levels are complete by default
        // This hides the color meshes so that the player sees no colors and has
        // to paint everything anew.
        {
            int numColorDisables = ColorDisables.Length;
            for (int index = 0; index < numColorDisables; index ++)
            {
                GameObject colorDisable = ColorDisables[index];
                // Null or destroyed entries are skipped, because Unity's object truth test treats
                // a destroyed object as false.
                if (!colorDisable)
                    continue;

                Transform colorMesh = colorDisable.transform.FindChild("ColorMesh");
                if (!!colorMesh)
                    colorMesh.renderer.enabled = false;

                // The object's own material is set to fully filled with no emission, whether or
                // not it had a ColorMesh child.
                colorDisable.renderer.material.SetFloat("_ColorFill", 1.0f);
                colorDisable.renderer.material.SetFloat("_EmissiveStrength", 0.0f);
            }
        }

        m_PlayerFunc.SetEquippedSpray(SpraySelection.None);

        WorldManager.s_playerInventory.m_playerInventoryEnabled = false;            
        WorldManager.s_playerInventory.m_playerCanSpray = false;
        WorldManager.s_playerInventory.m_playerCanInspect = false;            
        WorldManager.s_playerInventory.m_playerCanSeeGhosts = false;            
        WorldManager.s_playerInventory.m_playerHasWaypointTool = false;

        GameObject.Find("Player").transform.FindChild("ColorMesh").gameObject.renderer.enabled = false;
        m_FirstCrack.material.SetFloat("_Active", 1.0f);
    }
}
