/*
 * Shows timed text on the attached GUIText, with waits timed by
 * UtilityMethods.WaitForRealtimeSeconds. PlayHudMessage shows a fixed message for three seconds
 * and clears it. TypeText appends message one letter per step with an optional sound, then clears
 * the text five seconds after the last letter.
 */
using System.Collections;
using UnityEngine;

public class AutoType : MonoBehaviour
{

    public float letterPause = 0.1f;
    public AudioClip sound;
    public GameObject GoalManagerObject;
    public string CurrentGoalString;

    string message;

 

    public void PlayHudMessage()
    {


        StartCoroutine(Hudmessage());
        
    }


    IEnumerator TypeText()
    {
        foreach (char letter in message.ToCharArray())
        {
            guiText.text += letter;
            if (sound)
            {
                audio.PlayOneShot(sound);
                // When a sound plays, one extra frame passes before the letter pause.
                yield return 0;
            }
            yield return UtilityMethods.WaitForRealtimeSeconds(this, letterPause);
        }

        yield return UtilityMethods.WaitForRealtimeSeconds(this, 5f);
        guiText.text = string.Empty;
    }


    IEnumerator Hudmessage()
    {

        guiText.text = "Max Life Increased!";
        yield return UtilityMethods.WaitForRealtimeSeconds(this, 3f);
        guiText.text = string.Empty;

    }




}
