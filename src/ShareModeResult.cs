/*
 * Shows the result of a share for the current mode. shareSuccess must be set before Show, which
 * picks the Chinese or English texts and the button label from it and shows the spinning coin and
 * bonus only on success. Pressing the button fades the panel out, and on success it stores the
 * per-mode shared flag, records Common.shareModeBonus in gameManager.bonusShareMode for this mode
 * and marks the game as entered.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShareModeResult : MonoBehaviour {
    public GameManager gameManager;
    public GameObject descriptionText;   
    public GameObject receiveButton;
    public GameObject coinImage;
    public GameObject bonusText;
    public bool isShowing;
    /// <summary>
    /// Read by every text and visibility choice, so it must be set before Show is called.
    /// </summary>
    public bool shareSuccess;
    

    void Start () { }
    void Update () { }

    void SetDescriptionText() {
        string text = shareSuccess ? 
            "分享成功！\n获得分数奖励：" : "很遗憾，\n分享失败了。";
        string textEn = shareSuccess ? 
            "Shared successfully" :"Unfortunately, share failed.";

        descriptionText.GetComponent<Text>().text = 
            Common.IsChinese() ? text : textEn;
        float fontSize = shareSuccess ? 0.4f : 0.4f;
        Common.SetFontSize(descriptionText, fontSize);

        bonusText.GetComponent<Text>().text = "+" + Common.shareModeBonus;
        Common.SetFontSize(bonusText, 0.8f); 
    }

    void SetButtonText() {
        string text = shareSuccess ? "领取奖励" : "返  回";
        string textEn = shareSuccess ? "Get it" : "Return";
        receiveButton.GetComponentInChildren<Text>().text = 
            Common.IsChinese() ? text : textEn;
        Common.SetFontSize(receiveButton, 0.6f);
    }

    public void Show() {
        isShowing = true;
        gameObject.SetActive(true);
        SetDescriptionText();
        SetButtonText();
        // On failure the coin and bonus are hidden and no spin starts; on success both are shown
        // and the spin is restarted.
        if (!shareSuccess) {
            coinImage.SetActive(false);
            bonusText.SetActive(false);
        } else {
            coinImage.SetActive(true);
            bonusText.SetActive(true);
            PlayCoinAnimation();
        }
    }

    public void PlayCoinAnimation() {
        // The spin of an earlier Show is stopped first, so spins never stack.
        coinImage.GetComponent<RectTransform>().DOKill();
        coinImage.GetComponent<RectTransform>().DORotate(new Vector3(0,360,0), 0.7f, RotateMode.LocalAxisAdd).SetLoops(-1);
    }

    public void OnReceiveClick() {
        Common.PlayPanelFadeOutAnimation(gameObject, Common.durationPanelFade).
            OnComplete(() => {
            gameManager.BrightenWelcomeBackground();
            gameObject.SetActive(false);
            isShowing = false;
            Common.ResetPanelColor(gameObject, 1f);
            // Texts are rebuilt after the panel hides, from the same shareSuccess value.
            SetDescriptionText();
            SetButtonText();
            if (shareSuccess) {
                // Same per-mode key that the share prompt writes, so either path leaves this mode
                // flagged as shared.
                PlayerPrefs.SetInt("ModeShared" + gameManager.modeIndex, 1);
                gameManager.bonusShareMode[gameManager.modeIndex] = Common.shareModeBonus;
                gameManager.isGameEntered = true;
                gameManager.PlayModeButtonRotateAnimation();
            }
        });
    }
}
