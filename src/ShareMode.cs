/*
 * Runs the panel that asks the player to share the current game mode from the welcome screen. Show
 * fills the texts in Chinese or English according to Common.IsChinese, darkens the background and
 * starts the coin spin. Each button fades the panel out first and acts in the OnComplete callback.
 * Share reports the mode through Common, calls the Android activity's shareMode method and records
 * the mode as shared in PlayerPrefs. Later also marks the game as entered and restarts the mode
 * button animation, and Close only brightens the background and hides the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShareMode : MonoBehaviour {
    public GameObject descriptionText;   
    public GameObject shareButton;
    public GameObject laterButton;
    public GameObject closeButton;
    public GameObject coinImage;
    public GameObject bonusText;
    public bool isShowing;
    public GameManager gameManager;

    void Start () { }
    void Update () { }

    void SetDescriptionText() {
        string modeName = Common.GetModeName(gameManager.modeIndex);
        // The Chinese text has every space removed after formatting, including any spaces inside
        // the mode name.
        string text = string.Format("分享\"{0}\"到微信朋友圈吧！\n跟朋友们比赛手速.\n(赠送{1}分)", 
            modeName, Common.shareModeBonus).Replace(" ", string.Empty);
        string textEn = string.Format("Share \"{0}\" with friends, enjoy the fun of MultiTetris! \n" +
            "(Earn {1} points)", modeName, Common.shareModeBonus);
        // Both texts are cut at the first '(', so the bracketed bonus line built by Format is not
        // part of what is shown.
        text = text.Split( new char[] { '(' })[0];
        textEn = textEn.Split( new char[] { '(' })[0];
        descriptionText.GetComponent<Text>().text = Common.IsChinese() ? text : textEn;
        float fontSize = Common.IsChinese() ? 0.18f : 0.16f;
        Common.SetFontSize(descriptionText, fontSize);
    }

    void SetButtonText() {        
        string shareZh = "分  享";
        string shareEn = "Share";
        shareButton.GetComponentInChildren<Text>().text = Common.IsChinese() ? shareZh : shareEn;
        Common.SetFontSize(shareButton, 0.6f);

        string laterZh = "以  后";
        string laterEn = "Later";
        laterButton.GetComponentInChildren<Text>().text = Common.IsChinese() ? laterZh : laterEn;
        float fontSize = Common.IsChinese() ? 0.6f : 0.6f;
        Common.SetFontSize(laterButton, fontSize);

        bonusText.GetComponent<Text>().text = "+" + Common.shareModeBonus;
        Common.SetFontSize(bonusText, 0.8f); 
    }

    public void Show() {
        isShowing = true;
        gameObject.SetActive(true);
        SetDescriptionText();
        SetButtonText();
        gameManager.DarkenWelcomeBackground();
        PlayCoinAnimation();
        // The coin and bonus text are hidden right after the spin starts, so the panel opens
        // without them.
        coinImage.SetActive(false);
        bonusText.SetActive(false);
    }

    public void PlayCoinAnimation() {
        // Adds a full turn around the local Y axis every 0.7 s; a loop count of -1 repeats it
        // without end. The spin of an earlier Show is stopped first, so spins never stack.
        coinImage.GetComponent<RectTransform>().DOKill();
        coinImage.GetComponent<RectTransform>().DORotate(new Vector3(0,360,0), 0.7f, RotateMode.LocalAxisAdd).SetLoops(-1);
    }

    public void OnShareClick() {
        Common.PlayPanelFadeOutAnimation(gameObject, Common.durationPanelFade).
            OnComplete(() => {
            isShowing = false;
            gameObject.SetActive(false);
            Common.ResetPanelColor(gameObject, 1f);

            Common.UmengShareMode(gameManager.modeIndex);
            // Passes the game manager to IOSBridge and to the IOSCallback component before the
            // native share starts.
            IOSBridge.gameManager = gameManager;
            IOSCallback iOSCallback = gameManager.GetComponent<IOSCallback>();
            iOSCallback.gameManager = gameManager;

            gameManager.BrightenWelcomeBackground();

            int modeIndex = gameManager.modeIndex;
            string modeName = Common.GetModeName(modeIndex);
            // Chinese names lose all spaces; other names lose only leading and trailing ones.
            modeName = Common.IsChinese() ? modeName.Replace(" ", string.Empty) : modeName.Trim();
            bool isChinese = Common.IsChinese();

            // Gets the current activity through the UnityPlayer class and calls its shareMode
            // method with the mode name, the index and the language flag.
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");   
            jo.Call("shareMode", modeName, modeIndex, isChinese);

            // save tag in disk to flag shared
            PlayerPrefs.SetInt("ModeShared" + gameManager.modeIndex, 1);
        });
    }

    public void OnLaterClick() {
        Common.PlayPanelFadeOutAnimation(gameObject, Common.durationPanelFade).
            OnComplete(() => {
            gameManager.BrightenWelcomeBackground();
            gameObject.SetActive(false);
            isShowing = false;
            Common.ResetPanelColor(gameObject, 1f);
            gameManager.isGameEntered = true;
            gameManager.PlayModeButtonRotateAnimation();
        });
    }

    public void OnCloseClick() {
        Common.PlayPanelFadeOutAnimation(gameObject, Common.durationPanelFade).
            OnComplete(() => {
            gameManager.BrightenWelcomeBackground();
            gameObject.SetActive(false);
            isShowing = false;
            Common.ResetPanelColor(gameObject, 1f);
        });
    }
}
