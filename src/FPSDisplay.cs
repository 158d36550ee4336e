using UnityEngine;

/// <summary>
/// A simple FPS counter which shows the current frame rate, averaged over a configurable
/// update interval so the number is easy to read, and scales a gauge sprite accordingly.
/// Attach to an empty game object.
/// </summary>

public class FPSDisplay : MonoBehaviour {
	
	// how quickly to update display
	public float updateInterval = 0.1f;
	// text mesh to show FPS data
	public tk2dTextMesh fpsText;
	// gauge slider
	public tk2dSlicedSprite fpsSprite;

	private float timeA;
	private Vector3 gaugeScale = Vector3.one;
	private float accum = 0f;
	private int frames = 0;
	private float maxFps = 60f;
	private int lastFps = 0;
	private float timeleft = 0f;
   
   void Start () {
      // The display only stays active when reset is enabled.
      if (!IngameUi.ResetEnabled) {
         gameObject.SetActive(false);
      }
		timeleft = updateInterval;
	}//eof Start()
   
	void Update () {
		//countdown till update the text mesh
		timeleft -= Time.deltaTime;
		//total time accumulator
		accum += (Time.timeScale / Time.deltaTime);
		//frame accumulator
		frames++;
		
		//update the mesh
		if (timeleft <= 0.0) {
			//calculate average fps
			float fps = accum / (float)frames;
			//only update if changed
			if(lastFps != (int)fps) {
				fpsText.text = ((int)fps).ToString();
				lastFps = (int)fps;
			}
			//gauge slider
			gaugeScale.y = Mathf.Min(1f, ((float)fps) / maxFps);
			fpsSprite.scale = gaugeScale;
			//reset updateStart 
			timeleft = updateInterval;
			accum = 0f;
			frames = 0;
		}//fi timeleft
	}//eof Update()
}
