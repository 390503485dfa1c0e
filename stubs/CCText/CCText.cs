// Stands in for the CCText text-mesh library's text component (CCText). It lays the text out with
// CCFont's blank metrics: lines start at y = 0 and go down, words wrap at Width, '\n' breaks a line.
// Each character above ' ' gets one quad of four vertices (top left, top right, bottom left, bottom
// right), coloured Color; then every CCTextModifier on the object runs. Setting Text, Color, Width or
// Font lays it out again at once.
using System.Collections.Generic;
using UnityEngine;

public class CCText : MonoBehaviour
{
	[SerializeField] private string text = "";
	[SerializeField] private Color color = Color.white;
	[SerializeField] private float width = 100f;
	[SerializeField] private CCFont font;

	private Mesh textMesh;
	private Vector3[] textVertices = new Vector3[0];
	private Color[] textColors = new Color[0];
	private Vector3 min;
	private Vector3 max;

	public string Text
	{
		get { return text; }
		set { text = value; UpdateText(); }
	}

	public Color Color
	{
		get { return color; }
		set { color = value; UpdateText(); }
	}

	public float Width
	{
		get { return width; }
		set { width = value; UpdateText(); }
	}

	public CCFont Font
	{
		get { return font; }
		set { font = value; UpdateText(); }
	}

	public int Length
	{
		get { return text == null ? 0 : text.Length; }
	}

	public char this[int index]
	{
		get { return text[index]; }
	}

	public Color[] colors
	{
		get { return textColors; }
	}

	public Vector3[] vertices
	{
		get { return textVertices; }
	}

	public Mesh mesh
	{
		get
		{
			if (textMesh == null)
				textMesh = new Mesh();
			return textMesh;
		}
	}

	public Vector3 minBounds
	{
		get { return min; }
	}

	public Vector3 maxBounds
	{
		get { return max; }
	}

	void Awake()
	{
		UpdateText();
	}

	public void UpdateText()
	{
		string s = text == null ? "" : text;
		float advance = CCFont.BlankAdvance;
		float lineHeight = CCFont.BlankLineHeight;

		List<Vector3> verts = new List<Vector3>();
		float x = 0f;
		float top = 0f;
		for (int i = 0; i < s.Length; i++)
		{
			char c = s[i];
			if (c == '\n')
			{
				x = 0f;
				top -= lineHeight;
				continue;
			}
			if (c <= ' ')
			{
				x += advance;
				continue;
			}
			if (x > 0f && (i == 0 || s[i - 1] <= ' '))
			{
				int end = i;
				while (end < s.Length && s[end] > ' ')
					end++;
				if (x + (end - i) * advance > width)
				{
					x = 0f;
					top -= lineHeight;
				}
			}
			verts.Add(new Vector3(x, top, 0f));
			verts.Add(new Vector3(x + advance, top, 0f));
			verts.Add(new Vector3(x, top - lineHeight, 0f));
			verts.Add(new Vector3(x + advance, top - lineHeight, 0f));
			x += advance;
		}

		textVertices = verts.ToArray();
		textColors = new Color[textVertices.Length];
		min = Vector3.zero;
		max = Vector3.zero;
		for (int v = 0; v < textVertices.Length; v++)
		{
			textColors[v] = color;
			Vector3 p = textVertices[v];
			if (v == 0)
			{
				min = p;
				max = p;
			}
			min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), 0f);
			max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), 0f);
		}

		Mesh m = mesh;
		m.Clear();
		m.vertices = textVertices;
		m.colors = textColors;
		m.RecalculateBounds();

		foreach (CCTextModifier modifier in GetComponents<CCTextModifier>())
			modifier.Modify(this);
	}
}
