/*
 * Counts frames in windows of about one second since level load and shows the last count on the
 * active in-game UI's FPS text.
 */
using UnityEngine;

public class FPSDisplayScript : MonoBehaviour
{
   private float timeA;

   public int fps;
   public int lastFPS;
	
	// Use this for initialization
	void Start ()
   {
      timeA = Time.timeSinceLevelLoad;

	}
	
	// Update is called once per frame
	void Update ()
   {
      if (Time.timeSinceLevelLoad - timeA <= 1f){
         fps++;
      }
      else{
         // The +1 counts the frame that closes the window.
         lastFPS = fps + 1;
         timeA = Time.timeSinceLevelLoad;
         fps = 0;
      }

	}

   void OnGUI()
   {
      
      if (IngameUi.ActiveInstance)
      {
         IngameUi.ActiveInstance.fpsText.text = lastFPS.ToString();
      }
      
   }
}
