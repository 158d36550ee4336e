using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The account and meta jobs from the program's start against the server stand-in: the name change,
/// the options, the portal account, logout, the news, achievements, the jewel shop and the tutorial.
/// </summary>
public class AccountTests
{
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
		}
	}

	[Fact]
	public void OptionsSwitchSoundAndMusicSetTheThresholdAndCursorAndOpenTheLegalPages()
	{
		using (GameRun run = new GameRun())
		{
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
			options.jewelConfirmSlider.Value = 0f;
			Assert.Equal(1, GameSettings.ConfirmJewelSpendThreshold);
			Assert.Equal("1", options.jewelValueText.text);

			options.cursorCheck.switcher.SimulateClick();
			Assert.Equal(1, ValueStore.ReadInt("useDefaultCursor", 0));
			Assert.True(options.cursorCheck.checker.gameObject.activeSelf);

			options.infoAGBButton.SimulateClick();
			AGBScreen legal = Window<AGBScreen>();
			legal.privacyButton.SimulateClick();
			Assert.Equal("http://" + GameConfiguration.Language + ".alvario.com/mprivacy", EngineHost.LastOpenedUrl);
			legal.agbButton.SimulateClick();
			Assert.Equal("http://" + GameConfiguration.Language + ".alvario.com/terms", EngineHost.LastOpenedUrl);
		}
	}

	//----------------------------------------------------------------------------------------
	// Helpers
	//----------------------------------------------------------------------------------------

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
