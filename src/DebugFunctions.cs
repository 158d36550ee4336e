using UnityEngine;

/// <summary>
/// Just a gameObject with some global debugging functions attached to it for use in custom editor scripts. Lives in persistent start-level-only scene,
/// so functions are available from all scenes.
/// </summary>
public class DebugFunctions : MonoBehaviour {

   private void Update() {
      // F1 toggles the 2D Toolkit camera, but only when reset is enabled.
      if (IngameUi.ResetEnabled && Input.GetKeyUp(KeyCode.F1)) {
         tk2dCamera.Instance.camera.gameObject.SetActive(!tk2dCamera.Instance.camera.gameObject.activeSelf);
      }
   }
}
