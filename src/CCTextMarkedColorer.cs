/*
 * Recolors a CCText mesh so characters between a begin and an end marker take the set color while
 * the others, the markers included, keep the text's own color; for "a[bc]d" only b and c change.
 */
using UnityEngine;


public sealed class CCTextMarkedColorer : CCTextModifier
{
    public Color color;
    public string beginSymbol = "[";
    public string endSymbol = "]";

    public override void Modify(CCText text)
    {
        // Only the first character of each symbol is used, so both strings must be non-empty.
        char begin = beginSymbol[0];
        char end = endSymbol[0];
        Color original = text.Color;
        Color[] colors = text.colors;
        for (int i = 0, j = 0, length = text.Length; i < length; ++i)
        {
            char c = text[i];
            // Characters at or below space are skipped without advancing j, so j steps four vertex
            // colors per visible character only.
            if (c <= ' ')
                continue;
            if (c == begin)
            {
                colors[j] = original;
                colors[j + 1] = original;
                colors[j + 2] = original;
                colors[j + 3] = original;
                original = color;
            }
            else if (c == end)
            {
                original = text.Color;
                colors[j] = original;
                colors[j + 1] = original;
                colors[j + 2] = original;
                colors[j + 3] = original;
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
