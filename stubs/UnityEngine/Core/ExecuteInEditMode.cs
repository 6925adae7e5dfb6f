// Stand-in for the Unity engine: the ExecuteInEditMode attribute (this is a player; nothing runs in an editor).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
