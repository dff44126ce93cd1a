/*
 * Build creates the GameManager object first, then the prefab templates, then the welcome screen,
 * the game screen and each dialog. Along the way it stores every object a script reads in that
 * script's public field and attaches each button's click handler. Every panel except the welcome
 * panel is an inactive root. Children take absolute screen positions rather than positions
 * relative to their parent, so a button's label gets the button's own centre. Player later reads
 * gameManager for the display, the mode and IOSCallback, and changeHandlers for its slide and
 * toggle commands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Builds in code what the Unity scene and prefabs hold for this game: the objects behind the
// scripts' public fields, with the names the code compares, the components it gets, and the
// handler each button, slider and toggle calls. Sizes are screen pixels on a 1920x1080 screen.
public class Scene {
    /// <summary>
    /// Stays null in the example scene, where no GameManager is built.
    /// </summary>
    public GameManager gameManager;
    // The scene's wiring for sliders and toggles: the handler that runs after a user changes one.
    public readonly Dictionary<GameObject, Action> changeHandlers = new Dictionary<GameObject, Action>();

    /// <summary>
    /// The object is made at the root and then moved under parent when one is given; a null parent
    /// leaves it a root.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] components) {
        GameObject go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// RectTransform comes first in the component list because the cast on the size line needs
    /// go.transform to be a RectTransform. The position is set after parenting, in screen pixels.
    /// </summary>
    static GameObject UI(string name, GameObject parent, float x, float y, float width, float height, params Type[] components) {
        List<Type> types = new List<Type> { typeof(RectTransform) };
        types.AddRange(components);
        GameObject go = Make(name, parent, types.ToArray());
        ((RectTransform)go.transform).size = new Vector2(width, height);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    static GameObject Label(string name, GameObject parent, float x, float y, float width, float height) {
        return UI(name, parent, x, y, width, height, typeof(Text));
    }

    /// <summary>
    /// Every button gets an Image, a Button and a child named Text that covers the same rectangle,
    /// so Find can reach its label as NAME/Text. A null onClick adds no listener, and every game
    /// screen button passes null.
    /// </summary>
    static GameObject Button(string name, GameObject parent, float x, float y, float width, float height, Action onClick, params Type[] more) {
        List<Type> types = new List<Type> { typeof(Image), typeof(Button) };
        types.AddRange(more);
        GameObject go = UI(name, parent, x, y, width, height, types.ToArray());
        Label("Text", go, x, y, width, height);
        if (onClick != null) go.GetComponent<Button>().onClick.AddListener(onClick);
        return go;
    }

    /// <summary>
    /// Panels are roots centred on the screen at 960,540. An Image on an object with no parent is
    /// what Player.Show lists as a panel.
    /// </summary>
    static GameObject Panel(string name, float width, float height, bool active, params Type[] components) {
        List<Type> types = new List<Type> { typeof(Image) };
        types.AddRange(components);
        GameObject go = UI(name, null, 960, 540, width, height, types.ToArray());
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Every control is 500 by 80 and is keyed in changeHandlers, which Player's slide and toggle
    /// commands read. A toggle also gets a child Label text; a slider gets no child. Unlike the
    /// other builders this is an instance method, because it writes that dictionary.
    /// </summary>
    GameObject Control(string name, GameObject parent, float x, float y, Type type, Action onChange) {
        GameObject go = UI(name, parent, x, y, 500, 80, type);
        if (type == typeof(Toggle)) Label("Label", go, x, y, 500, 80);
        changeHandlers[go] = onChange;
        return go;
    }

    public static Scene Build() {
        Scene scene = new Scene();
        // IOSCallback and NativeShare sit on the same object as GameManager, so Player's send
        // command finds IOSCallback through gameManager. Each of them gets the manager set
        // directly.
        GameObject gmObj = Make("GameManager", null, typeof(GameManager), typeof(IOSCallback), typeof(NativeShare));
        GameManager gm = gmObj.GetComponent<GameManager>();
        scene.gameManager = gm;
        gmObj.GetComponent<IOSCallback>().gameManager = gm;
        gmObj.GetComponent<NativeShare>().gameManager = gm;
        Make("UmengManager", null, typeof(UmengManager));
        gm.background = Make("Background", null);

        BuildPrefabs(gm);

        // Welcome screen.
        gm.welcomeUIPanel = Panel("WelcomeUIPanel", 1920, 1080, true);
        gm.logoImage = UI("LogoImage", gm.welcomeUIPanel, 960, 860, 900, 260, typeof(Image));
        // The index i is the same in modeClicks, modeButtons and ModeSelect.modeIndex, so
        // Mode2Button calls OnMode2ButtonClick and has modeIndex 2. The buttons are 160 pixels
        // apart, at y 620, 460, 300 and 140, all at x -400, left of the screen's edge.
        Action[] modeClicks = { gm.OnMode0ButtonClick, gm.OnMode1ButtonClick, gm.OnMode2ButtonClick, gm.OnMode3ButtonClick };
        GameObject[] modeButtons = new GameObject[4];
        for (int i = 0; i < 4; i++) {
            modeButtons[i] = Button("Mode" + i + "Button", gm.welcomeUIPanel, -400, 620 - i * 160, 790, 135, modeClicks[i], typeof(ModeSelect));
            modeButtons[i].GetComponent<ModeSelect>().gameManager = gm;
            modeButtons[i].GetComponent<ModeSelect>().modeIndex = i;
        }
        gm.mode0Button = modeButtons[0];
        gm.mode1Button = modeButtons[1];
        gm.mode2Button = modeButtons[2];
        gm.mode3Button = modeButtons[3];

        // Game screen: the game UI buttons are registered by GameManager through EventTriggerListener.
        GameObject ui = gm.gameUIPanel = Panel("GameUIPanel", 1920, 1080, false);
        gm.gameUIPanel.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
        gm.pauseButton = Button("PauseButton", ui, 80, 1020, 120, 120, null);
        gm.homeButton = Button("HomeButton", ui, 220, 1020, 120, 120, null);
        gm.settingsButton = Button("SettingsButton", ui, 360, 1020, 120, 120, null);
        gm.moveEnableButton = Button("MoveEnableButton", ui, 1700, 1020, 120, 120, null);
        gm.groupSelectEnableButton = Button("GroupSelectEnableButton", ui, 1840, 1020, 120, 120, null);
        // The move and drop buttons start below the bottom edge, at y -300 and -500. The group
        // buttons, 150 wide at x -75 and 1995, lie just outside the left and right edges.
        gm.leftButton = Button("LeftButton", ui, 480, -300, 200, 200, null);
        gm.rightButton = Button("RightButton", ui, 1440, -300, 200, 200, null);
        gm.downButton1 = Button("DownButton1", ui, 480, -500, 200, 200, null);
        gm.downButton2 = Button("DownButton2", ui, 1440, -500, 200, 200, null);
        gm.groupLeftButton = Button("GroupLeftButton", ui, -75, 540, 150, 300, null);
        gm.groupRightButton = Button("GroupRightButton", ui, 1995, 540, 150, 300, null);
        gm.eventDisablePanel1 = UI("EventDisablePanel1", ui, 480, 60, 200, 120, typeof(Image));
        gm.eventDisablePanel2 = UI("EventDisablePanel2", ui, 1440, 60, 200, 120, typeof(Image));
        // ScoreText starts inactive, while MessageText starts active along with its panel.
        gm.scoreText = UI("ScoreText", ui, 960, 1020, 600, 100, typeof(Text), typeof(ScoreText));
        gm.scoreText.SetActive(false);
        gm.messageText = UI("MessageText", ui, 960, 60, 1200, 120, typeof(Text), typeof(MessageText));

        // Game over and its share result.
        GameObject over = gm.gameOverPanel = Panel("GameOverPanel", 1920, 1080, false, typeof(GameOver));
        GameOver gameOver = over.GetComponent<GameOver>();
        // These four labels are not stored in any field. This ScoreText shares its name with the
        // game screen's, so the PANEL/NAME form is needed while both panels are active.
        Label("GameTitleText", over, 960, 920, 1200, 120);
        Label("ModeTitleText", over, 960, 790, 800, 100);
        Label("ScoreText", over, 960, 660, 800, 100);
        Label("BestScoreText", over, 960, 540, 800, 100);
        gameOver.bonusText = Label("BonusText", over, 1480, 660, 200, 80);
        gameOver.coinImage = UI("CoinImage", over, 1640, 660, 80, 80, typeof(Image));
        // HomeButton, ContinueButton and CloseButton recur under several panels, so Player needs
        // the PANEL/NAME form whenever two of those panels are active at once.
        Button("HomeButton", over, 600, 260, 300, 120, gameOver.OnGameOverReturnClick);
        Button("ReplayButton", over, 960, 260, 300, 120, gameOver.OnReplayClick);
        Button("ShareButton", over, 1320, 260, 300, 120, gameOver.OnShareClick);
        // The share result sits inside the game over panel and starts inactive, so it counts as
        // active only while GameOverPanel is active too.
        GameObject shareScore = gameOver.shareScoreResultPanel = UI("ShareScoreResultPanel", over, 960, 540, 1000, 600, typeof(Image), typeof(ShareScoreResult));
        shareScore.SetActive(false);
        ShareScoreResult ssr = shareScore.GetComponent<ShareScoreResult>();
        ssr.gameManager = gm;
        ssr.descriptionText = Label("DescriptionText", shareScore, 960, 680, 800, 160);
        ssr.bonusText = Label("BonusText", shareScore, 900, 540, 200, 80);
        ssr.coinImage = UI("CoinImage", shareScore, 1060, 540, 80, 80, typeof(Image));
        ssr.ReceiveButton = Button("ReceiveButton", shareScore, 960, 360, 300, 120, ssr.OnReceiveClick);

        // Dialogs over the game.
        GameObject exit = gm.exitConfirmPanel = Panel("ExitConfirmPanel", 1000, 500, false, typeof(ExitConfirm));
        ExitConfirm exitConfirm = exit.GetComponent<ExitConfirm>();
        exitConfirm.logoImage = UI("LogoImage", exit, 960, 680, 600, 150, typeof(Image));
        Button("HomeButton", exit, 760, 440, 300, 120, exitConfirm.OnHomeClick);
        Button("ContinueButton", exit, 1160, 440, 300, 120, exitConfirm.OnContinueClick);
        exitConfirm.closeButton = Button("CloseButton", exit, 1420, 740, 80, 80, exitConfirm.OnCloseClick);

        GameObject restart = gm.restartConfirmPanel = Panel("RestartConfirmPanel", 1000, 500, false, typeof(RestartConfirm));
        RestartConfirm restartConfirm = restart.GetComponent<RestartConfirm>();
        Button("RestartButton", restart, 760, 540, 300, 120, restartConfirm.OnRestartClick);
        Button("ContinueButton", restart, 1160, 540, 300, 120, restartConfirm.OnContinueClick);

        GameObject settingsObj = gm.settingsPanel = Panel("SettingsPanel", 1000, 800, false, typeof(Settings));
        Settings settings = settingsObj.GetComponent<Settings>();
        Label("SensitivityText", settingsObj, 700, 840, 400, 80);
        settings.sensitivitySlider = scene.Control("SensitivitySlider", settingsObj, 1160, 840, typeof(Slider), settings.OnSensivitySlide);
        Label("BrightnessText", settingsObj, 700, 720, 400, 80);
        settings.brightnessSlider = scene.Control("BrightnessSlider", settingsObj, 1160, 720, typeof(Slider), settings.OnBrightnessSlide);
        // NightToggle's handler is OnNightClick and DefaultToggle's is OnRestoreClick; Player runs
        // each one after flipping isOn.
        settings.nightToggle = scene.Control("NightToggle", settingsObj, 760, 600, typeof(Toggle), settings.OnNightClick);
        settings.defaultToggle = scene.Control("DefaultToggle", settingsObj, 1160, 600, typeof(Toggle), settings.OnRestoreClick);
        settings.sensitivitySlider.GetComponent<Slider>().value = 0.5f;
        settings.brightnessSlider.GetComponent<Slider>().value = 1f;
        settings.rateButton = Button("RateButton", settingsObj, 760, 440, 300, 100, settings.OnRateClick);
        settings.aboutButton = Button("AboutButton", settingsObj, 1160, 440, 300, 100, settings.OnAboutClick);
        settings.closeButton = Button("CloseButton", settingsObj, 1420, 900, 80, 80, settings.OnCloseClick);

        GameObject about = gm.aboutPanel = Panel("AboutPanel", 1000, 800, false);
        // The about panel has no script: its close button's handler is a lambda that deactivates
        // the captured panel.
        Button("CloseButton", about, 1420, 900, 80, 80, () => about.SetActive(false));
        // The IAP panel is an inactive panel with no children.
        gm.iAPPanel = Panel("IAPPanel", 1000, 600, false);

        // Dialogs over the welcome screen.
        GameObject rewardObj = gm.rewardAdPanel = Panel("RewardAdPanel", 1000, 600, false, typeof(RewardAd));
        RewardAd reward = rewardObj.GetComponent<RewardAd>();
        reward.gameManager = gm;
        reward.descriptionText = Label("DescriptionText", rewardObj, 960, 640, 800, 200);
        reward.watchButton = Button("WatchButton", rewardObj, 760, 400, 300, 120, reward.OnWatchClick);
        reward.cancelButton = Button("CancelButton", rewardObj, 1160, 400, 300, 120, reward.OnCancelClick);
        reward.closeButton = Button("CloseButton", rewardObj, 1420, 790, 80, 80, reward.OnCloseClick);

        GameObject shareModeObj = gm.shareModePanel = Panel("ShareModePanel", 1000, 600, false, typeof(ShareMode));
        ShareMode shareMode = shareModeObj.GetComponent<ShareMode>();
        shareMode.gameManager = gm;
        shareMode.descriptionText = Label("DescriptionText", shareModeObj, 960, 660, 800, 200);
        shareMode.bonusText = Label("BonusText", shareModeObj, 900, 520, 200, 80);
        shareMode.coinImage = UI("CoinImage", shareModeObj, 1060, 520, 80, 80, typeof(Image));
        shareMode.shareButton = Button("ShareButton", shareModeObj, 760, 380, 300, 120, shareMode.OnShareClick);
        shareMode.laterButton = Button("LaterButton", shareModeObj, 1160, 380, 300, 120, shareMode.OnLaterClick);
        shareMode.closeButton = Button("CloseButton", shareModeObj, 1420, 790, 80, 80, shareMode.OnCloseClick);

        // Both result dialogs have a ReceiveButton, under different panels: ShareModeResultPanel
        // is a root, while ShareScoreResultPanel lies inside GameOverPanel.
        GameObject shareModeResultObj = gm.shareModeResultPanel = Panel("ShareModeResultPanel", 1000, 600, false, typeof(ShareModeResult));
        ShareModeResult smr = shareModeResultObj.GetComponent<ShareModeResult>();
        smr.gameManager = gm;
        smr.descriptionText = Label("DescriptionText", shareModeResultObj, 960, 660, 800, 200);
        smr.bonusText = Label("BonusText", shareModeResultObj, 900, 520, 200, 80);
        smr.coinImage = UI("CoinImage", shareModeResultObj, 1060, 520, 80, 80, typeof(Image));
        smr.receiveButton = Button("ReceiveButton", shareModeResultObj, 960, 380, 300, 120, smr.OnReceiveClick);
        return scene;
    }

    // Prefabs are templates under an inactive root; a copy made by Instantiate has no parent and is
    // active.
    static void BuildPrefabs(GameManager gm) {
        // The root is made inactive, so every template below it is inactive in the hierarchy and
        // stays out of Player's Find, Show and Cells.
        GameObject root = Make("Prefabs", null);
        root.SetActive(false);
        // This order fixes the indices used below: 0 O, 1 I, 2 T, 3 L, 4 J, 5 S, 6 Z, 7 A.
        string[] names = { "O", "I", "T", "L", "J", "S", "Z", "A" };
        GameObject[] shapes = new GameObject[8];
        GameObject[] tips = new GameObject[8];
        for (int i = 0; i < names.Length; i++) {
            shapes[i] = Make(names[i], root, typeof(Shape));
            shapes[i].GetComponent<Shape>().shapeName = names[i];
            // Each tip template is named after its shape with 1 appended, as O1 for O, and its
            // ShapeTip's shapeName is that same name.
            tips[i] = Make(names[i] + "1", root, typeof(ShapeTip));
            tips[i].GetComponent<ShapeTip>().shapeName = names[i] + "1";
            // A has one block and one tip block. Every other shape has four of each, named Block0
            // to Block3 and BlockTip0 to BlockTip3.
            int cells = names[i] == "A" ? 1 : 4;
            for (int b = 0; b < cells; b++) {
                Make("Block" + b, shapes[i], typeof(Block));
                Make("BlockTip" + b, tips[i], typeof(BlockTip));
            }
        }
        // Index 7 is A, so Block4A becomes an extra child of A only, next to its single Block0.
        Make("Block4A", shapes[7], typeof(Block4A));
        gm.O = shapes[0]; gm.I = shapes[1]; gm.T = shapes[2]; gm.L = shapes[3];
        gm.J = shapes[4]; gm.S = shapes[5]; gm.Z = shapes[6]; gm.A = shapes[7];
        gm.O1 = tips[0]; gm.I1 = tips[1]; gm.T1 = tips[2]; gm.L1 = tips[3];
        gm.J1 = tips[4]; gm.S1 = tips[5]; gm.Z1 = tips[6]; gm.A1 = tips[7];
        // The single-cell templates and the Spliter and GroupSelectTip templates hang under the
        // same inactive root.
        gm.blockbg = Make("Blockbg", root, typeof(Blockbg));
        gm.block = Make("Block", root, typeof(Block));
        gm.blockTip = Make("BlockTip", root, typeof(BlockTip));
        gm.spliter = Make("Spliter", root);
        gm.groupSelectTip = Make("GroupSelectTip", root);
        GameObject[] scores = new GameObject[4];
        // Each score template is named Score plus its value and shows a plus sign before that
        // value, as Score250 showing +250.
        int[] values = { 100, 250, 500, 1000 };
        for (int i = 0; i < 4; i++) {
            scores[i] = Make("Score" + values[i], root, typeof(Text));
            scores[i].GetComponent<Text>().text = "+" + values[i];
        }
        gm.score100 = scores[0]; gm.score250 = scores[1]; gm.score500 = scores[2]; gm.score1000 = scores[3];
    }

    // The analytics sample: one object holding src/Example.cs.
    public static Scene BuildExample() {
        // Only the Example object is created, with no GameManager, panels or prefabs, so the
        // returned scene has a null gameManager and an empty changeHandlers.
        Make("Example", null, typeof(Example));
        return new Scene();
    }
}
