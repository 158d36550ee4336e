/*
 * After each frame's updates, pumps the command queue. When the connection is reported lost, it
 * stops pumping and tells the in-game UI, then after 3 seconds requests automatic login and
 * reloads the loader scene.
 */
using System.Collections;
using UnityEngine;
using UnityBSONClient;

public class NetworkUpdater : MonoBehaviour {
    private bool restarting = false;

    private void LateUpdate() {
        if (restarting)
            return;
        
        CommandQueue.Execute();
        
        if (NetworkConnection.IsLost()) {
            restarting = true;
            
            string msg = "The connection to the server has been lost. Please login again.";
            
            if (IngameUi.ActiveInstance != null)
                IngameUi.ActiveInstance.signalGameRestart();
            
            Debug.LogWarning(msg);
            StartCoroutine(RestartClient());
        }
    }

    private IEnumerator RestartClient() {
        yield return new WaitForSeconds(3.0f);
        LoginScreen.DoAutomaticLogin();
        Application.LoadLevel("loader");
    }
    
    /// <summary>
    /// Sends a logout on quit if the connection is still open.
    /// </summary>
    private void OnApplicationQuit() {
        Debug.Log("Quitting application");
        NetworkConnection.Disconnect();
    }
}
