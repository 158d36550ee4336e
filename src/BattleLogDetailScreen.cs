/*
 * Pop-up detail view for one battle-log entry. OnEnable pops and registers the window, wires the
 * buttons and sets their labels; SetUp, called by BattleLogCard right after instantiation, fills
 * the view. The view depends on whether the player was the attacker or the defender and on who
 * won, with extra loot figures for protected defences. Revenge and replay both load the attacker
 * into GameState.OpponentState and queue a server command. They then close this window and the
 * battle log screen.
 */
using System;
using UnityEngine;
using UnityBSONClient;

public class BattleLogDetailScreen : MonoBehaviour 
{
    public tk2dUIItem backGround;
    public tk2dTextMesh eventText;
    public tk2dTextMesh percentageText;
    public tk2dTextMesh timeText;
    public tk2dTextMesh enemyNameText;
    public tk2dTextMesh skullsAmountText;
    public tk2dTextMesh goldAmountText;
    public tk2dTextMesh chickenAmountText;
    public tk2dTextMesh lossText;
    public tk2dTextMesh workersAmountText;
    public tk2dTextMesh replayButtonText;
    public tk2dTextMesh attackButtonText;
    public tk2dUIItem revengeButton;
    public tk2dUIItem replayButton;
    public tk2dSprite skull1;
    public tk2dSprite skull2;
    public tk2dSprite skull3;
    public tk2dSprite pirateWon;
    public tk2dSprite pirateLost;
    public tk2dSprite coloredBg;
    public tk2dUIItem closeButton;

    [Header("Protection")]
    public GameObject protectShield;
    public tk2dTextMesh protectLabel;
	public tk2dTextMesh protectGold;
	public tk2dTextMesh protectChicken;

    private BattleLogEntry entry;

	void Start () 
    {	
	   
	}
	
  
    private void OnEnable() 
    {   
        backGround.OnClick += OnCloseBtnClicked;
        
        WindowPopper  popper = base.gameObject.GetComponent<WindowPopper>();

		if(popper != null)
		{
			popper.PopWindow(base.gameObject);
		}
      
        WindowManager.openWin(gameObject, false);
        revengeButton.OnClick += OnRevengeBtnClicked;
        replayButton.OnClick += OnReplayButtonClicked;
        closeButton.OnClick += OnCloseBtnClicked;

        attackButtonText.text = LocalizationDB.GetStringForID(81);
        replayButtonText.text = LocalizationDB.GetStringForID(328);

        

    }

    private void OnDisable()
    {
        backGround.OnClick -= OnCloseBtnClicked;
        revengeButton.OnClick -= OnRevengeBtnClicked;
        replayButton.OnClick -= OnReplayButtonClicked;
        closeButton.OnClick -= OnCloseBtnClicked;
    }

    private void OnRevengeBtnClicked()
    {
        Debug.Log("OnRevengeBtnClicked");
        UserState opponentState = GameState.OpponentState;
        opponentState.Clear();
        // The opponent is always the entry's attacker, overwriting any previous opponent data
        // after Clear.
        opponentState.UserID = entry.AttackerUserID;
	  	opponentState.Name = entry.AttackerName;
	  	opponentState.Skulls = entry.AttackerSkulls;
        opponentState.ExperiencePoints = entry.AttackerExperience;

        // Set a pointer to the snapshot to use for this battle
		IslandTemplate islandTemplate = TemplateDB.GetIslandTemplates()[entry.IslandID-1];
		GameState.SetOpponentSnapshotID(entry.SnapshotID, islandTemplate.Ring);
        CommandQueue.PushToServer(new ServerCmdIslandVisit(true, entry.SnapshotID, entry.AttackerUserID, -1, -1, entry.IslandID));
        // This window is closed before the battle log screen, whose instance is looked up only if
        // it still exists.
        OnCloseBtnClicked();
        if (BattleLogScreen.ActiveInstance != null)
        {
            BattleLogScreen.ActiveInstance.CloseWindow();
        }
    }

	private void OnReplayButtonClicked()
	{
        // Replay is ignored unless the game is in build, explore or visit mode.
        if (GameState.ActiveMode != GameState.BUILDMODE && GameState.ActiveMode != GameState.EXPLOREMODE && GameState.ActiveMode != GameState.VISITMODE)
        {
            Debug.Log("OnReplayButtonClicked NOT");
            return;
        }

		Debug.Log("OnReplayButtonClicked");
		UserState opponentState = GameState.OpponentState;
		opponentState.Clear();
		opponentState.UserID = entry.AttackerUserID;
		opponentState.Name = entry.AttackerName;
		opponentState.Skulls = entry.AttackerSkulls;
		opponentState.ExperiencePoints = entry.AttackerExperience;
		
		// Send replay request
		CommandQueue.PushToServer(new ServerCmdIslandAttackReplay(entry.BattleID));
		OnCloseBtnClicked();
		if (BattleLogScreen.ActiveInstance != null)
		{
			BattleLogScreen.ActiveInstance.CloseWindow();
		}
	}

    public void SetUp(BattleLogEntry entry, bool islandStolen)
    {
        this.entry = entry;

        // This flag picks between the defender layout (revenge, replay and protection) and the
        // attacker layout (replay and revenge hidden).
        bool weWhereAttacker = entry.AttackerUserID == GameState.PlayerState.UserID;

        // The shield is hidden by default and shown only for a protected defence loss below.
        protectShield.gameObject.SetActive(false);

        if (!weWhereAttacker)
        {
            enemyNameText.text = LocalizationDB.GetStringForID(96) + ": " + entry.AttackerName;

            if (entry.AttackerUserID == entry.WinnerUserID)
            {
                lossText.text = LocalizationDB.GetStringForID(153);
                pirateLost.gameObject.SetActive(true);
                // A defence loss colours the six stat texts red through setColors; a defence win
                // uses green.
                setColors(true);

                if (islandStolen)
                {
                    // Revenge is offered only when the attacker also took the island.
                    revengeButton.gameObject.SetActive(true);
                    eventText.text = LocalizationDB.GetStringForID(91);
                }
                else
                {
                    revengeButton.gameObject.SetActive(false);
                    eventText.text = LocalizationDB.GetStringForID(93);
                }

                if (entry.IsProtected)
                {
                    protectLabel.text = LocalizationDB.GetStringForID(333)+":";
                    coloredBg.color = PrefabLibrary.ActiveInstance.ColorBgShielded;
                    protectShield.gameObject.SetActive(true);
                    // The shown figure is the loot times (base - protected) / protected. For
                    // example, 0.3 and 0.2 give 0.5, so 1000 looted gold shows 500.
                    float gainPercentage = (GameConfiguration.LootBasePercentage - GameConfiguration.LootProtectedPercentage) / GameConfiguration.LootProtectedPercentage;
					protectGold.text = ((float)entry.LootedGold * gainPercentage).ToString();
					protectChicken.text = ((float)entry.LootedChicken * gainPercentage).ToString();
					// Both buttons move to x 0.885 to make room for the shield panel, keeping
					// their y and z.
					revengeButton.transform.localPosition = new Vector3(0.885f, revengeButton.transform.localPosition.y, revengeButton.transform.localPosition.z);
					replayButton.transform.localPosition = new Vector3(0.885f, replayButton.transform.localPosition.y, replayButton.transform.localPosition.z);

                }

            }
            else
            {
                lossText.text = LocalizationDB.GetStringForID(300);
                pirateWon.gameObject.SetActive(true);
                coloredBg.color = PrefabLibrary.ActiveInstance.ColorTextGreen;
                eventText.text = LocalizationDB.GetStringForID(92);
                revengeButton.gameObject.SetActive(false);
                // A successful defence shows a fixed skull amount of 3 rather than a value from
                // the entry.
                skullsAmountText.text = "3";
                setColors(false);
                
            }
        }
        else
        {
            replayButton.gameObject.SetActive(false);
            enemyNameText.text = LocalizationDB.GetStringForID(299) + ": " + entry.DefenderName;
            revengeButton.gameObject.SetActive(false);

			if (entry.AttackerUserID != entry.WinnerUserID)
			{
				lossText.text = LocalizationDB.GetStringForID(300);
				pirateLost.gameObject.SetActive(true);
				setColors(true);
				eventText.text = LocalizationDB.GetStringForID(298);
			}
			else
			{
				lossText.text = LocalizationDB.GetStringForID(300);
				skullsAmountText.text = entry.LootedSkulls.ToString();
				pirateWon.gameObject.SetActive(true);
				setColors(false);
				eventText.text = LocalizationDB.GetStringForID(297);
                coloredBg.color = PrefabLibrary.ActiveInstance.ColorTextGreen;
            }
        }

        // Skull icons, damage, loot, workers and time are set after both branches, so they show
        // for every entry; WinStatus 2 shows two skulls.
        skull1.gameObject.SetActive(entry.WinStatus > 0);
        skull2.gameObject.SetActive(entry.WinStatus > 1);
        skull3.gameObject.SetActive(entry.WinStatus > 2);
        // AverageDamange is joined as it is, followed by "% " and the localized suffix.
        percentageText.text = entry.AverageDamange + "% " + LocalizationDB.GetStringForID(85);
        goldAmountText.text = entry.LootedGold.ToString();
        chickenAmountText.text = entry.LootedChicken.ToString();
        workersAmountText.text = entry.LootedWorkers.ToString();
        timeText.text = LocalizationDB.GetStringForID(95).Replace("[TIME]", MasterTimer.GetDescriptiveTimeString((int)entry.SecondsAgo));
        


    }

    private void setColors(bool isRed)
    {
        // Green is the default; only isRed switches the six stat texts to red, and the icons are
        // untouched.
        Color tmp = PrefabLibrary.ActiveInstance.ColorTextGreen;
        if (isRed)
        {
            tmp = PrefabLibrary.ActiveInstance.ColorTextRed;
        }

        eventText.color = tmp;
        percentageText.color = tmp;

        skullsAmountText.color = tmp;
        goldAmountText.color = tmp;
        chickenAmountText.color = tmp;
        workersAmountText.color = tmp;
    }

    public void Close()
    {
        // Destroys without telling WindowManager; OnCloseBtnClicked does both.
        Destroy(this.gameObject);
    }

    private void OnCloseBtnClicked()
    {
        WindowManager.closeWin(this.gameObject, false);
        Destroy(this.gameObject);
    }
}
