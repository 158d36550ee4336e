/*
 * Draws an icon with IMGUI and toggles fullscreen when it is left-clicked. The icon's position is
 * recomputed every frame, so it follows changes in window size.
 */
using UnityEngine;

public class FullScreen : MonoBehaviour
{
	public Texture2D Icon;
	public Rect Area = new Rect(-16, -16, 128, 128);

	Rect drawRect = new Rect();

	void Start()
	{
		drawRect.width = Mathf.Round(Area.width);
		drawRect.height = Mathf.Round(Area.height);
		AdjustToScreen();
	}

	void Update()
	{
		AdjustToScreen();
		HanldeInput();
	}

	void OnGUI()
	{
		GUI.DrawTexture(drawRect, Icon);
	}

	void HanldeInput()
	{
		Vector3 mp = Input.mousePosition;
		mp.y = Screen.height - mp.y;
		if (Input.GetButtonDown("Left Click") && drawRect.Contains(mp))
			Screen.fullScreen = !Screen.fullScreen;
	}

	void AdjustToScreen()
	{
		drawRect.x = Area.x;
		drawRect.y = Area.y;

		// A negative coordinate anchors from the right or bottom edge, a value in [0,1) is a
		// fraction of the free space, and anything else is in pixels. For example, x -16 with
		// width 128 on a 1024-wide screen gives 880.
		if (drawRect.x < 0)
			drawRect.x += Screen.width - drawRect.width;
		else if (drawRect.x < 1)
			drawRect.x *= Screen.width - drawRect.width;

		if (drawRect.y < 0)
			drawRect.y += Screen.height - drawRect.height;
		else if (drawRect.y < 1)
			drawRect.y *= Screen.height - drawRect.height;

		drawRect.x = Mathf.Round(drawRect.x);
		drawRect.y = Mathf.Round(drawRect.y);
	}
}
