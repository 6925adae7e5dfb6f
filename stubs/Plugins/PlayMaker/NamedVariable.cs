// Stand-in for PlayMaker: NamedVariable, the base of the fsm variables (an action field and the fsm share one instance).
using System;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class NamedVariable
    {
        public string Name;

        internal NamedVariable Copy()
        {
            return (NamedVariable)MemberwiseClone();
        }
    }
}
