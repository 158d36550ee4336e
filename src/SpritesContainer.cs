using UnityEngine;

// Script that can hold an array of sprites. Used for its reference in explosion object sprite material switch in PlayerProjectile.
public class SpritesContainer : MonoBehaviour {
	/// <summary>
	/// Assigned in the inspector; the container holds no logic of its own.
	/// </summary>
	public Sprite[] Sprites;
}
