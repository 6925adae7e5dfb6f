// Stand-in for PlayMaker: PlayMakerGUI, the component that draws PlayMaker's GUI (nothing is drawn here).
using UnityEngine;

public class PlayMakerGUI : MonoBehaviour
{
}
