/*
 * Shows one countdown, as text and a progress bar, over a game object that the required
 * Follow3dObject component tracks. SetUpContext picks which bar and text to use from a mode code.
 * UpdateTimer then writes time left and progress into that pair, so SetUpContext must be called
 * before it.
 */
using UnityEngine;

[RequireComponent(typeof(Follow3dObject))]
public class ContextTimer : MonoBehaviour
{
	public const int BUILDINGRAISE = 1;

	public const int BUILDINGUPGRADE = 2;

	public const int AGENTHIRE = 3;

	public const int AGENTUPGRADE = 4;

	public tk2dTextMesh timerTextBuild;

	public tk2dTextMesh timerTextUpgrade;

	public tk2dTextMesh timerTextAgentHire;

	public tk2dTextMesh timerTextAgentUpgrade;

	public tk2dUIProgressBar progressBarBuild;

	public tk2dUIProgressBar progressBarUpgrade;

	public tk2dUIProgressBar progressBarAgentHire;

	public tk2dUIProgressBar progressBarAgentUpgrade;

	private tk2dUIProgressBar progressBarCurrent;

	private tk2dTextMesh progressTextCurrent;

	public void SetUpContext(GameObject target, int mode)
	{
		base.gameObject.GetComponent<Follow3dObject>().Target = target;
		progressBarBuild.gameObject.SetActive(false);
		progressBarUpgrade.gameObject.SetActive(false);
		// Modes 1 and 2 switch the build and upgrade bars against each other. Modes 3 and 4 only
		// select their own pair and turn nothing else off. Any other value keeps the pair chosen
		// by an earlier call.
		switch (mode)
		{
		case 1:
			progressBarCurrent = progressBarBuild;
			progressTextCurrent = timerTextBuild;
			progressBarBuild.gameObject.SetActive(true);
			progressBarUpgrade.gameObject.SetActive(false);
			break;
		case 2:
			progressBarCurrent = progressBarUpgrade;
			progressTextCurrent = timerTextUpgrade;
			progressBarBuild.gameObject.SetActive(false);
			progressBarUpgrade.gameObject.SetActive(true);
			break;
		case 3:
			progressBarCurrent = progressBarAgentHire;
			progressTextCurrent = timerTextAgentHire;
			break;
		case 4:
			progressBarCurrent = progressBarAgentUpgrade;
			progressTextCurrent = timerTextAgentUpgrade;
			break;
		}
		progressBarCurrent.gameObject.SetActive(true);
	}

	public void UpdateTimer(int remainingSeconds, int totalSeconds)
	{
		progressTextCurrent.text = MasterTimer.GetDescriptiveTimeString(remainingSeconds);
		// Fraction of time elapsed. For example, a total of 100 and 25 remaining gives 0.75. A
		// zero total is a float division and throws no exception.
		progressBarCurrent.Value = (float)(totalSeconds - remainingSeconds) / (float)totalSeconds;
	}
}
