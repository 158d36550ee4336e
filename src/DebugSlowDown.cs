using UnityEngine;

/// <summary>
/// This script, when attached to an object, will slow the application's framerate down to a desired
/// rate during development, which is useful for debugging physics and for viewing how individual frames
/// look and being able to pause on the next frame and inspect things. Do not include it in your next release!
/// </summary>
public class DebugSlowDown : MonoBehaviour {

   // How many frames per second the program should run at
   public int TargetFPS = 3;

   // The previous targetFrameRate and vSyncCount (to be restored, if we accidentially left in the script object in the final build)
   private int savedTargetFPS = 60;
   private int savedVCount;

   private void OnEnable() {
      // The previous settings are saved on enable so they can be restored on disable.
      savedVCount = QualitySettings.vSyncCount;
      savedTargetFPS = Application.targetFrameRate;
      QualitySettings.vSyncCount = 0;
      Application.targetFrameRate = TargetFPS;
   }

   private void OnDisable() {
      QualitySettings.vSyncCount = savedVCount;
      Application.targetFrameRate = savedTargetFPS;
   }

   private void LateUpdate() {
      // TargetFPS is clamped to at least 1 so inspector edits cannot set zero or a negative frame
      // rate.
      if (TargetFPS < 1) {
         TargetFPS = 1;
      }
      if (TargetFPS != Application.targetFrameRate) {
         Application.targetFrameRate = TargetFPS;
      }
   }
}
