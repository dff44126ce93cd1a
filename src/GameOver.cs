/*
 * Drives the game-over panel: it labels its texts and buttons for the current language, counts the
 * score and best score up on screen, and routes button clicks. Tweens change only the two counter
 * fields, and Update copies them into the labels that SetText finds. Scores and share data live in
 * PlayerPrefs under keys ending in the mode index. Sharing hands the game manager to the callback
 * classes, captures a screenshot and shares it a second later.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class GameOver : MonoBehaviour
{

	/// <summary>
	/// Has to be set before Start, because Init reads its mode index; the click handlers also cast
	/// it to IGameOverHandler.
	/// </summary>
	public Tetris mode { get; set; }
	/// <summary>
	/// Values shown by Update; tweens move them toward their targets so the labels count up.
	/// </summary>
	int scoreUpdating;
	int bestScoreUpdating;
	public GameObject coinImage;
	public GameObject bonusText;
	public GameObject shareScoreResultPanel;
	Text scoreText;
	Text bestSoreText;

    // Use this for initialization
    void Start()
    {
        Init();
    }

    public void Init()
    {       
        SetText();
        SetButtonText();
        PlayCoinAnimation();
        shareScoreResultPanel.SetActive(false);

        // A missing key reads as 0, so a mode never shared counts as no shares.
        int count = PlayerPrefs.GetInt("ShareCount" + mode.modeIndex);

        string lastShareTimeStr;
        // A missing time is replaced by DateTime.MinValue, so the parse below has a value and the
        // elapsed span is huge.
        if (PlayerPrefs.GetString("LastShareTime" + mode.modeIndex) == string.Empty)
             lastShareTimeStr = System.DateTime.MinValue.ToString();
        else
             lastShareTimeStr = PlayerPrefs.GetString("LastShareTime" + mode.modeIndex);
        
        System.DateTime lastShareTime = System.DateTime.Parse(lastShareTimeStr);
        System.TimeSpan sub = System.DateTime.Now.Subtract(lastShareTime);
        
        // Days counts whole days, so 23 hours gives 0 and 30 hours gives 1; this branch hides the
        // coin and bonus for shares within the last day once three have been made.
        if (sub.Days < 1 && count >= 3)
        {
            coinImage.SetActive(false);
            bonusText.SetActive(false);
        }
        else
        {
            coinImage.SetActive(true);
            bonusText.SetActive(true);
        }

        coinImage.SetActive(false);
        bonusText.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Both labels stay null until SetText finds children named ScoreText and BestScoreText, so
        // nothing is written before then.
        if (scoreText == null)
            return;

        if (bestSoreText == null)
            return;

        string scoringText = Common.IsChinese() ? "得分： " : "Score: ";
        scoreText.text = scoringText + scoreUpdating.ToString();

        string bestText = Common.IsChinese() ? "最佳：" : "Best: ";
        bestText += bestScoreUpdating.ToString();
        bestSoreText.text = bestText;
    }

    public void PlayScoreAnimation()
    {
        scoreUpdating = 0;
        // Both counters restart at 0 and reach their targets after 2 seconds, eased at both ends;
        // a missing best score reads as 0.
        DOTween.To(() => scoreUpdating, x => scoreUpdating = x, mode.score, 2f).SetEase(Ease.InOutSine);    
        
        bestScoreUpdating = 0;
        int bestScore = PlayerPrefs.GetInt("BestScore" + mode.modeIndex);
        DOTween.To(() => bestScoreUpdating, x => bestScoreUpdating = x, bestScore, 2f).SetEase(Ease.InOutSine);
    }

    public void PlayShareBonusScoreAnimation()
    {
        // The target is computed before mode.score is raised, so with a score of 100 and a bonus
        // of 50 the counter runs from 100 to 150 and mode.score ends at 150.
        scoreUpdating = mode.score;
        DOTween.To(() => scoreUpdating, x => scoreUpdating = x, mode.score + Common.shareScoreBonus, 2f).SetEase(Ease.InOutSine);

        mode.score += Common.shareScoreBonus;

        int bestScore = PlayerPrefs.GetInt("BestScore" + mode.modeIndex);
        // With a stored best of 120 the counter runs from 120 to 150 and 150 is saved; with 200 it
        // stays at 200.
        bestScoreUpdating = bestScore;

        // The stored best score takes the new score only when the bonus lifts it past the best.
        bestScore = System.Math.Max(bestScore, mode.score);
        PlayerPrefs.SetInt("BestScore" + mode.modeIndex, bestScore);
        DOTween.To(() => bestScoreUpdating, x => bestScoreUpdating = x, bestScore, 2f).SetEase(Ease.InOutSine);
    }

    public void PlayCoinAnimation()
    {
        // Adds 360 degrees about the local Y axis every 0.7 seconds; -1 loops forever. The spin of
        // an earlier game over is stopped first, so spins never stack.
        coinImage.GetComponent<RectTransform>().DOKill();
        coinImage.GetComponent<RectTransform>().DORotate(new Vector3(0f, 360f, 0f), 0.7f, RotateMode.LocalAxisAdd).SetLoops(-1);
    }

    void SetText()
    {       
        // Children are matched by object name, so renaming one in the scene leaves it with its
        // default text; every Text gets font sizing either way.
        var texts = GetComponentsInChildren<Text>();

        foreach (var text in texts)
        {
            Common.SetFontSize(text.gameObject);

            if (text.name == "GameTitleText")
            {
                text.text = Common.IsChinese() ? "一个都不能死-俄罗斯方块" : "MultiTetris";
            }
            else if (text.name == "ModeTitleText")
            {         
                string modeName = Common.GetModeName(mode.modeIndex);
                text.text = modeName;
            }
            else if (text.name == "ScoreText")
            {
                // Kept for Update, which writes the counters into these two labels each frame.
                scoreText = text;
            }
            else if (text.name == "BestScoreText")
            {
                bestSoreText = text;
            }
            else if (text.name == "BonusText")
            {
                text.text = "+"+Common.shareScoreBonus;
            }
        }
    }

    void SetButtonText()
    {
        var allButtons = GetComponentsInChildren<Button>();

        foreach (var button in allButtons)
        {
            // Takes the first Text under each button; buttons with other names keep their text but
            // still get font sizing.
            Text txt = button.gameObject.GetComponentInChildren<Text>();
            if (button.name == "HomeButton")
            {
                txt.text = Common.IsChinese() ? "主页" : "Home";
            }
            else if (button.name == "ReplayButton")
            {
                txt.text = Common.IsChinese() ? "重来" : "Restart";
            }
            else if (button.name == "ShareButton")
            {
                txt.text = Common.IsChinese() ? "炫耀" : "Share";
            }

            Common.SetFontSize(button.gameObject);
        }
    }

    public void OnReplayClick()
    {
        // Clicks are ignored while the share result panel is showing; the cast below throws if
        // mode does not implement IGameOverHandler.
        if (shareScoreResultPanel.GetComponent<ShareScoreResult>().isShowing)
            return;

        var handler = (IGameOverHandler)mode;
        handler.OnReplayClick();
    }

    public void OnGameOverReturnClick()
    {
        if (shareScoreResultPanel.GetComponent<ShareScoreResult>().isShowing)
            return;

        var handler = (IGameOverHandler)mode;
        handler.OnGameOverHomeClick();
    }

    public void OnShareClick()
    {
        if (shareScoreResultPanel.GetComponent<ShareScoreResult>().isShowing)
            return;

        int highScore = PlayerPrefs.GetInt("BestScore" + mode.gameManager.modeIndex.ToString());
        // Reports the mode, current score and stored best through Common before the screenshot is
        // taken.
        Common.UmengShareScore(mode.modeIndex, mode.score, highScore);

        // Hands the game manager to the static bridge and to IOSCallback, whose handlers read it
        // to find the result panels.
        IOSBridge.gameManager = mode.gameManager;
        IOSCallback ios = mode.gameManager.GetComponent<IOSCallback>();
        ios.gameManager = mode.gameManager;

        ShareAndroidScreenshot();
    }

    void ShareAndroidScreenshot()
    {
        Application.CaptureScreenshot(Common.screenshotName);
        // Invoke finds the method by its name string, so renaming ShareAndroidScreenshotInTime
        // breaks the delayed share without a compile error; Unity writes the capture at the end of
        // the frame, so the share runs a second later instead of at once.
        Invoke("ShareAndroidScreenshotInTime", 1f);
    }

    void ShareAndroidScreenshotInTime()
    {
        // Looks up NativeShare on the game manager and gives it the manager before sharing.
        var nativeShare = mode.gameManager.GetComponent<NativeShare>();                
        nativeShare.gameManager = mode.gameManager;
        nativeShare.ShareAndroid();
    }

   
}
