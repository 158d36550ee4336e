using UnityEngine;

/// <summary>
/// Battle HUD: the time left on its label, counting down while started, and the share of the base
/// destroyed so far.
/// </summary>
public class BattleTimer : MonoBehaviour
{
	public tk2dTextMesh timerText;

	public tk2dUIProgressBar destructionProgressBar;

	public tk2dTextMesh destructionText;

	/// <summary>
	/// Seconds left; kept as a float so frames shorter than a second add up.
	/// </summary>
	private float remainingSeconds = 0.0f;

	/// <summary>
	/// Whole seconds last written to the label, so the text changes only once a second.
	/// </summary>
	private int displayedSeconds = -1;

	private bool counting = false;

	/// <summary>
	/// The time left, which ends the battle at zero.
	/// </summary>
	public float RemainingSeconds
	{
		get { return remainingSeconds; }
	}

	private static BattleTimer activeInstance;
	public static BattleTimer ActiveInstance
	{
		get { return activeInstance; }
	}

	private void Awake()
	{
		activeInstance = this;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Hiding also pauses a running countdown, since Update does not run on an inactive object.
	/// </summary>
	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows a time: a stopped counter keeps it, e.g. the battle length while scouting; a running one
	/// counts on from it, e.g. the battle's length as the server granted it.
	/// </summary>
	public void DisplayCounter(int seconds)
	{
		remainingSeconds = Mathf.Max(seconds, 0);
		displayedSeconds = -1;
		UpdateLabel();
	}

	/// <summary>
	/// Shows the time and counts it down in game time, so a replay played faster counts faster.
	/// The count stops at zero; ending the battle is up to the battle UI.
	/// </summary>
	public void StartCounter(int seconds)
	{
		DisplayCounter(seconds);
		counting = true;
	}

	/// <summary>
	/// Freezes the label at the time left.
	/// </summary>
	public void StopCounter()
	{
		counting = false;
	}

	/// <summary>
	/// percDestroyed runs from 0 to 1; 0.456 shows 46 %.
	/// </summary>
	public void UpdateDestructionProgress(float percDestroyed)
	{
		float value = Mathf.Clamp01(percDestroyed);
		destructionProgressBar.Value = value;
		destructionText.text = Mathf.RoundToInt(value * 100.0f) + " %";
	}

	private void Update()
	{
		if (!counting)
		{
			return;
		}

		remainingSeconds -= Time.deltaTime;
		if (remainingSeconds <= 0.0f)
		{
			remainingSeconds = 0.0f;
			counting = false;
		}
		UpdateLabel();
	}

	private void UpdateLabel()
	{
		// Rounded up, so the label reads 1 until the last second has fully run out.
		int seconds = Mathf.CeilToInt(remainingSeconds);
		if (seconds == displayedSeconds)
		{
			return;
		}
		displayedSeconds = seconds;
		timerText.text = MasterTimer.GetDescriptiveTimeString(seconds);
	}
}
