// Stands in for 2D Toolkit's tk2dBaseSprite (the base of all tk2d sprites); headless, it holds colour, scale and
// the current sprite's collection and name, and draws nothing.
using UnityEngine;

/// <summary>
/// A sprite: its colour, its scale, and the sprite shown (collection and name).
/// </summary>
public class tk2dBaseSprite : MonoBehaviour
{
	private Color spriteColor = Color.white;
	private Vector3 spriteScale = Vector3.one;
	private tk2dSpriteCollectionData collection;
	private string spriteName;

	public Color color
	{
		get { return spriteColor; }
		set { spriteColor = value; }
	}

	public Vector3 scale
	{
		get { return spriteScale; }
		set { spriteScale = value; }
	}

	/// <summary>The collection of the sprite shown.</summary>
	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
	}

	/// <summary>The definition of the sprite shown, named as SetSprite last set it.</summary>
	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		tk2dSpriteDefinition definition = new tk2dSpriteDefinition();
		definition.name = spriteName;
		return definition;
	}

	/// <summary>Shows the named sprite of the given collection.</summary>
	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		this.spriteName = spriteName;
	}
}
