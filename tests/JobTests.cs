using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test a job of shared/JOBS.md, driven as a user drives the player.
public class JobTests : GameTest {
    [Fact]
    public void Welcome_ShowsLogoAndModeNamesByLanguage() {
        Do("wait 1.5");
        Assert.True(Logged("analytics: StartWithAppKeyAndChannelId YOUR_UMENG_APP_KEY ku"));
        // GameTest's constructor set en-US, which is expected to select logo_e; the zh-CN start
        // below expects logo_c.
        Assert.Equal("logo_e", gm.logoImage.GetComponent<Image>().sprite.name);
        Assert.Equal(1f, gm.logoImage.GetComponent<Image>().color.a);
        Assert.Equal(new[] { "Classic mode", "Double mode", "Triple mode", "Quadruple mode" },
            gm.modeButtons.Select(b => b.GetComponentInChildren<Text>().text));
        // 1920 × 0.75 = 1440, compared to one decimal place.
        Assert.Equal(1920 * 0.75f, gm.mode3Button.transform.position.x, 1);

        // A new Player with fresh prefs is started after the culture change, so the checks below
        // see a start under zh-CN; Dispose puts the original culture back.
        CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
        player = new Player(keepPrefs: false);
        Do("wait 1.5");
        Assert.Equal("logo_c", gm.logoImage.GetComponent<Image>().sprite.name);
        Assert.Equal("经 典 模 式", TextOf("Mode0Button/Text"));
    }

    [Fact]
    public void ChooseMode_BringsUpTheGameScreen() {
        // Half a second after the click, the level start for mode2 is already logged.
        Do("click Mode2Button", "wait 0.5");
        Assert.True(Logged("analytics: GA.StartLevel mode2"));
        Do("wait 4");
        Assert.Equal("Game", gm.display);
        // Exact float comparison: the button's x angle is expected to end at 360, a full turn, not
        // 0.
        Assert.Equal(360f, gm.mode2Button.transform.localEulerAngles.x);
        Assert.False(gm.welcomeUIPanel.activeSelf);
        // 3 × 21 × 11 = 693 active background cells at scale 0.34: three boards of 21 rows by 11
        // columns for Triple mode.
        Assert.Equal(3 * 21 * 11, Host.Objects.Count(o => o.activeInHierarchy && o.GetComponent<Blockbg>() != null && o.transform.localScale.x == 0.34f));
        // 1080 − 60 = 1020, the pause button's y on a 1080-high screen.
        Assert.Equal(1080 - 60, gm.pauseButton.transform.position.y, 1);
        Assert.False(gm.moveEnableButton.activeSelf);
        Assert.Equal("0", TextOf("GameUIPanel/ScoreText"));
        // Rich-text colour tags wrap each value; a new Triple game is expected to show a 0.9 s
        // interval and sensitivity 15.
        Assert.Equal("Interval      : <color=#ff1214ff>0.9</color> second(s)\nSensitivity : <color=#ff1214ff>15</color>", TextOf("MessageText"));
    }

    [Fact]
    public void ClassicPlay_AFillsTheHoleAndTwoRowsScore250() {
        // Row 1 is full and row 0 lacks only column 5, so the one-cell A shape fills the hole and
        // clears two rows.
        SaveGame(0, Cells(1) + "|" + Cells(0, 5), "A,0", Queue);
        ContinueSaved(0);
        // The drop tip marks column 5 of row 0, where the A will land.
        Assert.Equal("#####+#####", Row(0, 0));
        Mode0 mode = (Mode0)gm.mode;
        Assert.Equal("A", mode.currentShape.shapeName);
        Assert.Equal(new[] { "O", "T", "L", "J" }, mode.pendingRandomShapeQuene.Select(q => q.GetComponent<Shape>().shapeName));
        // One second later the shape is two rows lower, so at score 0 Classic falls one row each
        // 0.5 s, the interval RuleTests expects for scores under 1000.
        int row = mode.currentShape.row;
        Do("wait 1");
        Assert.Equal(row - 2, mode.currentShape.row);

        // The Score250 clone is the score flight for two rows; up to 12 s of frames are allowed
        // for the fall and the clear.
        WaitUntil(() => Obj("Score250(Clone)") != null, 12);
        Do("wait 0.1");
        // '+' is folded into '.' because the next shape's drop tip may lie on the emptied rows.
        Assert.Equal("...........", Row(0, 0).Replace('+', '.'));
        Assert.Equal("...........", Row(0, 1).Replace('+', '.'));
        // The displayed score reaches 250 later than the flight appears, so it is waited for
        // separately.
        WaitUntil(() => TextOf("GameUIPanel/ScoreText") == "250", 6);
        Assert.Equal(250, mode.score);
        // O was the head of the saved queue, and its tip is drawn on the now empty row 0.
        Assert.Equal("O", mode.currentShape.shapeName);
        Assert.Contains('+', Row(0, 0));
    }

    [Fact]
    public void MultiBoardPlay_EachBoardClearsIntoOneScore() {
        // Boards are split by '#': board 0 lacks column 5 on row 0; board 1 has row 1 full and row
        // 0 lacking column 5. Each board gets its own A and its own copy of the queue.
        SaveGame(1, Cells(0, 5) + "#" + Cells(1) + "|" + Cells(0, 5), "A,0#A,0", Queue + "#" + Queue);
        ContinueSaved(1);
        Mode1 mode = (Mode1)gm.mode;
        Assert.Single(mode.spliters);
        Assert.All(mode.currentShapes, s => Assert.Equal("A", s.shapeName));
        // Row(1, 0) reads board 1, where the A's tip sits in the hole.
        Assert.Equal("#####+#####", Row(1, 0));

        // Both A shapes have landed once each board's current shape is the next queued O.
        WaitUntil(() => mode.currentShapes.All(s => s.shapeName == "O"), 15);
        Assert.Equal("...........", Row(0, 0));
        Assert.Equal("...........", Row(1, 0));
        // 350 = 100 for board 0's one row plus 250 for board 1's two rows, summed into one score.
        WaitUntil(() => TextOf("GameUIPanel/ScoreText") == "350", 6);
        // After O leaves board 1's queue, its first three entries are the saved T, L and J.
        Assert.Equal(new[] { "T", "L", "J" }, mode.pendingRandomShapeQuenes[1].Take(3).Select(q => q.GetComponent<Shape>().shapeName));
    }

    [Fact]
    public void Touch_SwipesMoveTapsRotateAndSwipeDownDrops() {
        SaveGame(0, "", "I,0", Queue);
        ContinueSaved(0);
        Shape shape = gm.mode.currentShape;
        Assert.Equal(5, shape.col);
        // The test expects a column per 100 px of sideways travel: 50 px moves nothing, 100 px one
        // column, and 300 px three, from 5 to 2.
        Do("touch 1 began 900 500", "touch 1 moved 850 500");
        Assert.Equal(5, shape.col);
        Do("touch 1 moved 800 500");
        Assert.Equal(4, shape.col);
        Do("touch 1 moved 600 500", "touch 1 ended 600 500");
        Assert.Equal(2, shape.col);

        // A touch that ends where it began rotates: state 0 becomes 1.
        Do("touch 2 began 900 500", "touch 2 ended 900 500");
        Assert.Equal(1, shape.state);
        Do("touch 3 began 900 500", "touch 3 moved 600 500", "touch 3 ended 600 500");
        Assert.Equal(0, shape.col);
        Do("touch 4 began 900 500", "touch 4 ended 900 500");
        Assert.Equal(0, shape.state);
        Assert.Equal(2, shape.col);

        // A 200 px swipe downwards drops the shape; after 1.2 s it lies on row 0 across columns 0
        // to 3.
        Do("touch 5 began 900 500", "touch 5 moved 900 300", "touch 5 ended 900 300", "wait 1.2");
        Assert.Equal("####.......", Row(0, 0).Replace('+', '.'));
        Assert.True(shape.isFixed);
        // Once fixed, MoveRight and Rotate on the old shape are expected to change nothing on the
        // board.
        shape.MoveRight(2);
        shape.Rotate();
        Assert.Equal("####.......", Row(0, 0).Replace('+', '.'));
    }

    [Fact]
    public void GroupedTouch_TheFingersXPicksTheBoard() {
        // "##" gives three empty boards of Triple mode, each with its own flat I.
        SaveGame(2, "##", "I,0#I,0#I,0", Queue + "#" + Queue + "#" + Queue);
        ContinueSaved(2);
        // Copied so the checks below keep these three shapes even after a board takes its next
        // one.
        Shape[] shapes = (Shape[])gm.mode.currentShapes.Clone();
        // x = 200 falls in board 0 (0–639 with three boards, as RuleTests checks), so only the
        // first shape turns.
        Do("touch 1 began 200 500", "touch 1 ended 200 500");
        Assert.Equal(new[] { 1, 0, 0 }, shapes.Select(s => s.state));
        // Two fingers in one command: 900 picks board 1 and 1700 board 2, so both turn at once.
        Do("touch 2 began 900 500 3 began 1700 500", "touch 2 ended 900 500 3 ended 1700 500");
        Assert.Equal(new[] { 1, 1, 1 }, shapes.Select(s => s.state));

        Do("touch 4 began 1000 500", "touch 4 moved 1000 300", "touch 4 ended 1000 300", "wait 2");
        Assert.True(shapes[1].isFixed);
        Assert.False(shapes[0].isFixed);
        Assert.Equal(".....#.....", Row(1, 0));
    }

    [Fact]
    public void MoveButtons_HoldToRepeatAndTapNeverRotates() {
        SaveGame(0, "", "I,0", Queue);
        ContinueSaved(0);
        Shape shape = gm.mode.currentShape;
        // Switches control from finger gestures to the on-screen move buttons.
        Do("click MoveEnableButton", "wait 1.2");
        Assert.Equal("finger_enable", gm.moveEnableButton.GetComponent<Image>().sprite.name);
        Assert.True(gm.leftButton.activeInHierarchy);
        // 540 + 100 − 200/7 ≈ 611.43, the expected y of DownButton1, to one decimal place.
        Assert.Equal(540 + 100 - 200 / 7f, gm.downButton1.transform.position.y, 1);

        // With the buttons on, a 200 px swipe neither moves nor rotates the shape.
        Do("touch 1 began 900 500", "touch 1 moved 700 500", "touch 1 ended 700 500");
        Assert.Equal(5, shape.col);
        Assert.Equal(0, shape.state);

        // Holding LeftButton for half a second moves three columns, 5 to 2, with no rotation.
        Do("down LeftButton", "wait 0.5", "up LeftButton", "wait 0.5");
        Assert.Equal(2, shape.col);
        Assert.Equal(0, shape.state);
        Do("click DownButton1", "wait 1.2");
        Assert.Equal("####.......", Row(0, 0).Replace('+', '.'));
        Assert.True(shape.isFixed);

        // Switching back is expected to set fingerEnable and send the move buttons below the
        // screen (y < 0).
        Do("click MoveEnableButton", "wait 0.5");
        Assert.Equal("movecontrol_enable", gm.moveEnableButton.GetComponent<Image>().sprite.name);
        Assert.True(gm.fingerEnable);
        Assert.True(gm.leftButton.transform.position.y < 0);
    }

    [Fact]
    public void PauseButton_StopsAndResumesFalling() {
        SaveGame(0, "", "I,0", Queue);
        ContinueSaved(0);
        Shape shape = gm.mode.currentShape;
        Do("click PauseButton");
        // The row is read after the pause, so any fall before it does not count.
        int row = shape.row;
        Do("wait 2");
        Assert.Equal(row, shape.row);
        Do("click PauseButton", "wait 1");
        Assert.True(shape.row < row);
    }

    [Fact]
    public void HomeOrEscape_ConfirmPausesAndHomeSavesTheLayout() {
        // Row 0 lacks column 5; a T in state 2 is current and the score is 700.
        SaveGame(0, Cells(0, 5), "T,2", Queue, 700);
        ContinueSaved(0);
        // Escape opens the exit confirmation, dims the game panel to alpha 0.5 and pauses.
        Do("key escape", "wait 0.6");
        Assert.True(gm.exitConfirmPanel.activeSelf);
        Assert.Equal(0.5f, gm.gameUIPanel.GetComponent<Image>().color.a);
        Assert.True(gm.mode.pause);
        Do("click ExitConfirmPanel/ContinueButton", "wait 0.8");
        Assert.False(gm.exitConfirmPanel.activeSelf);
        Assert.False(gm.mode.pause);

        // The game panel's Home button opens the same confirmation; its Close button resumes and
        // clears the dimming to alpha 0.
        Do("click GameUIPanel/HomeButton", "wait 0.6");
        Assert.True(gm.mode.pause);
        Do("click ExitConfirmPanel/CloseButton", "wait 0.8");
        Assert.False(gm.mode.pause);
        Assert.Equal(0f, gm.gameUIPanel.GetComponent<Image>().color.a);

        // Confirming Home returns to the welcome screen and writes the game out; each saved string
        // and the score are expected to equal the seeded ones, so the layout survives a round trip
        // through the save format.
        Do("click GameUIPanel/HomeButton", "wait 0.6", "click ExitConfirmPanel/HomeButton", "wait 0.8");
        Assert.Equal("Welcome", gm.display);
        Assert.Equal("false", PlayerPrefs.GetString("LastGameOver0"));
        Assert.Equal(Cells(0, 5), PlayerPrefs.GetString("LastBlocksExists0"));
        Assert.Equal("T,2", PlayerPrefs.GetString("LastCurrentShape0"));
        Assert.Equal(Queue, PlayerPrefs.GetString("LastPendingShapes0"));
        Assert.Equal(700, PlayerPrefs.GetInt("LastScore0"));
    }

    [Fact]
    public void SavedGame_ContinueRestoresAfterARestartAndRestartEmpties() {
        // An O in front of the queue T, L, J, I, with score 400.
        SaveGame(0, "", "O,0", "T,0|L,0|J,0|I,0", 400);
        ContinueSaved(0);
        // A downward swipe drops the O; it lands on columns 4 and 5 of rows 0 and 1.
        Do("touch 1 began 900 500", "touch 1 moved 900 300", "touch 1 ended 900 300", "wait 0.6");
        Do("click GameUIPanel/HomeButton", "wait 0.6", "click ExitConfirmPanel/HomeButton", "wait 0.8");

        // Only prefs survive the restart, so the board below can come only from the saved layout.
        RestartProgram();
        Do("click Mode0Button", "wait 3.5");
        // A saved unfinished game makes the mode button show the restart confirmation.
        Assert.True(gm.restartConfirmPanel.GetComponent<RestartConfirm>().isShowing);
        Do("click ContinueButton", "wait 0.8");
        Assert.Equal("....##.....", Row(0, 0));
        Assert.Equal("....##.....", Row(0, 1));
        Assert.Equal("T", gm.mode.currentShape.shapeName);
        // Still 400: the O filled no row.
        Assert.Equal(400, gm.mode.score);
        Do("click GameUIPanel/HomeButton", "wait 0.6", "click ExitConfirmPanel/HomeButton", "wait 0.8");

        // RestartButton instead of Continue starts an empty board at score 0.
        Do("click Mode0Button", "wait 3.5", "click RestartButton", "wait 0.8");
        Assert.DoesNotContain('#', Row(0, 0));
        Assert.Equal(0, gm.mode.score);
    }

    [Fact]
    public void Settings_ChangeSensitivityBrightnessNightDefaultsAboutRate() {
        CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
        SaveGame(0, "", "I,0", Queue);
        ContinueSaved(0);
        Do("wait 1", "click SettingsButton", "wait 0.6");
        Assert.True(gm.mode.pause);
        // The slider starts at 0.5 for the default sensitivity 15; moving it to 0.75 is expected
        // to give 20, saved at once under LastSensitivity0 and shown in the message.
        Assert.Equal(0.5f, gm.settingsPanel.GetComponent<Settings>().sensitivitySlider.GetComponent<Slider>().value);
        Do("slide SensitivitySlider 0.75");
        Assert.Equal(20f, gm.mode.sensitivity);
        Assert.Equal(20f, PlayerPrefs.GetFloat("LastSensitivity0"));
        Assert.Contains(">20<", TextOf("MessageText"));
        // Brightness 0.4 gives a game-panel alpha of 1 − 0.4 = 0.6.
        Do("slide BrightnessSlider 0.4", "wait 0.2");
        Assert.Equal(0.6f, gm.gameUIPanel.GetComponent<Image>().color.a, 3);
        // The night toggle then sets the alpha to 0.5.
        Do("toggle NightToggle", "wait 0.6");
        Assert.Equal(0.5f, gm.gameUIPanel.GetComponent<Image>().color.a, 3);

        // Defaults go back to sensitivity 15 and alpha 0; toggling again brings back 20 and 0.5,
        // the values in force before, not the 0.6 from the brightness slider.
        Do("toggle DefaultToggle", "wait 0.6");
        Assert.Equal(15f, gm.mode.sensitivity);
        Assert.Equal(0f, gm.gameUIPanel.GetComponent<Image>().color.a, 3);
        Do("toggle DefaultToggle", "wait 0.6");
        Assert.Equal(20f, gm.mode.sensitivity);
        Assert.Equal(0.5f, gm.gameUIPanel.GetComponent<Image>().color.a, 3);

        Do("click AboutButton");
        Assert.True(gm.aboutPanel.activeSelf);
        Do("click AboutPanel/CloseButton");
        Assert.False(gm.aboutPanel.activeSelf);
        // Rate sends an analytics event and calls rate() on the current Android activity, as
        // logged by the host.
        Do("click RateButton");
        Assert.True(Logged("analytics: Event rate"));
        Assert.True(Logged("android: com.unity3d.player.UnityPlayer.currentActivity.rate()"));
        Do("click SettingsPanel/CloseButton", "wait 0.8");
        Assert.False(gm.mode.pause);
        Assert.False(gm.settingsPanel.activeSelf);
    }

    [Fact]
    public void GameOver_CoversShowsScoresKeepsBestReplaysAndGoesHome() {
        // A seeded classic game ends with score 300.
        PlayToGameOver(300);
        Assert.True(Logged("analytics: GA.FinishLevel mode0"));
        Assert.Equal("Classic mode", TextOf("ModeTitleText"));
        Assert.Equal("Score: 300", TextOf("GameOverPanel/ScoreText"));
        Assert.Equal("Best: 300", TextOf("BestScoreText"));
        // With no best yet, 300 becomes the best under BestScore0.
        Assert.Equal(300, PlayerPrefs.GetInt("BestScore0"));

        // Another top-out game, with the same layout but score 100, is seeded for Replay to
        // continue.
        SaveGame(0, string.Join("|", Enumerable.Range(0, 18).Select(r => r + ",5")), "I,1", Queue, 100);
        Do("click ReplayButton", "wait 3");
        Assert.Equal("Game", gm.display);
        // Replay with a saved unfinished game shows the restart confirmation, and Continue plays
        // it to its end.
        Assert.True(gm.restartConfirmPanel.activeSelf);
        Do("click ContinueButton");
        WaitUntil(() => gm.display == "GameOver", 20);
        Do("wait 2.5");
        // The second game started at 100 on the same layout, so the best stays 300.
        Assert.Equal("Best: 300", TextOf("BestScoreText"));

        Do("click GameOverPanel/HomeButton", "wait 0.5");
        Assert.Equal("Welcome", gm.display);
        // Leaving from game over is expected to call ShowAdwoInterstitialAd on the activity.
        Assert.True(Logged("android: com.unity3d.player.UnityPlayer.currentActivity.ShowAdwoInterstitialAd()"));
    }

    [Fact]
    public void ShareScore_SendsAnalyticsScreenshotAndShareIntent() {
        PlayToGameOver(300);
        Do("click ShareButton");
        // Mode 0 and two 300s, here both the score and the best, joined by colons.
        Assert.True(Logged("analytics: Event ShareScore 0:300:300"));
        // The screenshot is logged at the click; the share chooser is awaited 1.1 s more.
        Assert.True(Logged("screenshot: "));
        Do("wait 1.1");
        Assert.True(Logged("android: android.content.Intent.createChooser("));
        // The English text ends with a full-width exclamation mark, which must match exactly.
        Assert.True(Logged("my BEST score is 300！"));
        Assert.True(Logged("Classic mode? https://play.google.com/store/apps/details?id="));
        Assert.True(Logged(".startActivity("));
    }

    [Fact]
    public void ShareScoreResult_BonusThreeTimesADayFailureAndInvalid() {
        // A best of 1000 is set beforehand, so the stored best moves only once the score passes
        // it.
        PlayerPrefs.SetInt("BestScore0", 1000);
        PlayToGameOver(300);
        Do("send OnShareScoreFailedHandler", "wait 0.1");
        Assert.Equal("Unfortunately, share failed.", TextOf("ShareScoreResultPanel/DescriptionText"));
        Assert.Equal("Return", TextOf("ReceiveButton/Text"));
        // A failed share offers Return and leaves the score at 300.
        Do("click ReceiveButton", "wait 3");
        Assert.Equal(300, gm.mode.score);

        // Each success adds 500 for the first three: 800, 1300, 1800; the fourth offers Return and
        // keeps 1800. The best goes 1000, 1300, 1800, 1800.
        for (int i = 1; i <= 4; i++) {
            Do("send OnShareScoreSuccessHandler", "wait 0.1");
            Assert.Equal("Shared successfully", TextOf("ShareScoreResultPanel/DescriptionText"));
            Assert.Equal(i <= 3 ? "Get it" : "Return", TextOf("ReceiveButton/Text"));
            Do("click ReceiveButton", "wait 3");
            int bonus = 500 * System.Math.Min(i, 3);
            Assert.Equal(300 + bonus, gm.mode.score);
            Assert.Equal(System.Math.Max(1000, 300 + bonus), PlayerPrefs.GetInt("BestScore0"));
            Assert.Equal("Score: " + (300 + bonus), TextOf("GameOverPanel/ScoreText"));
        }
        // Four: every successful share counts, the failed one does not.
        Assert.Equal(4, PlayerPrefs.GetInt("ShareCount0"));
        Assert.NotEqual(string.Empty, PlayerPrefs.GetString("LastShareTime0"));

        // After darkening, an invalid result is expected to bring the game panel back and leave
        // the game-over panel at full alpha.
        gm.DarkenGameOverBackground();
        Do("send OnShareScoreInvalidHandler");
        Assert.True(gm.gameUIPanel.activeSelf);
        Assert.Equal(1f, gm.gameOverPanel.GetComponent<Image>().color.a);
    }

    [Fact]
    public void ShareMode_PanelLaterCloseShareAndResults() {
        Do("wait 1");
        // 0 marks Double mode as not yet shared, so its button shows the share panel instead of
        // starting.
        PlayerPrefs.SetInt("ModeShared1", 0);
        Do("click Mode1Button", "wait 0.1");
        Assert.True(gm.shareModePanel.activeSelf);
        Assert.StartsWith("Share \"Double mode\" with friends", TextOf("ShareModePanel/DescriptionText"));
        // Escape only closes the panel here; on the bare welcome screen it quits, as
        // EscapeOnWelcome_QuitsTheGame checks.
        Do("key escape", "wait 0.8");
        Assert.False(gm.shareModePanel.activeSelf);
        Assert.False(Host.quitRequested);
        Do("click Mode1Button", "click ShareModePanel/CloseButton", "wait 0.8");
        Assert.False(gm.shareModePanel.activeSelf);
        Assert.False(gm.isGameEntered);

        // Later enters the game without sharing.
        Do("click Mode1Button", "click LaterButton", "wait 4");
        Assert.Equal("Game", gm.display);
        Do("click GameUIPanel/HomeButton", "wait 0.6", "click ExitConfirmPanel/HomeButton", "wait 0.8");

        // Sharing logs analytics, calls shareMode with the name, mode index 1 and False, and
        // stores ModeShared1 = 1.
        Do("click Mode1Button", "click ShareModePanel/ShareButton", "wait 0.8");
        Assert.True(Logged("analytics: Event ShareMode:1"));
        Assert.True(Logged("android: com.unity3d.player.UnityPlayer.currentActivity.shareMode(\"Double mode\", 1, False)"));
        Assert.Equal(1, PlayerPrefs.GetInt("ModeShared1"));
        // A failed share offers Return, which leads back to the welcome screen.
        Do("send OnShareModeFailedHandler");
        Assert.Equal("Return", TextOf("ShareModeResultPanel/ReceiveButton/Text"));
        Do("click ReceiveButton", "wait 0.8");
        Assert.Equal("Welcome", gm.display);

        // A success starts the game with a 2000-point bonus as its score.
        Do("send OnShareModeSuccessHandler");
        Assert.Equal("Shared successfully", TextOf("ShareModeResultPanel/DescriptionText"));
        Do("click ReceiveButton", "wait 5");
        Assert.Equal("Game", gm.display);
        Assert.Equal(2000, gm.mode.score);
        Assert.Equal("2000", TextOf("GameUIPanel/ScoreText"));
    }

    [Fact]
    public void EscapeOnWelcome_QuitsTheGame() {
        Do("wait 0.5", "key escape");
        Assert.True(Host.quitRequested);
        // Exactly one onKillProcess line is logged.
        Assert.Single(Host.log, "analytics: onKillProcess");
    }

    [Fact]
    public void BackgroundResumeAndClose_ReachAnalytics() {
        // Each lifecycle command reaches analytics once, in order.
        Do("pause", "resume", "quit");
        Assert.Equal(new[] { "analytics: onPause", "analytics: onResume", "analytics: onKillProcess" },
            Host.log.Where(l => l.StartsWith("analytics: on")));
    }

    [Fact]
    public void RewardAd_WatchCancelAndCloseHideThePanel() {
        Do("wait 1");
        // The panel is opened directly with PlayInAnimation for each of the three buttons in turn.
        RewardAd ad = gm.rewardAdPanel.GetComponent<RewardAd>();
        foreach (string button in new[] { "WatchButton", "CancelButton", "RewardAdPanel/CloseButton" }) {
            ad.PlayInAnimation();
            Do("wait 1.1");
            Assert.Equal("Unlock Classic mode by watching vidio ads.", TextOf("RewardAdPanel/DescriptionText"));
            // While shown, the welcome panel is dimmed to alpha 0.5; any of the three buttons
            // hides the ad panel and clears the dimming.
            Assert.Equal(0.5f, gm.welcomeUIPanel.GetComponent<Image>().color.a);
            Do("click " + button, "wait 0.8");
            Assert.False(ad.isShowing);
            Assert.False(gm.rewardAdPanel.activeSelf);
            Assert.Equal(0f, gm.welcomeUIPanel.GetComponent<Image>().color.a);
        }
        // None of the three, Watch included, stores an unlock time or enters a game.
        Assert.Equal(string.Empty, PlayerPrefs.GetString("LastUnlockTime"));
        Assert.False(gm.isGameEntered);
    }

    [Fact]
    public void AnalyticsSample_ButtonsSendLevelStartAndFinish() {
        // example: true starts the analytics sample scene, whose start-up and log-enable calls are
        // already logged before any frame is run.
        player = new Player(example: true, keepPrefs: false);
        Assert.True(Logged("analytics: StartWithAppKeyAndChannelId app key App Store"));
        Assert.True(Logged("analytics: SetLogEnabled True"));
        // Its two buttons log level start and finish with the sample's level name.
        Do("click StartLevel", "click FinishLevel");
        Assert.True(Logged("analytics: GA.StartLevel your level name"));
        Assert.True(Logged("analytics: GA.FinishLevel your level name"));
    }
}
