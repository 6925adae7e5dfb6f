// Stand-in for the Unity engine: the Tooltip attribute (an editor hint), usable on any target as PlayMaker actions put it on classes.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
