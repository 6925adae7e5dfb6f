// Stand-in for PlayMaker: FsmProperty, the property a SetProperty action targets.
using System;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public class FsmProperty
    {
        public string PropertyName = "";
    }
}
