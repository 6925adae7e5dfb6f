/*
 * A mind space label that steps through a list of strings, moving to the next one after a random
 * real-time wait. SpawnCyclingText creates the object and calls InitializeCycleText. That method
 * repeats the base label setup without the timed-text path and then starts the CycleText
 * coroutine, which loops until the coroutine is stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MC_GUIText_Cycling : MC_GUIText
{
    // Members
    List<string> m_textToCycle;
    float m_minWaitTime;
    float m_maxWaitTime;
    int m_currentMember = 0;


    /*******************
     * INITIALIZATION
     ********************/

    public void InitializeCycleText(List<string> textList, Transform TextPos, Color textColor, float size, TextAnchor anchor,
                                            TextAlignment alignment, Font font, float minWait, float maxWait)
    {
        // add mesh renderer to this gameobject
        TextRenderer = gameObject.AddComponent<MeshRenderer>();
        TextRenderer.material = MindSpaceUIManager.MindFontMat;
        TextRenderer.material.SetColor("_Color", textColor);
        m_Text = gameObject.AddComponent<TextMesh>();
        m_Text.font = font;

        transform.position = TextPos.position;
        transform.rotation = TextPos.rotation;
        m_Text.characterSize = size;
        m_Text.alignment = alignment;
        m_Text.anchor = anchor;
        // The list must hold at least one entry. An empty list throws here and also in
        // SpawnCyclingText, which reads the first entry for the object name.
        m_Text.text = textList[0];
        m_Text.color = textColor;
        m_OriginalScale = transform.localScale;

        // Unlike the base label, only the x extent counts toward the layout width.
        float offset = TextRenderer.bounds.extents.x * 2.0f;

        if (MindSpaceUIManager.s_addSpaceToWords)
        {
            offset += m_Text.characterSize * 2.5f;
        }

        MindSpaceUIManager.LineEnd(offset, TextPos);

        MindSpaceUIManager.m_mindSpaceInstance.m_mindSpaceCreatureText.Add(gameObject);


        m_isShowingTimedText = false;
        m_minWaitTime = minWait;
        m_maxWaitTime = maxWait;
        // Keeps a reference to the caller's list, so later edits to that list change what is
        // cycled.
        m_textToCycle = textList;

        // The coroutine is started by name, so this string must match the coroutine method's name.
        StartCoroutine("CycleText");
    }

    public static GameObject SpawnCyclingText(List<string> textList, Transform inTransform, Color textColor, 
                                                                        float minWait, float maxWait)
    {
        GameObject text_object = new GameObject(textList[0]);
        text_object.tag = SaveLoadManager.kExcludeFromSaveLoadTag; // don't save these text holders!
        text_object.transform.position = inTransform.position;
        text_object.transform.rotation = inTransform.rotation;
        MC_GUIText_Cycling TextScript = text_object.AddComponent<MC_GUIText_Cycling>();
        TextScript.InitializeCycleText(textList, inTransform, textColor, 0.1f, TextAnchor.UpperLeft, TextAlignment.Left,
                                                                                        MindSpaceUIManager.MindFont, minWait, maxWait);
        return text_object;
    }

    IEnumerator CycleText()
    {
        while (true)
        {
            // A new wait is drawn between the two bounds for each entry and counted down by
            // real-time delta, one frame per yield.
            float timer = Random.Range(m_minWaitTime, m_maxWaitTime);
            while (timer > 0.0f)
            {
                timer -= UtilityMethods.GetSafeDeltaRealTime();
                yield return null;
            }

            m_currentMember++;

            // Wraps back to the first entry. With three strings the shown index goes 0, 1, 2, 0.
            if (m_currentMember >= m_textToCycle.Count)
            {
                m_currentMember = 0;
            }

            m_Text.text = m_textToCycle[m_currentMember];

            // Yields once after the switch, so the new text stays up for at least one frame before
            // the next wait begins.
            yield return null;
        }
    }
}
