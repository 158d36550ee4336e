/*
 * Draws Icon in an Area-sized rectangle whose position is recomputed every frame, so it stays
 * anchored to the screen's right edge after a resize.
 */
using UnityEngine;

public class DummyGuiEnemy : MonoBehaviour
{

    public Texture2D Icon;
    public Rect Area = new Rect(16, 16, 128, 128);
    private Rect drawRect = new Rect();

    // Use this for initialization
    private void Start()
    {
        drawRect.width = Mathf.Round(Area.width);
        drawRect.height = Mathf.Round(Area.height);
        AdjustToScreen();
    }

    // Update is called once per frame
    private void Update()
    {
        AdjustToScreen();
    }

    private void OnGUI()
    {

        GUI.DrawTexture(drawRect, Icon);
    }

    private void AdjustToScreen()
    {
        // Area.x is an offset from the right edge: on a 1024-pixel-wide screen with Area width 128
        // and x 16, x = 1024 - 128 + 16 = 912.
        drawRect.x = Screen.width - Area.width + Area.x;
        drawRect.y = Mathf.Round(Area.y);
    }
}
