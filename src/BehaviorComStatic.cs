/*
 * A behaviour that does nothing. It returns no identifier, reports no gameplay value, and leaves
 * every mindspace, inventory and save or load hook empty.
 */
using UnityEngine;

public class BehaviorComStatic : BehaviorComponent
{

    public override GroupID GetSelfIdentifierFromBehavior()
    {
        return null;
    }

    protected override void AwakeBehaviorDerived()
    {
    }

    protected override void StartBehaviorDerived()
    {
    }

    public override bool HasGameplayValue()
    {
        // Returns false, unlike the other behaviours in this set, which all return true.
        return false;
    }

    public override void BuildMindspaceText(bool bBehaviorComesFromRemoteTarget)
    {
    }

    public override void BuildMindspaceStats(bool bBehaviorComesFromRemoteTarget)
    {
    }

    public override void RemoveAllToPlayerInventory(BehaviorInventoryPlayer playerInventory)
    {
    }

    protected override void SaveBehaviorsDerived(ES2Writer activeWriter, string savedInstanceID)
    {
    }

    protected override void PreLoadBehaviorsDerived()
    {
    }

    protected override void LoadBehaviorsDerived(ES2Reader activeReader, string savedInstanceID)
    {
    }

    protected override void PostLoadBehaviorsDerived()
    {
    }
}
