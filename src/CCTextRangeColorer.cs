/*
 * Recolors a CCText mesh so each visible character whose code lies in an inclusive range, A to Z
 * by default, takes the set color and the rest keep the text color.
 */
using UnityEngine;


public sealed class CCTextRangeColorer : CCTextModifier
{
    public Color color;
    public string rangeBeginSymbol = "A";
    public string rangeEndSymbol = "Z";

    public override void Modify(CCText text)
    {
        char begin = rangeBeginSymbol[0];
        char end = rangeEndSymbol[0];
        Color original = text.Color;
        Color[] colors = text.colors;
        for (int i = 0, j = 0, length = text.Length; i < length; ++i)
        {
            char c = text[i];
            if (c <= ' ')
                continue;
            // Comparison is by char code: with A and Z, "Hi Bob" colors only H and B, since
            // lowercase codes lie above Z.
            if (begin <= c && c <= end)
            {
                colors[j] = this.color;
                colors[j + 1] = this.color;
                colors[j + 2] = this.color;
                colors[j + 3] = this.color;
            }
            else
            {
                colors[j] = original;
                colors[j + 1] = original;
                colors[j + 2] = original;
                colors[j + 3] = original;
            }
            j += 4;
        }
        text.mesh.colors = colors;
    }
}
