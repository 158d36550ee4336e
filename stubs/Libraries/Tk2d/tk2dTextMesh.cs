// Stands in for 2D Toolkit's tk2dTextMesh (a text label); headless, it holds text, colour and scale, and
// estimates a string's bounds from its line count and longest line.
using UnityEngine;

/// <summary>
/// A text label.
/// </summary>
public class tk2dTextMesh : MonoBehaviour
{
	/// <summary>Width of one character and height of one line at scale 1, in local units.</summary>
	private const float CharacterWidth = 0.05f;
	private const float LineHeight = 0.1f;

	private string labelText = string.Empty;
	private Color labelColor = Color.white;
	private Vector3 labelScale = Vector3.one;

	public string text
	{
		get { return labelText; }
		set { labelText = value; }
	}

	public Color color
	{
		get { return labelColor; }
		set { labelColor = value; }
	}

	public Vector3 scale
	{
		get { return labelScale; }
		set { labelScale = value; }
	}

	/// <summary>
	/// The bounds the string would take: as wide as its longest line, as high as its lines, anchored at the
	/// upper left.
	/// </summary>
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = (str ?? string.Empty).Split('\n');
		int longest = 0;
		foreach (string line in lines) {
			if (line.Length > longest)
				longest = line.Length;
		}
		float width = longest * CharacterWidth * labelScale.x;
		float height = lines.Length * LineHeight * labelScale.y;
		return new Bounds(new Vector3(width / 2, -height / 2, 0), new Vector3(width, height, 0));
	}
}
