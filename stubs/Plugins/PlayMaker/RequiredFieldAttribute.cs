// Stand-in for PlayMaker: RequiredField, an editor check on an action field.
using System;

namespace HutongGames.PlayMaker
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute
    {
    }
}
