using UnityEngine;

/// <summary>
/// Used to instantiate a third input ui pane between the two others to disable input when loading (for example)
/// </summary>
public class ScreenMuter : MonoBehaviour {

  /// <summary>
  /// Singleton for easy reference
  /// </summary>
  private static ScreenMuter activeInstance = null;
  public static ScreenMuter ActiveInstance {
    get { return activeInstance; }
    set { activeInstance = value; }
  }

  /// <summary>
  /// Tool function that creates a new instance of the ScreenMuter GameObject
  /// </summary>
  public static void show() {
    // Each call makes a new muter and replaces activeInstance, so calling show twice leaves the
    // first one without a reference.
    ScreenMuter screenMuter = (ScreenMuter)GameObject.Instantiate(PrefabLibrary.ActiveInstance.screenMuter);
    screenMuter.gameObject.transform.parent = PrefabLibrary.ActiveInstance.GuiParent;
    screenMuter.transform.localPosition = screenMuter.transform.position;
    activeInstance = screenMuter;
    screenMuter.gameObject.SetActive(true);
  }

  /// <summary>
  /// Tool function that destroys the ScreenMuter GameObject
  /// </summary>
  public static void hide() {
    // Expects show to have run before; with activeInstance null this call throws.
    activeInstance.gameObject.SetActive(false);

    Destroy(activeInstance.gameObject);
    // Cleared so that a later hide without a show fails instead of touching a destroyed object.
    activeInstance = null;
  }
}
