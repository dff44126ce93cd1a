/*
 * Shows the panel that follows a share attempt and grants a share bonus per game mode, tracked in
 * PlayerPrefs under keys suffixed with the game manager's mode index. Show fills the texts from
 * shareSuccess and the stored share count, then decides whether the spinning coin and bonus are
 * visible. OnReceiveClick fades the panel out. After a successful share it updates the stored
 * count and last share time, then triggers the bonus animation on the game-over panel.
 * shareSuccess must be set before Show, since every text and visibility choice reads it.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShareScoreResult : MonoBehaviour 
{
	public GameManager gameManager;
	public GameObject descriptionText;
	public GameObject ReceiveButton;
	public GameObject coinImage;
	public GameObject bonusText;

	/// <summary>
	/// Set true in Show and false only once the fade-out in OnReceiveClick completes.
	/// </summary>
	public Boolean isShowing;
	/// <summary>
	/// Read by Show and OnReceiveClick; it decides the texts, the coin's visibility and whether the
	/// share is counted.
	/// </summary>
	public Boolean shareSuccess;

	void Start () {
	
	}
	
	void Update () {
	
	}

	void SetDescriptionText()
	{
		// The count is read before this share is added, since OnReceiveClick increments it. A
		// stored 2 therefore still promises a bonus, and a missing key reads as 0.
		int shareCount = PlayerPrefs.GetInt ("ShareCount" + gameManager.modeIndex); // 每天每种模式有三次机会获得分享奖励
		string text = shareSuccess ? (shareCount < 3 ? "分享成功！\n获得分数奖励：" : "分享成功！") : "很遗憾，\n分享失败了。";
		string textEn = shareSuccess ? "Shared successfully" : "Unfortunately, share failed.";
		descriptionText.GetComponent<Text> ().text = Common.IsChinese () ? text : textEn;
		float fontSize = shareSuccess ? 0.4f : 0.4f;
		Common.SetFontSize (descriptionText, fontSize);
		// The bonus text is filled even for a failed share; Show hides it in that case.
		bonusText.GetComponent<Text> ().text = "+" + Common.shareScoreBonus;
		Common.SetFontSize (bonusText, 0.8f);
	}

	void SetButtonText()
	{
		int shareCount = PlayerPrefs.GetInt ("ShareCount" + gameManager.modeIndex); // 每天每种模式有三次机会获得分享奖励
		// The reward label appears only while the stored count is below 3; otherwise the button
		// just returns.
		string text = shareSuccess ? (shareCount < 3 ? "领取奖励" : "返   回") : "返   回";
		string textEn = shareSuccess ? (shareCount < 3 ? "Get it" : "Return") : "Return";
		ReceiveButton.GetComponentInChildren<Text> ().text = Common.IsChinese () ? text : textEn;
		Common.SetFontSize (ReceiveButton, 0.6f);
	}

	public void Show() {
		isShowing = true;
		gameObject.SetActive (true);
		SetDescriptionText ();
		SetButtonText ();
		gameManager.DarkenGameOverBackground ();
		if (!shareSuccess) {
			coinImage.SetActive (false);
			bonusText.SetActive (false);
		} else {
			coinImage.SetActive (true);
			bonusText.SetActive (true);
			PlayCoinAnimation ();
			int shareCount = PlayerPrefs.GetInt ("ShareCount" + gameManager.modeIndex); // 每天每种模式有三次机会获得分享奖励
			if (shareCount < 3) {
				coinImage.SetActive (true);
				bonusText.SetActive (true);
			} else {
				coinImage.SetActive (false);
				bonusText.SetActive (false);
			}
		}
	}
	
	public void PlayCoinAnimation() {
		// SetLoops(-1) repeats without end, adding a full turn about local Y every 0.7 s. The spin
		// of an earlier Show is stopped first, so spins never stack.
		coinImage.GetComponent<RectTransform>().DOKill();
		coinImage.GetComponent<RectTransform>().DORotate(new Vector3(0, 360, 0), 0.7f, DG.Tweening.RotateMode.LocalAxisAdd).SetLoops(-1);
	}

	public void OnReceiveClick() {
		print ("return click");
		// Everything in the callback runs only after the fade tween completes.
		Common.PlayPanelFadeOutAnimation (gameObject, Common.durationPanelFade).OnComplete (() => 
        {
			gameManager.BrightenGameOverBackground ();
			gameObject.SetActive (false);
			isShowing = false;
			Common.ResetPanelColor (gameObject, 1f);
			// Texts are refreshed here, before the share count below is updated.
			SetDescriptionText ();
			SetButtonText ();
			if (shareSuccess) {
				string lastShareString;
				// A missing key reads as an empty string. DateTime.MinValue then gives a day
				// difference of at least 1, so the first share ever starts the count at 1.
				if (PlayerPrefs.GetString ("LastShareTime" + gameManager.modeIndex) == string.Empty) {
					lastShareString = DateTime.MinValue.ToString ();
				} else {
					lastShareString= PlayerPrefs.GetString ("LastShareTime" + gameManager.modeIndex);
				}
				// The time is written with ToString and read back with Parse, both using the
				// current culture's format.
				DateTime lastShareTime = DateTime.Parse (lastShareString);
				// Now is stored before the comparison, which uses the earlier time already parsed
				// into lastShareTime.
				PlayerPrefs.SetString ("LastShareTime" + gameManager.modeIndex, DateTime.Now.ToString ());
				TimeSpan timeSpan = DateTime.Now.Date.Subtract (lastShareTime.Date);
				// Days counts calendar days since the last share's day. A share later the same day
				// still counts up, the first one on a new day starts again at 1.
				if (timeSpan.Days >= 1) {
					gameManager.mode.countShareScore = 1;
					PlayerPrefs.SetInt ("ShareCount" + gameManager.modeIndex, 1);
				} else {
					gameManager.mode.countShareScore = PlayerPrefs.GetInt ("ShareCount" + gameManager.modeIndex);
					gameManager.mode.countShareScore++;
					PlayerPrefs.SetInt ("ShareCount" + gameManager.modeIndex, gameManager.mode.countShareScore);
				}
				// Trace: three shares on one day give counts 1, 2 and 3, each playing the
				// animation. A fourth gives 4 and nothing plays.
				if (gameManager.mode.countShareScore <= 3) {
					// 播放动画
					gameManager.gameOverPanel.GetComponent<GameOver>().PlayShareBonusScoreAnimation();
					// At the third share, the game-over panel's coin and bonus are hidden so it
					// offers no further bonus.
					if (gameManager.mode.countShareScore == 3)
					{
						gameManager.gameOverPanel.GetComponent<GameOver>().coinImage.SetActive(false);
						gameManager.gameOverPanel.GetComponent<GameOver>().bonusText.SetActive(false);
					}
				}
			}
		});
	}
}
