// Stand-in for SECTR Core: SECTR_Sector, a region of the world listed in All while enabled.
using System.Collections.Generic;
using UnityEngine;

public class SECTR_Sector : MonoBehaviour
{
    public static readonly List<SECTR_Sector> All = new List<SECTR_Sector>();

    public bool Frozen { get; set; }

    void OnEnable()
    {
        All.Add(this);
    }

    void OnDisable()
    {
        All.Remove(this);
    }
}
