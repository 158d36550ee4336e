/*
 * Keeps a static count and list of open windows. Opening a window disables BuildModeUI in build
 * mode and hides the settings button; closing the last one re-enables both. Initialize resets the
 * count and list.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowManager {
	public static int numOpenWindows = 0;

	static List<GameObject> winList = new List<GameObject> ();

	public static void Initialize() {
		winList.Clear ();
		numOpenWindows = 0;
	}



	public static void openWin(GameObject win, bool keepBuildmodState = false) {
		numOpenWindows++;
		winList.Add (win);

		if (GameState.ActiveMode == GameState.BUILDMODE && !keepBuildmodState) {
			BuildModeUI.ActiveInstance.SetEnabled (false);
		}

		SoundHelper.playUiSound ("buttonclick");

		IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive (false);
		ChatScreen.ActiveInstance.close (false);
	}

	public static void closeWin(GameObject win, bool keepBuildmodState = false) {
		// The count is checked before the decrement, so this branch runs for the window that
		// brings it to zero; the clamp below keeps unmatched closes from making the count
		// negative.
		if (numOpenWindows == 1) {
			if (GameState.ActiveMode == GameState.BUILDMODE && BuildModeUI.ActiveInstance != null && !keepBuildmodState) {
				BuildModeUI.ActiveInstance.SetEnabled (true);
			}
			if (IngameUi.ActiveInstance != null) {
				IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive (true);
			}
		}
		winList.Remove (win);
		numOpenWindows--;
		numOpenWindows = Mathf.Max (0, numOpenWindows);

		SoundHelper.playUiSound ("buttonclick_close");
	}

	public static void closeAllWindows() {
		// Iterates over a copy because Close handlers may call closeWin, which removes entries
		// from winList while it is being enumerated.
		foreach( var win in winList.ToArray()) {
			win.BroadcastMessage("Close",SendMessageOptions.DontRequireReceiver);
		}
		winList.Clear();
		numOpenWindows = 0;
		IngameUi.ActiveInstance.settingsBtn.gameObject.SetActive (true);
	}

}
