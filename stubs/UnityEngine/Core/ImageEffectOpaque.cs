// Stand-in for the Unity engine: the ImageEffectOpaque attribute (a rendering hint; nothing is rendered).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ImageEffectOpaque : Attribute
    {
    }
}
