/*
 * Fills the demo creature's mindspace with a fixed layout. The layout is a line return, a shifted
 * registration point, an Editor button carrying m_LevelToLoad, a blank line and a "Camera Power
 * Off" line. Every other hook is empty and nothing is saved.
 */
using UnityEngine;

public class BehaviorComSkyBastardDemo : BehaviorComCreature
{
    public string m_LevelToLoad;

    protected override void AwakeBehaviorDerived()
    {
    }

    public override void BuildMindspaceStats(bool bBehaviorComesFromRemoteTarget)
    {
       
    }

    public override void RemoveAllToPlayerInventory(BehaviorInventoryPlayer playerInventory)
    {
        
    }

    public override bool HasGameplayValue()
    {
        return true;
    }

    protected override void LoadBehaviorsDerived(ES2Reader activeReader, string savedInstanceID)
    {
    }

    protected override void PostLoadBehaviorsDerived()
    {
        
    }

    protected override void PreLoadBehaviorsDerived()
    {
        
    }

    protected override void SaveBehaviorsDerived(ES2Writer activeWriter, string savedInstanceID)
    {
        
    }

    public override void BuildMindspaceText(bool bBehaviorComesFromRemoteTarget)
    {
        MindSpaceUIManager.ClearMindspaceText(true);
        MindSpaceUIManager.LineReturn(2.1f);
        // Subtracting (-0.5, 0, 0) moves the registration point +0.5 along x before the button
        // spawns there.
        MindSpaceUIManager.SetRegistrationPos(MindSpaceUIManager.kMindspaceRegistration.position - new Vector3(-0.5f, 0f, 0f));
        MC_GUIButton_EnableEditorDemo.SpawnEnableEditorButton("Editor", MindSpaceUIManager.kMindspaceRegistration, m_LevelToLoad);
        // A text of four spaces leaves an empty line between the Editor button and the label
        // below.
        MC_GUIText.SpawnGUIText("    ", MindSpaceUIManager.kMindspaceRegistration);
        MC_GUIText.SpawnGUIText("Camera Power Off",MindSpaceUIManager.kMindspaceRegistration);
    }
}
