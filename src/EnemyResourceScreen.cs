/*
 * Shows the opponent's name, level and skulls and counts down the loot still available in the
 * running battle. OnEnable fills the text from GameState and BattleManager.ActiveInstance and
 * slides the panel in with a HOTween tween. LateUpdate then overwrites the loot texts and progress
 * bars every frame from the same BattleManager, so the max values written in OnEnable are only
 * seen until the first LateUpdate.
 */
using UnityEngine;
using Holoville.HOTween;

public class EnemyResourceScreen: MonoBehaviour
{
	public tk2dTextMesh nameText;
	public tk2dTextMesh levelText;
	public tk2dTextMesh skullsText;
	public tk2dTextMesh goldText;
	public tk2dTextMesh chickenText;
	public tk2dTextMesh jewelsText;
	public tk2dUIProgressBar goldProgress;
	public tk2dUIProgressBar chickenProgress;


	public GameObject lowerStats;

	// Animation vars
	private Vector3 tweenFinalpos;
	/// <summary>
	/// Captured once in Awake: the tween ends at the Awake-time local position and starts one unit
	/// to its right on x.
	/// </summary>
	private Vector3 tweenStartpos;	

	private void Awake()
	{
		tweenFinalpos = gameObject.transform.localPosition;
		tweenStartpos = new Vector3(tweenFinalpos.x + 1,tweenFinalpos.y, tweenFinalpos.z);
	}
	
	private void OnEnable()
	{
		// The lower stats block is hidden only in replay mode.
		lowerStats.SetActive(GameState.ActiveMode != GameState.REPLAYMODE);

        UserState user = GameState.OpponentState;

        nameText.text = Tutorial.getTutorialNpcName(user.Name);
		levelText.text = user.Level.ToString();
		skullsText.text = HumanReadable.StringOfInt(user.Skulls);
		goldText.text = HumanReadable.StringOfInt(BattleManager.ActiveInstance.BattleMaxGold);
		chickenText.text = HumanReadable.StringOfInt(BattleManager.ActiveInstance.BattleMaxChicken);
		jewelsText.text = HumanReadable.StringOfInt(BattleManager.ActiveInstance.BattleMaxJewels);

		// Bars start empty; LateUpdate sets their real ratio on the next frame.
		goldProgress.Value = 0;
		chickenProgress.Value = 0;
		
		// Animate in
		gameObject.transform.localPosition = tweenStartpos;
		HOTween.To(gameObject.transform, 0.5f, new TweenParms().Prop("localPosition", tweenFinalpos, false).Ease(EaseType.EaseInOutExpo));
		
		Debug.Log("lootjewels max "+BattleManager.ActiveInstance.BattleMaxJewels);
	}

	private void OnDisable()
	{

	}

	
	private void LateUpdate()
	{
		float diffChicken = 0;
		float diffChickenRatio = 0;
		float diffGold = 0;
		float diffGoldRatio = 0;
		int diffJewels = 0;
		
		int battleChickenMax = BattleManager.ActiveInstance.BattleMaxChicken;
		int battleChicken = BattleManager.ActiveInstance.BattleChicken;
		int battleGoldMax = BattleManager.ActiveInstance.BattleMaxGold;
		int battleGold = BattleManager.ActiveInstance.BattleGold;
		int battleJewelsMax = BattleManager.ActiveInstance.BattleMaxJewels;
		int battleJewels = BattleManager.ActiveInstance.BattleJewels;
		
		// Each resource is computed only when max is positive, the current value is non-negative
		// and still below max; otherwise its amount and ratio stay 0. Example: max gold 1000,
		// BattleGold 250 gives diffGold 750 and a bar at 0.75.
		if(battleChickenMax > 0 && battleChicken >=0 && battleChickenMax > battleChicken)
		{
			diffChicken = (battleChickenMax - battleChicken);
			// diffChicken is a float, so this is float division; with ints the ratio would
			// truncate to 0 for every value below max.
			diffChickenRatio = diffChicken/battleChickenMax;
		}
		if(battleGoldMax > 0 && battleGold >=0 && battleGoldMax > battleGold)
		{	
			diffGold = (battleGoldMax - battleGold);
			diffGoldRatio = diffGold/battleGoldMax;
		}
		if(battleJewelsMax > 0 && battleJewels >=0 && battleJewelsMax > battleJewels)
		{	
			diffJewels = (battleJewelsMax - battleJewels);
		}
				
		chickenProgress.Value = diffChickenRatio;
		goldProgress.Value = diffGoldRatio;
		
		chickenText.text = HumanReadable.StringOfInt((int)diffChicken);
		goldText.text = HumanReadable.StringOfInt((int)diffGold);
		goldText.text = HumanReadable.StringOfInt((int)diffGold);
		// Jewels have no progress bar and are shown with plain ToString rather than HumanReadable.
		jewelsText.text = diffJewels.ToString();
	}

	
	
}
