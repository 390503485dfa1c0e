/*
 * Gives each visible character of a CCText a vertical gradient, lerping from bottomColor to
 * topColor by vertex height within the text bounds.
 */
using UnityEngine;


public sealed class CCTextVerticalColorer : CCTextModifier
{
    public Color topColor = Color.white;
    public Color bottomColor = Color.red;

    public override void Modify(CCText text)
    {
        float min = text.minBounds.y;
        float inv = 1f / (text.maxBounds.y - min);
        Vector3[] vertices = text.vertices;
        Color[] colors = text.colors;
        for (int i = 0, j = 0, length = text.Length; i < length; ++i)
        {
            if (text[i] <= ' ')
                continue;
            // Vertex j sets the top pair and j+2 the bottom pair; with bounds 0 to 10, a vertex at
            // y 5 gets the midpoint.
            Color top = Color.Lerp(bottomColor, topColor, (vertices[j].y - min) * inv);
            Color bottom = Color.Lerp(bottomColor, topColor, (vertices[j + 2].y - min) * inv);
            colors[j] = top;
            colors[j + 1] = top;
            colors[j + 2] = bottom;
            colors[j + 3] = bottom;
            j += 4;
        }
        text.mesh.colors = colors;
    }
}
