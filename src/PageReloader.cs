/*
 * Draws the icon at a screen rect derived from Area. A left click inside that rect closes any open
 * network connection and loads the "loader" scene.
 */
using UnityEngine;

public class PageReloader : MonoBehaviour {

  public Rect Area = new Rect(-16f, -16f, 128f, 128f );
  public Texture2D Icon = null;

  private Rect drawRect;
  
  private void Start(){
    drawRect.width = Mathf.Round(this.Area.width);
    drawRect.height = Mathf.Round(this.Area.height);
    this.AdjustToScreen();
  }

  private void Update(){
    this.AdjustToScreen();
	HanldeInput();
  }
  
  private void OnGUI(){
    GUI.DrawTexture(drawRect, this.Icon);
  }

  
  private void HanldeInput()
	{
		Vector3 ptMouse = Input.mousePosition;
		// Input.mousePosition counts y from the bottom while GUI rects count from the top, so y is
		// flipped before Contains.
		ptMouse.y = Screen.height - ptMouse.y;
		
		bool clicked = Input.GetButtonDown("Left Click");
		
		if ( clicked && drawRect.Contains( ptMouse ) )
		{
			if(NetworkConnection.IsOpen()){
				NetworkConnection.Disconnect();
			}
			UnityEngine.Application.LoadLevel("loader");
		}
		
	}
  
  private void AdjustToScreen(){
    drawRect.x = this.Area.x;
    drawRect.y = this.Area.y;
    
    // A negative value is an offset from the right edge, a value in [0,1) is a fraction of the
    // free width, and 1 or more stays as pixels; for example, width 128 on an 800-wide screen
    // turns x -16 into 656.
    if(drawRect.x < 0.0f){
      drawRect.x += Screen.width - drawRect.width;
    } else if(drawRect.x < 1.0f){
      drawRect.x *= Screen.width - drawRect.width;
    }
    if(drawRect.y < 0.0f){
      drawRect.y += Screen.height - drawRect.height;
    } else if(drawRect.y < 1.0f){
      drawRect.y *= Screen.height - drawRect.height;
    }
    drawRect.x = Mathf.Round(drawRect.x);  
    drawRect.y = Mathf.Round(drawRect.y);  
  }
}
