// Stand-in for PlayMaker: FsmOwnerDefault, an action's target that is the fsm's owner or a given GameObject.
using System;

namespace HutongGames.PlayMaker
{
    public enum OwnerDefaultOption
    {
        UseOwner,
        SpecifyGameObject
    }

    [Serializable]
    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption;
        public FsmGameObject GameObject = new FsmGameObject();
    }
}
