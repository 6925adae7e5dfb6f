/*
 * Keeps the SECTR_StartLoader paused from enable until passedIntro is set, then unpauses it. If no
 * sector is frozen, NoExportMessage replaces the demo message.
 */
using UnityEngine;

public class SECTR_StreamDemoUI : SECTR_DemoUI
{
  [Multiline]
  public string NoExportMessage;

  protected override void OnEnable()
  {
    base.OnEnable();
    SECTR_StartLoader loader = GetComponent<SECTR_StartLoader>();
    if (loader)
    {
      loader.Paused = true;
    }
  }

  protected override void OnGUI()
  {
    bool frozen = false;
    int allCount = SECTR_Sector.All.Count;
    for (int i = 0; i < allCount; ++i)
    {
      if (SECTR_Sector.All[i].Frozen)
      {
        frozen = true;
        break;
      }
    }
    // Set before base.OnGUI runs, so the base uses the replaced text.
    if (!frozen && !string.IsNullOrEmpty(NoExportMessage))
    {
      DemoMessage = NoExportMessage;
    }
    base.OnGUI();
    SECTR_StartLoader loader = GetComponent<SECTR_StartLoader>();
    if (passedIntro && loader && loader.Paused)
    {
      loader.Paused = false;
    }
  }
}
