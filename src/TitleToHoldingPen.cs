/*
 * Any collider entering this trigger unhides the menu buttons and plays FadeFX on EffectTarget.
 * After DelayTime real-time seconds it plays BlackFX and loads LevelLoad through
 * LoadLevelWithPROgress.
 */
using System.Collections;
using ProtoAPI.TempWorldEventManager;
using UnityEngine;

public class TitleToHoldingPen : MonoBehaviour
{

    public GameObject FadeFX;

    public GameObject EffectTarget;

    public GameObject BlackFX;

    public string LevelLoad;

    public float DelayTime;

    private void OnTriggerEnter(Collider other)
    {
        MenuButton.HiddenMenuButtons = false;
        FXManager.PlayEffect(EffectTarget, FadeFX);


        // Each entry into the trigger starts its own delayed load.
        StartCoroutine("DelayLoad");
    }


    IEnumerator DelayLoad()
    {
        yield return UtilityMethods.WaitForRealtimeSeconds(this, DelayTime);
        FXManager.PlayEffect(EffectTarget, BlackFX);

        GlobalManagers.GetInstance().LoadLevelWithPROgress(LevelLoad, true, false);


    }
}
