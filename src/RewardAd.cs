/*
 * Shows a prompt offering to unlock the current game mode by watching a Unity rewarded video.
 * PlayInAnimation localizes the texts, darkens the welcome background and slides the panel down
 * into the centre. The watch button fades the panel out and only then requests the ad; a Finished
 * result records an unlock time and notifies GameManager. Cancel and close fade the panel out and
 * brighten the background again, and isShowing tracks whether the panel is up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Advertisements;

public class RewardAd : MonoBehaviour {

	public GameObject descriptionText;
	public GameObject watchButton;
	public GameObject cancelButton;
	public GameObject closeButton;
	/// <summary>
	/// Set true when the panel slides in and false only once a fade-out completes, so it stays true
	/// while the fade is still running.
	/// </summary>
	public bool isShowing = false;
    public GameManager gameManager;

    // Use this for initialization
    void Start() {

    }

	// Update is called once per frame
	void Update () {
		
	}

	void SetDescriptionText() {
		string name = Common.GetModeName(gameManager.modeIndex);
		// The Chinese text drops the spaces from the mode name, while the English text keeps them.
		string zhDes = string.Format("观看视频广告以解锁{0}：体验不一样的俄罗斯方块！", name.Replace(" ", String.Empty));
		string enDes = string.Format("Unlock {0} by watching vidio ads.", name);
		descriptionText.GetComponent<Text>().text = Common.IsChinese() ? zhDes : enDes;
		Common.SetFontSize(descriptionText, 0.22f);
	}

	void SetButtonText() {
		string watchZh = "观   看";
		string watchEn = "watch";
		watchButton.GetComponentInChildren<Text>().text = Common.IsChinese() ? watchZh : watchEn;
		Common.SetFontSize(watchButton, 0.4f);
		string cancelZh = "取   消";
		string cancelEn = "Cancel";
		cancelButton.GetComponentInChildren<Text>().text = Common.IsChinese() ? cancelZh : cancelEn;
		Common.SetFontSize(cancelButton, 0.4f);
	}

    public void PlayInAnimation()
    {
		isShowing = true;
		gameObject.SetActive(true);
		SetDescriptionText();
		SetButtonText();
		gameManager.DarkenWelcomeBackground();
		float width = Common.GetWidth(gameManager.gameUIPanel.GetComponent<RectTransform>());
		float height = Common.GetHight(gameManager.gameUIPanel.GetComponent<RectTransform>());
		float confirmH = gameManager.exitConfirmPanel.GetComponent<RectTransform>().rect.height;
        // Starts above the top edge by half the exit-confirm panel's height; e.g. width 1080,
        // height 1920 and confirmH 400 give from (540, 2120) and end (540, 960), reached in one
        // second.
        Vector3 from = new Vector3(width / 2, height + confirmH / 2, 0);
        Vector3 end = new Vector3(width / 2, height / 2, 0);
        gameObject.transform.position = from;
        gameObject.transform.DOMove(end, 1f);
    }
	public void OnWatchClick() {
		// The ad is requested only after the fade finishes and the panel is hidden with its colour
		// reset, so the next slide-in starts fully opaque.
		Common.PlayPanelFadeOutAnimation(gameObject, Common.durationPanelFade).OnComplete(() => {
			isShowing = false;
			gameObject.SetActive(false);
			gameManager.BrightenWelcomeBackground();
			Common.ResetPanelColor(gameObject, 1f);
			ShowUnityRewardedAd();
		});
	}

	public void ShowUnityRewardedAd()
	{
		// If the zone is not ready, nothing is shown and no result callback arrives, so no unlock
		// happens.
		if (Advertisement.IsReady("rewardedVideoZone")) {
            var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideoZone", options);
		}
	}
	void HandleShowResult(ShowResult result) {
       switch (result) {
           case ShowResult.Finished: {
				   Debug.Log ("The ad was successfully shown.");
				   // Stored in the current culture's date format, so whatever reads it must parse
				   // that same format.
				   PlayerPrefs.SetString("LastUnlockTime", DateTime.Now.ToString());
                   gameManager.OnRawardAdFinished();
				   break;
			   }
           case ShowResult.Skipped: {
				   // Skipped and failed results grant nothing.
				   Debug.Log ("The ad was skipped before reaching the end.");
				   break;
			   }
           case ShowResult.Failed: {
				   Debug.LogError ("The ad failed to be shown.");
				   break;
               }
       }
   }

    public void OnCancelClick()
    {
		Common.PlayPanelFadeOutAnimation(gameObject, Common.durationPanelFade).OnComplete(() => {
			gameManager.BrightenWelcomeBackground();
			gameObject.SetActive(false);
			isShowing = false;
			Common.ResetPanelColor(gameObject, 1f);
		});
    }
	public void OnCloseClick() {
		Common.PlayPanelFadeOutAnimation(gameObject, Common.durationPanelFade).OnComplete(() => {
			gameManager.BrightenWelcomeBackground();
			gameObject.SetActive(false);
			isShowing = false;
			Common.ResetPanelColor(gameObject, 1f);
		});
	} 
}
