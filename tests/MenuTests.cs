/*
 * Checks the splash and the menu by starting the Play host with chosen prefs, invite link, version
 * code or server config, advancing simulated seconds with Frames and sending menu calls and back
 * presses through Do. The asserts read the active scene, panel objects, the host's console output
 * and the static GameManager, MainMenu and AudioManager state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    [Fact]
    public void SplashShowsTheVersionLogsTheStartAndOpensTheMenuAfterThreeSeconds()
    {
        using Play play = new Play(versionCode: 7);
        play.Frames(0.1f);
        Assert.Contains("version \"V. 1.0\"", Commands.Show());
        // The 7 passed to Play is expected back as GameManager.currentVersionCode, the value the
        // splash reads over the Java bridge.
        Assert.Equal(7, GameManager.currentVersionCode);
        Assert.Contains("[analytics] Game Started", play.Output);
        // 0.1 + 2.7 = 2.8 seconds is still the loader and 3.2 is the menu, so the switch falls in
        // between.
        play.Frames(2.7f);
        Assert.Equal("Loader", SceneManager.GetActiveScene().name);
        play.Frames(0.4f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// The rows rank the startup panels: below the minimum version the force update wins even over
    /// an invite link; otherwise a link opens the invite, a newer version shows the update panel,
    /// and rate-us comes when nothing else does.
    /// </summary>
    [Theory]
    [InlineData(9, 5, "https://app-link.example/join/abc", "forceUpdatePanel")]
    [InlineData(9, 1, "https://app-link.example/join/abc", "invite")]
    [InlineData(9, 1, null, "updatePanel")]
    [InlineData(1, 1, null, "rateUsPanel")]
    public void MenuStartsWithBannerMusicAndOneStartupPanelByPriority(int newest, int minimum, string link, string panel)
    {
        string prefs = null;
        string config = Play.Config(newest, minimum, "http://127.0.0.1:9");
        // The rate prompt comes on the third visit.
        for (int visit = 1; visit <= 3; visit++)
        {
            using Play play = new Play(prefs, link, config: config);
            // Prefs carry over between runs, so the visits are counted as on one device.
            prefs = play.prefs;
            play.Frames(3.1f);
            Assert.Contains("[banner] shown at top", play.Output);
            Assert.True(AudioManager.instance.musicSource.isPlaying);
            if (panel == "invite")
            {
                Assert.Equal("abc", GameManager.inviteLinkRecived);
                Assert.True(GameManager.isPrivateRoom && !GameManager.isCreator && !GameManager.isComingThroughDynamicLink);
                return;
            }
            // Other panels are checked on the first visit only; rate-us must be absent on visits 1
            // and 2 and shown on visit 3.
            Assert.Equal(panel != "rateUsPanel" || visit == 3, GameObject.Find(panel) != null);
            if (panel != "rateUsPanel")
                return;
        }
    }

    [Fact]
    public void MenuPanelsOpenCloseQuitRateAndShare()
    {
        using Play play = new Play();
        play.Frames(3.1f);
        MainMenu menu = MainMenu.instance;
        play.Do("call MainMenu OpenRules");
        Assert.True(menu.RulesPanel.activeSelf && !menu.mainScreen.activeSelf);
        play.Do("call MainMenu CloseRules", "call MainMenu OpenUpdatePanel");
        Assert.True(menu.updatePanel.activeSelf);
        // Rating opens the store page and records RateUsDone = 1 in prefs.
        play.Do("call MainMenu CLoseUpdatePanel", "call MainMenu OpenrateUS", "call MainMenu ClickRateUs");
        Assert.Contains("[open url] market://details?id=", play.Output);
        Assert.Equal(1, PlayerPrefs.GetInt("RateUsDone"));
        play.Do("call MainMenu CloseRateUs", "call MainMenu OnShare");
        Assert.Contains("download and play now!", play.Output);
        Assert.True(menu.mainScreen.activeSelf && !menu.rateUsPanel.activeSelf);
        play.Do("call MainMenu OpenExitPopup", "call MainMenu ExitApp");
        Assert.Contains("[quit]", play.Output);
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void BackKeyClosesWhatIsOpenAndOpensTheExitPopupFromTheMainScreen()
    {
        using Play play = new Play();
        play.Frames(3.1f);
        MainMenu menu = MainMenu.instance;
        // Each panel hides the main screen, and one back press restores it.
        foreach (string open in new[] { "OpenRules", "OpenrateUS", "OpenUpdatePanel", "OpenForceUpdate", "OnLocalMode", "OnMultiplayer" })
        {
            play.Do("call MainMenu " + open);
            Assert.False(menu.mainScreen.activeSelf);
            play.Do("back");
            play.Frames(0.05f);
            Assert.True(menu.mainScreen.activeSelf, open);
        }
        // From the main screen back opens the exit popup, and a second back closes it.
        play.Do("back");
        play.Frames(0.05f);
        Assert.True(menu.exitPopup.activeSelf);
        play.Do("back");
        play.Frames(0.05f);
        Assert.False(menu.exitPopup.activeSelf);

        // In a game started with the local defaults, back opens the leave popup instead.
        play.Do("call MainMenu OnLocalMode", "call LocalMode OnPlay");
        play.Frames(0.1f);
        play.Do("back");
        play.Frames(0.05f);
        Assert.True(BoardController.instance.exitGamePopup.activeSelf);
        play.Do("back");
        play.Frames(0.05f);
        Assert.False(BoardController.instance.exitGamePopup.activeSelf);
    }

    [Fact]
    public void FacebookLoginShowsTheProfileOnTheOnlinePanelAndLogoutUndoesIt()
    {
        using Play play = new Play();
        play.Frames(3.1f);
        // Login fills the profile and locks the name field; logging out unlocks it and puts the
        // default picture back.
        play.Do("call MainMenu OnMultiplayer", "call MultiplayerPANEL OnFBBUttonClick");
        MultiplayerPANEL panel = MultiplayerPANEL.instance;
        Assert.Equal("LOGOUT", panel.FBButtonText.text);
        Assert.Equal("Facebook Player", panel.nameText.text);
        Assert.False(panel.nameText.interactable);
        Assert.True(panel.searchButton.interactable);
        Assert.NotSame(GameManager.NoFbImage, panel.myProfilePic.sprite.texture);
        play.Do("call MultiplayerPANEL OnFBBUttonClick");
        Assert.Equal("LOGIN", panel.FBButtonText.text);
        Assert.True(panel.nameText.interactable);
        Assert.Same(GameManager.NoFbImage, panel.myProfilePic.sprite.texture);
        Assert.Same(GameManager.NoFbImage, GameManager.myTexture);
    }
}
