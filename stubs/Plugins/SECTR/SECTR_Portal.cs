// Stand-in for SECTR Core: SECTR_Portal, a doorway joining its front and back sectors.
using System.Collections.Generic;
using UnityEngine;

public class SECTR_Portal : MonoBehaviour
{
    [System.Flags]
    public enum PortalFlags
    {
        Locked = 1 << 1,
    }

    public static readonly List<SECTR_Portal> All = new List<SECTR_Portal>();

    public PortalFlags Flags;
    public SECTR_Sector FrontSector;
    public SECTR_Sector BackSector;

    void OnEnable()
    {
        All.Add(this);
    }

    void OnDisable()
    {
        All.Remove(this);
    }
}
