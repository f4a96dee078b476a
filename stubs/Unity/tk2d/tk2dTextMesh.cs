// Stand-in for 2D Toolkit: a text mesh, keeping its text and formatting; the host prints its text as the screen.
using System;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField]
	private tk2dFontData _font;
	[SerializeField]
	private string _text = "";
	[SerializeField]
	private Color _color = Color.white;
	[SerializeField]
	private Color _color2 = Color.white;
	[SerializeField]
	private bool _useGradient;
	[SerializeField]
	private Vector3 _scale = Vector3.one;
	[SerializeField]
	private TextAnchor _anchor = TextAnchor.LowerLeft;
	[SerializeField]
	private int _maxChars = 16;
	[SerializeField]
	private float lineSpacing;

	public tk2dFontData font
	{
		get { return _font; }
		set { _font = value; }
	}

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Color color2
	{
		get { return _color2; }
		set { _color2 = value; }
	}

	public bool useGradient
	{
		get { return _useGradient; }
		set { _useGradient = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public TextAnchor anchor
	{
		get { return _anchor; }
		set { _anchor = value; }
	}

	public int maxChars
	{
		get { return _maxChars; }
		set { _maxChars = value; }
	}

	public float LineSpacing
	{
		get { return lineSpacing; }
		set { lineSpacing = value; }
	}

	// The mesh is built from the fields above; there is nothing to draw.
	public void Commit()
	{
	}

	// Local bounds of the string as this mesh lays it out: each line the sum of its characters' advances, placed by the anchor.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = (str ?? "").Split('\n');
		float longest = 0f;
		foreach (string line in lines)
		{
			float w = 0f;
			foreach (char c in line)
			{
				if (_font != null && _font.chars != null && c < _font.chars.Length && _font.chars[c] != null)
				{
					w += _font.chars[c].advance;
				}
			}
			longest = Math.Max(longest, w);
		}
		float lineHeight = _font != null ? _font.lineHeight : 0f;
		float width = longest * _scale.x;
		float height = (lines.Length * lineHeight + (lines.Length - 1) * lineSpacing) * _scale.y;
		float x;
		float y;
		switch (_anchor)
		{
			case TextAnchor.UpperLeft:
			case TextAnchor.MiddleLeft:
			case TextAnchor.LowerLeft:
				x = width / 2f;
				break;
			case TextAnchor.UpperRight:
			case TextAnchor.MiddleRight:
			case TextAnchor.LowerRight:
				x = -width / 2f;
				break;
			default:
				x = 0f;
				break;
		}
		switch (_anchor)
		{
			case TextAnchor.UpperLeft:
			case TextAnchor.UpperCenter:
			case TextAnchor.UpperRight:
				y = -height / 2f;
				break;
			case TextAnchor.LowerLeft:
			case TextAnchor.LowerCenter:
			case TextAnchor.LowerRight:
				y = height / 2f;
				break;
			default:
				y = 0f;
				break;
		}
		return new Bounds(new Vector3(x, y, 0), new Vector3(Math.Abs(width), Math.Abs(height), 0));
	}
}
