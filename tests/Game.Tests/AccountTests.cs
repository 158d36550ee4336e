using System.Linq;
using System.Net.Sockets;
using MongoDB.Bson;
using UnityEngine;
using Xunit;

/// <summary>
/// The account and meta jobs from the program's start against the server stand-in: the name change,
/// the options, the portal account, logout, the news, achievements, the jewel shop and the tutorial.
/// </summary>
public class AccountTests
{

	// The static data of data/: the Master Builder achievement, the building types (the palisade is
	// built at once; the tutorial builds the other four) and a free cell of the start island.
	private const int MasterBuilderID = 1;
	private const int PalisadeType = 6;
	private const int GoldMineType = 2;
	private const int RoasterType = 3;
	private const int TavernType = 16;
	private const int FoundryType = 22;
	private const int FreeCellX = 2;
	private const int FreeCellZ = 30;

	[Fact]
	public void NameChangeRefusesAnInvalidNameAndRenames()
	{
		using (GameRun run = new GameRun())
		{
			// The third won battle of a player without a portal account opens the rename window.
			GameState.PlayerState.JakeLevel = 3;
			IngameUi.ActiveInstance.CheckMobilePlayerRenamePoint();
			NameChangeScreen screen = Window<NameChangeScreen>();
			screen.NewNameField.Text = "Bad name";
			screen.RenameButton.SimulateClick();
			Assert.Equal(LocalizationDB.GetStringForID(350).Replace("[CHAR]", " "), screen.invalidText.text);

			screen.NewNameField.Text = "Blackbeard";
			Assert.Equal(string.Empty, screen.invalidText.text);
			screen.RenameButton.SimulateClick();
			Assert.True(run.StepUntil(() => GameState.PlayerState.Name == "Blackbeard"));
			Assert.Equal("Blackbeard", IngameUi.ActiveInstance.nameText.text);
			Assert.Equal("Blackbeard", ValueStore.ReadString("user_name"));
			run.Step(2);
			Assert.Null(Window<NameChangeScreen>(false));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void OptionsSwitchSoundAndMusicSetTheThresholdAndCursorAndOpenTheLegalPages()
	{
		using (GameRun run = new GameRun())
		{
			Window<NewsScreen>().CloseButton.SimulateClick();
			IngameUi.ActiveInstance.settingsBtn.SimulateClick();
			OptionsScreen options = Window<OptionsScreen>();
			options.soundButton.SimulateClick();
			options.musicButton.SimulateClick();
			Assert.True(SoundManager.IsSFXMuted());
			Assert.True(SoundManager.IsMusicMuted());
			Assert.Equal(1, ValueStore.ReadInt("SoundSetting", 0));
			Assert.Equal(LocalizationDB.GetStringForID(89), options.MusicBtnText.text);
			options.soundButton.SimulateClick();
			Assert.False(SoundManager.IsSFXMuted());
			Assert.Equal(LocalizationDB.GetStringForID(86), options.soundBtnText.text);

			// The slider from 0 to 1 sets the threshold from 1 to the configured maximum.
			options.jewelConfirmSlider.Value = 1f;
			Assert.Equal(GameConfiguration.JewelConfirmMaxValue, GameSettings.ConfirmJewelSpendThreshold);
			options.jewelConfirmSlider.Value = 0f;
			Assert.Equal(1, GameSettings.ConfirmJewelSpendThreshold);
			Assert.Equal("1", options.jewelValueText.text);

			options.cursorCheck.switcher.SimulateClick();
			Assert.Equal(1, ValueStore.ReadInt("useDefaultCursor", 0));
			Assert.True(options.cursorCheck.checker.gameObject.activeSelf);

			options.infoAGBButton.SimulateClick();
			AGBScreen legal = Window<AGBScreen>();
			legal.privacyButton.SimulateClick();
			// The legal pages are on the language's own host.
			Assert.StartsWith("http://" + GameConfiguration.Language + ".", EngineHost.LastOpenedUrl);
			Assert.EndsWith("/mprivacy", EngineHost.LastOpenedUrl);
			legal.agbButton.SimulateClick();
			Assert.StartsWith("http://" + GameConfiguration.Language + ".", EngineHost.LastOpenedUrl);
			Assert.EndsWith("/terms", EngineHost.LastOpenedUrl);
			legal.closeBtn.SimulateClick();
			options.closeBtn.SimulateClick();

			// The confirm screens ask from the threshold up: at 1, finishing a construction now asks.
			UserState player = GameState.PlayerState;
			BuildingState mine = run.PlaceFromShop(GoldMineType, FreeCellX, FreeCellZ);
			Assert.True(run.StepUntil(() => mine.InstanceID > 0));
			ContextBuildings context = PrefabLibrary.ActiveInstance.ContextBuilding.GetComponent<ContextBuildings>();
			run.Click(context.ButtonForceFinish);
			ForceConfirmScreen confirm = Window<ForceConfirmScreen>();
			Assert.Equal(1, mine.Status);
			confirm.exitBtn.SimulateClick();

			// At the maximum the same spend goes through without asking.
			IngameUi.ActiveInstance.settingsBtn.SimulateClick();
			options = Window<OptionsScreen>();
			// Opening the options keeps the threshold.
			Assert.Equal(1, GameSettings.ConfirmJewelSpendThreshold);
			Assert.Equal("1", options.jewelValueText.text);
			options.jewelConfirmSlider.Value = 1f;
			options.closeBtn.SimulateClick();
			int jewels = player.Jewels;
			run.Tap(GameRun.CellCentre(FreeCellX, FreeCellZ, mine.Template.Size));
			run.Click(context.ButtonForceFinish);
			Assert.Null(Window<ForceConfirmScreen>(false));
			Assert.True(run.StepUntil(() => mine.Status == 0));
			Assert.True(player.Jewels < jewels);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void PortalAccountRegistersLogsInAndIsDeleted()
	{
		using (GameRun run = new GameRun())
		{
			Assert.True(GameState.PlayerState.PortalID < 1);
			MobilePortalScreen portal = OpenPortal();
			Assert.True(portal.RegisterTab.activeSelf);
			portal.RegisterNameField.Text = "Blackbeard";
			portal.RegisterPassField.Text = "secret";
			portal.RegisterEmailField.Text = "captain@example.org";
			portal.RegisterButton.SimulateClick();
			Assert.True(run.StepUntil(() => GameState.PlayerState.PortalID > 0));
			string name = GameState.PlayerState.Name;
			ConfirmScreen registered = Window<ConfirmScreen>();
			Assert.Equal(LocalizationDB.GetStringForID(369).Replace("[USERNAME]", name), registered.descTextMesh.text);
			registered.closeBtn.SimulateClick();
			portal.CloseButton.SimulateClick();

			// Logging in to the account this device is bound to keeps the player and closes the window.
			int portalId = GameState.PlayerState.PortalID;
			portal = OpenPortal();
			Assert.False(portal.RegisterTab.activeSelf);
			portal.LoginNameField.Text = "Blackbeard";
			portal.LoginButton.SimulateClick();
			Assert.True(GameRun.Shown(LocalizationDB.GetStringForID(346)));
			portal.LoginPassField.Text = "secret";
			portal.LoginButton.SimulateClick();
			Assert.True(run.StepUntil(() => ScreenMuter.ActiveInstance == null));
			// The good login closes the window.
			Assert.False(portal.gameObject.activeSelf);
			Assert.Equal(portalId, GameState.PlayerState.PortalID);
			Assert.Equal(name, GameState.PlayerState.Name);

			portal = OpenPortal();
			portal.DeleteButton.SimulateClick();
			Window<ConfirmScreen>().confirmButton.SimulateClick();
			Assert.True(run.StepUntil(() => EngineHost.QuitRequested));
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void QuitLogsOutAndASecondLoginForcesTheLogout()
	{
		using (GameRun run = new GameRun())
		{
			// Closing the application logs out.
			Application.Quit();
			Assert.True(run.StepUntil(() => NetworkConnection.IsClosed()));
			Assert.True(run.StepUntil(() => run.ServerLog.Any(line => line.StartsWith("<- ServerCmdLogout"))));
			Assert.Empty(EngineHost.Errors);
		}
		using (GameRun run = new GameRun())
		{
			// The same player logs in on another device: the server pushes Logout to this one.
			using (TcpClient other = new TcpClient("localhost", PlayerPrefs.GetInt(LoginScreen.ServerPortKey, 0)))
			{
				byte[] login = new BsonDocument
				{
					{ "id", 1 }, { "meta", "ServerCmdLoginMobile" }, { "deviceId", GameConfiguration.DeviceUID }, { "language", "en" }
				}.ToBson();
				other.GetStream().Write(login, 0, login.Length);
				ConfirmScreen notice = null;
				Assert.True(run.StepUntil(() => (notice = Window<ConfirmScreen>(false)) != null));
				Assert.Equal(LocalizationDB.GetStringForID(207), notice.descTextMesh.text);
				Assert.True(NetworkConnection.IsClosed());
				notice.confirmButton.SimulateClick();
				Assert.True(EngineHost.QuitRequested);
				Assert.Empty(EngineHost.Errors);
			}
		}
	}

	[Fact]
	public void NewsAreShownOnTheFirstLoginOfTheDayOnly()
	{
		// The debug reset button logs in again within the run.
		IngameUi.SetResetButtonEnabled(true);
		try
		{
			using (GameRun run = new GameRun())
			{
				NewsScreen news = Window<NewsScreen>();
				AdminMsgCard card = Assert.Single(EngineHost.FindObjectsOfType<AdminMsgCard>());
				Assert.Equal("Welcome aboard!", card.HeadlineText.text);
				// The details button shows the whole message.
				card.detailsButton.SimulateClick();
				Assert.Equal("Build up your island, hire a crew and set sail for the islands around you.", card.BodyText.text);
				news.CloseButton.SimulateClick();

				IngameUi.ActiveInstance.resetBtn.SimulateClick();
				Assert.True(run.StepUntil(() => EngineHost.LoadedLevelName == Scenes.Loader));
				Assert.True(run.StepUntil(() => EngineHost.LoadedLevelName == LoginScreen.MainSceneName
					&& GameState.ActiveMode == GameState.BUILDMODE, 30));
				news = Window<NewsScreen>(false);
				Assert.True(news == null || EngineHost.FindObjectsOfType<AdminMsgCard>().Length == 0);
				Assert.Empty(EngineHost.Errors);
			}
		}
		finally
		{
			IngameUi.SetResetButtonEnabled(false);
		}
	}

	[Fact]
	public void AchievementProgressUnlocksAStageWhoseLootIsClaimed()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			Achievements.Entry builder = Achievements.GetAchievements().First(a => a.ID == MasterBuilderID);
			Assert.Equal(Achievements.LOCKEDLOOT, builder.StageStates[0]);
			Assert.False(IngameUi.ActiveInstance.AchievementsActive.activeSelf);

			// A palisade is finished at once: the server pushes the achievement's progress.
			BuildingState palisade = run.PlaceFromShop(PalisadeType, FreeCellX, FreeCellZ);
			Assert.True(run.StepUntil(() => palisade.InstanceID > 0));
			Assert.True(run.StepUntil(() => builder.StageStates[0] == Achievements.UNLOCKEDLOOT));
			Assert.True(IngameUi.ActiveInstance.AchievementsActive.activeSelf);

			int jewels = player.Jewels;
			run.Click(IngameUi.ActiveInstance.achievementsBtn);
			AchievementCard card = EngineHost.FindObjectsOfType<AchievementCard>().First(c => c.titleText.text == builder.Name);
			// Only the card with a stage to claim takes a click on its claim button.
			Assert.All(EngineHost.FindObjectsOfType<AchievementCard>(), c => Assert.Equal(c == card, c.claimButton.collider.enabled && c.claimbuttonBg.gameObject.activeSelf));
			run.Click(card.claimButton);
			Assert.True(run.StepUntil(() => builder.StageStates[0] == Achievements.CLAIMEDLOOT));
			Assert.Equal(jewels + builder.StageLootJewels[0], player.Jewels);
			Assert.Equal(2, builder.Stage);
			Assert.Equal(HumanReadable.StringOfInt(player.Jewels), IngameUi.ActiveInstance.gemsText.text);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void JewelShopListsThePacksRefusesAnUnpaidPurchaseAndBooksAPaidOne()
	{
		using (GameRun run = new GameRun())
		{
			UserState player = GameState.PlayerState;
			int jewels = player.Jewels;
			run.Click(IngameUi.ActiveInstance.AddJewelsBtn);
			JewelPackCard[] packs = null;
			Assert.True(run.StepUntil(() => (packs = EngineHost.FindObjectsOfType<JewelPackCard>()).Length == 3));
			JewelPackCard biggest = packs.Single(p => p.jewelAmountText.text.StartsWith("2500 "));
			Assert.Equal("19.99 EUR", biggest.costText.text);
			Assert.False(ShieldIcon.ActiveInstance.activeShield.activeSelf);

			// The store answers unpaid: nothing is booked and the player is told.
			run.Click(biggest.buyBtn);
			Assert.True(GameRun.Shown(LocalizationDB.GetStringForID(359)));
			Assert.Null(ScreenMuter.ActiveInstance);
			Assert.False(PlayerPrefs.HasKey("MB_PendingPayment"));
			Assert.Equal(jewels, player.Jewels);

			// Paid: the receipt goes to the payment service, the server books the jewels and the bonuses.
			Unibiller.SetPaidForTests(true);
			try
			{
				run.Click(biggest.buyBtn);
				Assert.True(PlayerPrefs.HasKey("MB_PendingPayment"));
				Assert.True(run.StepUntil(() => player.Jewels == jewels + 2500 && player.Bonus_Baumeister == 2));
				Assert.True(run.StepUntil(() => !PlayerPrefs.HasKey("MB_PendingPayment")));
			}
			finally
			{
				Unibiller.SetPaidForTests(false);
			}
			run.Step(2);
			Assert.Equal(HumanReadable.StringOfInt(player.Jewels), IngameUi.ActiveInstance.gemsText.text);
			Assert.Equal(LocalizationDB.GetStringForID(314).Replace("[AMOUNT]", "2500"), PaymentMessenger.ActiveInstance.EventText.text);
			ShieldIcon shield = ShieldIcon.ActiveInstance;
			Assert.Equal(3, player.Bonus_Diebstahlversicherung);
			Assert.Equal("3", shield.bonusamount.text);
			Assert.True(shield.activeShield.activeSelf);
			Assert.Equal("2", BuilderIcon.ActiveInstance.bonusAmount.text);
			Assert.True(BuilderIcon.ActiveInstance.bonusIcon.activeSelf);
			Assert.Empty(EngineHost.Errors);
		}
	}

	[Fact]
	public void TutorialRunsANewPlayerFromItsFirstStepToItsEnd()
	{
		// A fresh island whose player starts at tutorial level 0.
		using (GameRun run = new GameRun("--start", "tutorialStart"))
		{
			UserState player = GameState.PlayerState;
			Assert.Equal(0, player.TutorialLevel);
			Assert.True(Tutorial.isActive);
			Assert.False(IngameUi.ActiveInstance.PlayerMenu.activeSelf);
			Tutorial tutorial = EngineHost.FindObjectsOfType<Tutorial>().Single();
			string ashore = LocalizationDB.GetStringForID(239);
			float nextClick = 0f;
			int levels = 0;
			int lastLevel = player.TutorialLevel;
			// The player does what the character and the hand ask, a moment after each other.
			bool done = run.StepUntil(() =>
			{
				// Out of battle the game keeps to the clock, as the tutorial's timed steps expect the
				// server's replies within them.
				if (GameState.ActiveMode != GameState.BATTLEMODE)
				{
					System.Threading.Thread.Sleep(15);
				}
				if (player.TutorialLevel != lastLevel)
				{
					lastLevel = player.TutorialLevel;
					levels++;
				}
				if (player.TutorialLevel == 99 || Time.time < nextClick)
				{
					return player.TutorialLevel == 99;
				}
				nextClick = Time.time + 0.5f;
				TutorialCharacter grunt = tutorial.GruntLeft;
				TutorialMouseHand hand = tutorial.Hand;
				if (grunt.gameObject.activeInHierarchy && grunt.bubble.gameObject.activeInHierarchy && grunt.bubble.isReady)
				{
					grunt.hitBox.SimulateClick();
				}
				else if (hand.gameObject.activeInHierarchy)
				{
					bool goAshore = hand.description.text == ashore;
					GameObject spot = hand.GetComponent<Follow3dObject>().Target;
					hand.replacementButton.SimulateClick();
					if (goAshore)
					{
						// The pirates go ashore where the hand points, one tap each, and the other
						// card's unit follows them.
						foreach (BattleCard card in BattleMenu.ActiveInstance.Cards.ToArray())
						{
							card.ClickTarget.SimulateClick();
							for (int i = 0; i < 3; i++)
							{
								run.Tap(spot.transform.position);
							}
						}
						Assert.NotEmpty(BattleManager.ActiveInstance.GetFightingOffensiveAgentStates());
					}
				}
				else
				{
					BattleResultScreen result = EngineHost.FindObjectsOfType<BattleResultScreen>().FirstOrDefault();
					if (result != null && result.okBtn.gameObject.activeInHierarchy)
					{
						result.okBtn.SimulateClick();
					}
				}
				return false;
			}, 150);
			Assert.True(done, "The tutorial stopped at level " + player.TutorialLevel + ".");
			Assert.False(Tutorial.isActive);
			// Every level on the way was booked by the server: 1, 2, 3, 4, 8, 9, 10, 11, 99.
			Assert.Equal(9, levels);
			foreach (int type in new[] { TavernType, FoundryType, GoldMineType, RoasterType })
			{
				Assert.Contains(player.BuildingStates, b => b.Template.TypeID == type && b.Status == 0);
			}
			Assert.Equal(GameState.BUILDMODE, GameState.ActiveMode);
			Assert.True(IngameUi.ActiveInstance.PlayerMenu.activeSelf);
			Assert.True(BuildModeUI.ActiveInstance.enabled);
			Assert.Empty(EngineHost.Errors);
		}
	}

	//----------------------------------------------------------------------------------------
	// Helpers
	//----------------------------------------------------------------------------------------

	/// <summary>The portal window, opened from the options' account button.</summary>
	private static MobilePortalScreen OpenPortal()
	{
		IngameUi.ActiveInstance.settingsBtn.SimulateClick();
		Window<OptionsScreen>().accountButton.SimulateClick();
		return Window<MobilePortalScreen>();
	}

	/// <summary>The open window of the type (the active one), after a frame for its start.</summary>
	private static T Window<T>(bool required = true) where T : Component
	{
		EngineHost.Step(Program.FrameSeconds);
		T window = EngineHost.FindObjectsOfType<T>().FirstOrDefault(w => w.gameObject.activeInHierarchy);
		if (required)
		{
			Assert.NotNull(window);
		}
		return window;
	}
}
