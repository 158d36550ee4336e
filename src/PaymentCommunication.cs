using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Hands a store receipt to the payment service at the session's payment URL. The jewels
/// themselves arrive later from the game server (ClientCmdPayment); this only delivers the
/// receipt and, once it is accepted, clears the receipt PaymentController keeps for resending.
/// </summary>
public class PaymentCommunication : MonoBehaviour
{
	private static PaymentCommunication activeInstance;
	public static PaymentCommunication ActiveInstance
	{
		get { return activeInstance; }
	}

	private void Awake()
	{
		activeInstance = this;
	}

	/// <summary>
	/// Posts the purchase as a form to Session.GetPaymentUrl(). Any failure (no payment URL in this
	/// session, a network or HTTP error) leaves the receipt pending, and PaymentController sends it
	/// again later; only an accepted receipt is deleted. Runs as a coroutine of the caller.
	/// </summary>
	public IEnumerator PaymentRequest(int userId, int gameId, string country, int server, int payArtId, string itemId, string receipt)
	{
		string url = Session.GetPaymentUrl();
		Uri uri;
		// The session reports "unknown" until it is told a payment URL; only web addresses are used.
		if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
		{
			Debug.LogWarning("There is no payment URL in this session (\"" + url + "\")! Keeping the receipt for item " + itemId + " pending.");
			yield break;
		}

		WWWForm form = new WWWForm();
		form.AddField("userId", userId);
		form.AddField("gameId", gameId);
		form.AddField("country", country);
		form.AddField("server", server);
		form.AddField("payArtId", payArtId);
		form.AddField("itemId", itemId);
		form.AddField("receipt", receipt);

		WWW request = new WWW(url, form);

		yield return request;

		if (!string.IsNullOrEmpty(request.error))
		{
			Debug.LogWarning("The payment request for item " + itemId + " failed (" + request.error + ")! Keeping the receipt pending.");
			yield break;
		}

		Debug.Log("The payment service has accepted the receipt for item " + itemId + ".");
		PaymentController.ActiveInstance.DeletePending();
	}
}
