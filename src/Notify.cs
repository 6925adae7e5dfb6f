/*
 * Serializable record pairing a time and a name with a GameObject array.
 */
using UnityEngine;
using System;

[Serializable]
public class Notify
{
    public float time;
    public string name;
    public GameObject[] ob;
}
