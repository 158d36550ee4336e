/*
 * Shows one of a ring of direction frames, chosen from a yaw angle. For example, with 32 frames at
 * 90°: 90 × 32 / 360 = 8, plus 14 and 0.5 gives 22.5, so frame 22 is shown.
 */
using UnityEngine;

public class Turret : MonoBehaviour
{
	SpriteRenderer spriteRenderer;
	Sprite[] sprites;
	const int spriteStartOffset = 14;

	public void SetUp(Sprite[] sprites)
	{
		// SetUp must run before SetDirection, since it caches the renderer. It starts on the 180°
		// frame.
		spriteRenderer = GetComponent <SpriteRenderer>();
		this.sprites = sprites;
		spriteRenderer.sprite = GetSpriteFromAngle(180.0f);
	}

	public void SetDirection(Vector3 direction)
	{
		spriteRenderer.sprite = GetSpriteFromAngle(GeneralHelper.GetAngleFromDirection(direction));
	}

	private Sprite GetSpriteFromAngle(float angle)
	{
		int framesPerAxis = sprites.Length;

		int offset = (int)((angle * (framesPerAxis / 360.0f)) + spriteStartOffset + 0.5f) % framesPerAxis;

		if (offset >= sprites.Length) {
			offset = 0;
		}
		return sprites[offset];
	}
}
