// Stand-in for PlayMaker: CheckForComponent, an editor check on an action's GameObject field.
using System;

namespace HutongGames.PlayMaker
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CheckForComponentAttribute : Attribute
    {
        public CheckForComponentAttribute(Type type)
        {
        }
    }
}
