using System;
using UnityEngine;

/// <summary>
/// Platform-independent session tracking and handling.
/// </summary>
public class Session : MonoBehaviour {
    // Session ID
    private static string id;

    // The logout redirection URLs that we are told of if existing.
    private static string logoutUrl = "unknown";
    private static string paymentUrl = "unknown";

    // Chain loading barrier
    private static bool waiting;

    /// <summary>
    /// Allows the code to get the session ID.
    /// </summary>
    /// <returns>The session ID.</returns>
    public static string GetID() {
        // Null until RequestID has run.
        return id;
    }

    /// <summary>
    /// Async to check if an browser-based logout URL is available, does nothing otherwise.
    /// </summary>
    public static void LogoutBrowser() {
        // The callback is registered before the request is sent, so it is in place when the
        // response is processed.
        CommandProcessor.RegisterCallback(typeof(UnityBSONClient.ClientCmdLogoutUrl), BrowserLogoutCallback, null);
        CommandQueue.PushToServer(new UnityBSONClient.ServerCmdLogoutUrl());
    }

    /// <summary>
    /// Opens up browser for automated logout from the platform if available.
    /// </summary>
    /// <param name="command">Command to process.</param>
    /// <param name="parameter">Outside data reference holder.</param>
    private static void BrowserLogoutCallback(UnityBSONClient.IClientCmd command, UnityEngine.Object parameter) {
        UnityBSONClient.ClientCmdLogoutUrl response = (UnityBSONClient.ClientCmdLogoutUrl)command;
        // Only null is rejected; an empty string is still passed to OpenURL.
        if (response.logoutUrl != null) {
            Application.OpenURL(response.logoutUrl);
        }
        else {
            Debug.LogError("empty logouturl returned");
        }
    }

    /// <summary>
    /// Allows the code to get a payment provider redirection URL.
    /// </summary>
    /// <returns>The complete payment URL.</returns>
    public static string GetPaymentUrl() {
        // "unknown" only until RequestID, which the login screen calls at the start, assigns paymentUrl.
        return paymentUrl;
    }

    /// <summary>
    /// Gets a new session ID if designed to do so, nullifies or omits the ID otherwise.
    /// </summary>
    public static void RequestID() {
        // Barrier for those who forget to use it.
        if (waiting == true) {
            Debug.LogWarning("Another session ID request already exists! Ignoring.");
            return;
        }

        // We do not support this. Clearly.
        Debug.LogWarning("There is no proper session support for the current build target!");
        // Without session support the ID becomes a fixed placeholder, so GetID stops returning
        // null once RequestID has run.
        id = "no session";
        // The payment service is a web service of the portal, at the portal host of the settings.
        paymentUrl = LoginScreen.GetMobilePortalHost() + "payment";
        waiting = false;
    }
}
