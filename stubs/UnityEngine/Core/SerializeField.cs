// Stand-in for the Unity engine: the SerializeField attribute (the copy made by Instantiate copies fields whether or not they carry it).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
