// Stand-in for the game's edge-detect image effect EdgeDetectWhiteC (switched on and off only; nothing is drawn).
using UnityEngine;

public class EdgeDetectWhiteC : MonoBehaviour
{
}
