// Stand-in for PlayMaker: UIHint, an editor hint on an action field.
using System;

namespace HutongGames.PlayMaker
{
    public enum UIHint
    {
        Variable
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint)
        {
        }
    }
}
