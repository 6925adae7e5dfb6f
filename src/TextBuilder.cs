/*
 * Plain data holder pairing a position with a text string and its colour.
 */
using UnityEngine;

public class TextBuilder
{
    public Vector3 position;
    public string text;
    public Color color = Color.white;

    public TextBuilder(Vector3 pos, string txt, Color col)
    {
        position = pos;
        text = txt;
        color = col;
    }
}
