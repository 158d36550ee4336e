using UnityEngine;

public class PaymentController : MonoBehaviour
{
	public static readonly bool DebugMode = false;
	private const float ResendPeriod = 600f; // 10 minutes
	private static PaymentController activeInstance;
	/// <summary>
	/// Starts at 10 seconds, so a receipt still stored from an earlier session is resent about 10
	/// seconds after this component starts updating.
	/// </summary>
	private float resendTimer = 10f;
	private static string country;
	private static int gameId;
	private static int server;
	private static int userId;
	private static PurchasableItem[] items;

	public static PaymentController ActiveInstance
	{
		get
		{
			return PaymentController.activeInstance;
		}
	}

	/// <summary>
	/// Returns 71 in the editor or on Android and 64 on every other platform; the value is passed
	/// with each payment request.
	/// </summary>
	public int PayArtId
	{
		get
		{
			if (Application.isEditor)
			{
				return 71;
			}
			if (Application.platform == RuntimePlatform.Android)
			{
				return 71;
			}
			return 64;
		}
	}

	public void DeletePending()
	{
		PlayerPrefs.DeleteKey("MB_PendingPayment");
		PlayerPrefs.DeleteKey("MB_PendingPaymentId");
		// Setting a negative value stops the countdown, because Update only counts down while the
		// timer is positive.
		this.resendTimer = -10f;
	}

	public void Purchase(string packetId)
	{
		// Only one payment can be pending at a time, so a new purchase is ignored until
		// DeletePending clears the stored receipt.
		if (!PlayerPrefs.HasKey("MB_PendingPayment"))
		{
			ScreenMuter.show();
			Unibiller.initiatePurchase(packetId, string.Empty);
		}
	}

	public static void Initialize()
	{
		PaymentController.gameId = 67;
		PaymentController.country = GameConfiguration.Language;
		PaymentController.server = GameState.PlayerState.ServerRef;
		PaymentController.userId = GameState.PlayerState.UserID;
		// Requires Awake to have set activeInstance first; without it this call throws a null
		// reference.
		PaymentController.activeInstance.SetUpUnibill();
	}

	public static PurchasableItem[] Items
	{
		get
		{
			return PaymentController.items;
		}
	}

	public static bool BlacklistChecked
	{
		// Only code in this class can read the flag, while any caller can set it.
		private get;
		set;
	}

	private void SetUpUnibill()
	{
		Debug.Log("SetUpUnibill");
		PaymentController.BlacklistChecked = false;
		Unibiller.onBillerReady += this.OnInit;
		Unibiller.onPurchaseCompleteEvent += this.OnPurchased;
		Unibiller.onPurchaseFailed += this.OnFailed;
		Unibiller.onPurchaseCancelled += this.OnCancelled;
		Unibiller.Initialise(null);
	}

	private void OnCancelled(PurchasableItem item)
	{
		Debug.Log("OnCancelled " + item.Id);
		ScreenMuter.hide();
		OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(358), OnscreenMessages.ActiveInstance.alertColor, true);
	}

	/// <summary>
	/// Removes the handlers from the static Unibiller events so they don't call into a destroyed
	/// component.
	/// </summary>
	private void OnDestroy()
	{
		Unibiller.onBillerReady -= this.OnInit;
		Unibiller.onPurchaseCompleteEvent -= this.OnPurchased;
		Unibiller.onPurchaseFailed -= this.OnFailed;
		Unibiller.onPurchaseCancelled -= this.OnCancelled;
	}

	private void OnFailed(PurchasableItem item)
	{
		Debug.Log("OnFailed " + item.Id);
		ScreenMuter.hide();
		OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(359), OnscreenMessages.ActiveInstance.alertColor, true);
	}

	private void OnInit(UnibillState state)
	{
		Debug.Log("OnInit " + state);
		if (state == UnibillState.SUCCESS)
		{
			PaymentController.items = Unibiller.AllPurchasableItems;
		}
		else
		{
			// An empty array instead of null keeps Items safe to iterate after a failed init.
			PaymentController.items = new PurchasableItem[0];
			OnscreenMessages.ActiveInstance.Enqueue(LocalizationDB.GetStringForID(360), OnscreenMessages.ActiveInstance.alertColor, true);
		}
	}

	private void OnPurchased(PurchaseEvent e)
	{
		Debug.Log("OnPurchased " + e.PurchasedItem.Id);
		ScreenMuter.hide();
		// The receipt is stored before the request is sent, so Update can resend it if the request
		// doesn't lead to DeletePending.
		PlayerPrefs.SetString("MB_PendingPayment", e.Receipt);
		PlayerPrefs.SetString("MB_PendingPaymentId", e.PurchasedItem.LocalId);
		this.resendTimer = 600f;
		base.StartCoroutine(PaymentCommunication.ActiveInstance.PaymentRequest(PaymentController.userId, PaymentController.gameId, PaymentController.country, PaymentController.server, this.PayArtId, e.PurchasedItem.LocalId, e.Receipt));
	}

	private void Awake()
	{
		PaymentController.activeInstance = this;
	}

	private void Update()
	{
		// For example, at 0.5 seconds per frame a timer of 10 reaches 0 after 20 frames: with a
		// stored receipt it resends and restarts at 600, otherwise it stays at or below 0 and
		// counting stops.
		if (this.resendTimer > 0f)
		{
			this.resendTimer -= Time.deltaTime;
			if (this.resendTimer <= 0f && PlayerPrefs.HasKey("MB_PendingPayment"))
			{
				this.resendTimer = 600f;
				base.StartCoroutine(PaymentCommunication.ActiveInstance.PaymentRequest(PaymentController.userId, PaymentController.gameId, PaymentController.country, PaymentController.server, this.PayArtId, PlayerPrefs.GetString("MB_PendingPaymentId", string.Empty), PlayerPrefs.GetString("MB_PendingPayment", string.Empty)));
			}
		}
	}
}
