// Stands in for 2D Toolkit's tk2dSlicedSprite (a nine-sliced sprite); headless, it holds its dimensions.
using UnityEngine;

/// <summary>
/// A sliced sprite whose size is set in pixels by its dimensions.
/// </summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
	private Vector2 spriteDimensions = new Vector2(50, 50);

	public Vector2 dimensions
	{
		get { return spriteDimensions; }
		set { spriteDimensions = value; }
	}
}
