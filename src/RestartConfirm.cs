/*
 * Runs a panel that asks whether to restart or continue. Start localizes its two buttons, and
 * PlayInAnimation shows the panel and slides it down from above the game panel. Either button
 * fades it out; when the fade completes, the panel is hidden, the game background is brightened
 * and the matching IConfirmHandler method on the current mode is called. The mode property must be
 * set before PlayInAnimation or a click runs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
public class RestartConfirm : MonoBehaviour {

    // Use this for initialization
    void Start () {
		SetTextOfButtons();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    private void SetTextOfButtons(){
        // Buttons are told apart by GameObject name; any other button keeps its text but still
        // gets the 0.6 font size.
        Button[] buttons = gameObject.GetComponentsInChildren<Button>();
        foreach(Button button in buttons)
        {
            Text txt = button.gameObject.GetComponentInChildren<Text>();
            if (button.name == "RestartButton")
            {
                if (Common.IsChinese())
                {
                    txt.text = "重新开始";
                }
                else
                {
                    txt.text = "Restart";
                }
            }
            else if (button.name == "ContinueButton")
            {
                if (Common.IsChinese())
                {
                    txt.text = "继续上次";
                }
                else
                {
                    txt.text = "Continue";
                }
            }
            Common.SetFontSize(button.gameObject,0.6f);
        }
    }

    public Tetris mode { get; set; }
    /// <summary>
    /// True from PlayInAnimation until the fade-out completes, not just until a button is clicked.
    /// </summary>
    public bool isShowing = false;
 
    public void PlayInAnimation()
    {
        isShowing = true;
        gameObject.SetActive(true);
        mode.gameManager.DarkenGameBackground();
        float width = Common.GetWidth(mode.gameManager.gameUIPanel.GetComponent<RectTransform>());

        float gameUIPanelHight = Common.GetHight(mode.gameManager.gameUIPanel.GetComponent<RectTransform>());
        float bannerHight= mode.gameManager.exitConfirmPanel.GetComponent<RectTransform>().rect.height;
        // Starts half a banner height above the top of the game panel and ends at its vertical
        // centre; for a 1920-tall panel and a 200-tall banner, y goes from 2020 to 960.
        Vector3 position1 = new Vector3(width / 2, gameUIPanelHight+bannerHight/2, 0);
        Vector3 position2 = new Vector3(width / 2, gameUIPanelHight/2, 0);
        gameObject.transform.position = position1;
        // DOTween moves the panel to position2 over 1 second.
        gameObject.transform.DOMove(position2, 1);
    }
    /// <summary>
    /// Written by the click handlers and read when the fade completes, so it decides which
    /// IConfirmHandler method runs.
    /// </summary>
    private bool isRestartClicked=false;
    private void OnOutAnimationComplete(bool isHomeClicked)
    {
        isShowing = false; 
        gameObject.SetActive(false);
        mode.gameManager.BrightenGameBackground();
        Common.ResetPanelColor(gameObject, 1f);
        // A direct cast: if mode does not implement IConfirmHandler, this throws
        // InvalidCastException.
        IConfirmHandler confirmHandler = (IConfirmHandler)mode;
        if (isRestartClicked)
        {
            confirmHandler.OnRestartOfRestartConfirmClick();
        }
        else
        {
            confirmHandler.OnContinueOfRestartConfirmClick();
        }
    }
    public void OnContinueClick(){
        isRestartClicked=false;
        Tweener tweener=Common.PlayPanelFadeOutAnimation(gameObject,Common.durationPanelFade);
        // DOTween invokes this callback only when the fade of Common.durationPanelFade finishes,
        // so hiding and the mode callback wait for the animation.
        tweener.OnComplete(delegate()
        {
            OnOutAnimationComplete(isRestartClicked);
        });
    }
    public void OnRestartClick(){
        isRestartClicked=true;
        Tweener tweener=Common.PlayPanelFadeOutAnimation(gameObject,Common.durationPanelFade);
        tweener.OnComplete(delegate()
        {
            OnOutAnimationComplete(isRestartClicked);
        });
    }
}
