/*
 * Shows a countdown text and progress bar over a target game object, with a build or upgrade icon
 * picked by mode. Mode 1 shows the build icon and mode 2 the upgrade icon. Any other value leaves
 * both icons unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(Follow3dObject))]
public class ContextTimerAgentUpgrade : MonoBehaviour
{
	public const int BUILDINGCONSTRUCT = 1;

	public const int BUILDINGUPGRADE = 2;

	public const int AGENTTRAIN = 1;

	public const int AGENTUPGRADE = 2;

	public tk2dTextMesh timerText;

	public tk2dUIProgressBar progressBar;

	public tk2dSprite iconBuild;

	public tk2dSprite iconUpgrade;

	private void Start()
	{
	}

	public void SetUpContext(GameObject target, int mode)
	{
		base.gameObject.GetComponent<Follow3dObject>().Target = target;
		switch (mode)
		{
		case 1:
			iconBuild.gameObject.SetActive(true);
			iconUpgrade.gameObject.SetActive(false);
			break;
		case 2:
			iconBuild.gameObject.SetActive(false);
			iconUpgrade.gameObject.SetActive(true);
			break;
		}
	}

	public void UpdateTimer(int remainingSeconds, int totalSeconds)
	{
		timerText.text = MasterTimer.GetDescriptiveTimeString(remainingSeconds);
		// Elapsed share of the total. For example, 60 seconds total with 15 left gives 0.75.
		progressBar.Value = (float)(totalSeconds - remainingSeconds) / (float)totalSeconds;
	}
}
