/*
 * Fills one card in the achievements list from an achievement entry: title, description, progress,
 * three reward chests, and the jewel reward. A claim button hands the entry to
 * Achievements.ClaimLoot.
 */
using UnityEngine;

public class AchievementCard : MonoBehaviour
{
	public tk2dTextMesh titleText;
	public tk2dTextMesh descText;
	public tk2dTextMesh progressText;
	public tk2dTextMesh amountText;
	public tk2dTextMesh locaRewardText;
	public tk2dTextMesh claimText;
	public tk2dUIItem claimButton;
	public AchievementChest chest1;
	public AchievementChest chest2;
	public AchievementChest chest3;

	public tk2dSlicedSprite claimbuttonBg;
	public tk2dSprite doneGorilla;

	public Color colGrey;
	public Color colOrange;
	public tk2dUIProgressBar progressBar;

	Achievements.Entry achievement;


	private void Awake() {
		
	}

	private void OnEnable() {
		claimButton.OnClick += OnClaimBtnClicked;
	}

	private void OnDisable() {
		claimButton.OnClick -= OnClaimBtnClicked;
	}

	/// <summary>
	/// The stages are checked in order 0, 1, 2, and the first whose state is 1 makes the card
	/// claimable. It then fills the bar by using the next stage's minimum as both current and max.
	/// For example, states {2,1,0} select stage 1, so current and max both become StageMinValues[2]
	/// and the bar shows 1.0.
	/// </summary>
	public void SetUp(Achievements.Entry achievement) {
		this.achievement = achievement;

		claimText.text = LocalizationDB.GetStringForID(192);
		
		bool isClaimable = false;

		float currentValue = achievement.CurrentValue;
		float maxValue = achievement.MaxValue;

		chest1.setState(achievement.StageStates[0]);
		chest2.setState(achievement.StageStates[1]);
		chest3.setState(achievement.StageStates[2]);

		if (achievement.StageStates[0] == 1) {
			isClaimable = true;
			currentValue = achievement.StageMinValues[1];
			maxValue = currentValue;
		} else if (achievement.StageStates[1] == 1) {
			isClaimable = true;
			currentValue = achievement.StageMinValues[2];
			maxValue = currentValue;
		} else if (achievement.StageStates[2] == 1) {
			isClaimable = true;
			currentValue = achievement.StageMinValues[3];
			maxValue = currentValue;
		}

		titleText.text = achievement.Name;
		descText.text = achievement.Description;
		progressBar.Value = (currentValue/maxValue);
		progressText.text = HumanReadable.StringOfInt((int)currentValue) + "/" + HumanReadable.StringOfInt((int)maxValue);

		// Unless the last stage holds the claimed state, the reward shown is indexed by Stage
		// minus 1, so Stage must be at least 1. Only a claimable card gets its claim collider and
		// background enabled, with the bar hidden.
		if (achievement.StageStates[2] != (int)Achievements.CLAIMEDLOOT) {
			locaRewardText.text = LocalizationDB.GetStringForID(43);
			amountText.text = achievement.StageLootJewels[achievement.Stage-1].ToString();
			if (isClaimable) {
				claimButton.collider.enabled = true;
				claimbuttonBg.gameObject.SetActive(true);
				progressBar.gameObject.SetActive(false);
			}
		} else {
			locaRewardText.text = LocalizationDB.GetStringForID(43);
			amountText.gameObject.SetActive(false);
			locaRewardText.gameObject.SetActive(false);
			claimButton.gameObject.SetActive(false);
			progressBar.gameObject.SetActive(false);
			doneGorilla.gameObject.SetActive(true);
		}
	}

	private void OnClaimBtnClicked() {
		Achievements.ClaimLoot(achievement);
	}
}
