// Stand-in for the Unity engine: the Multiline attribute (an editor hint).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute
    {
    }
}
