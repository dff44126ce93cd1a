/*
 * Sizes a mode-selection button from the welcome panel once at Start and labels it with the name
 * of its mode index.
 */
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
public class ModeSelect : MonoBehaviour {
	// Use this for initialization
	void Start () {
        SetSizeAndText();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    //Set size and text
    public GameManager gameManager;
    /// <summary>
    /// Set in the Inspector; it selects the label through Common.GetModeName, and it and
    /// gameManager must be set before Start runs.
    /// </summary>
    public int modeIndex;
	private void SetSizeAndText(){
        float welcomeUIPanelWidth = Common.GetWidth(gameManager.welcomeUIPanel.GetComponent<RectTransform>());
        float welcomeUIPanelHight = Common.GetHight(gameManager.welcomeUIPanel.GetComponent<RectTransform>());
       
        // Height is one eighth of the panel's height and width is 0.413299 of its width; a 1080 by
        // 1920 panel gives about 446 by 240.
        float buttonHight = welcomeUIPanelHight / 8f;
        float buttonWidth = welcomeUIPanelWidth * 0.413299f;
        RectTransform rtf=gameObject.GetComponent<RectTransform>();
        rtf.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, buttonWidth);
        rtf.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, buttonHight);
        // A negative left inset equal to the width puts the button's right edge on the parent's
        // left edge, so it starts fully outside the parent.
        rtf.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, -buttonWidth, buttonWidth);
        Common.SetFontSize(gameObject);
        gameObject.GetComponentInChildren<Text>().text = Common.GetModeName(modeIndex); ;
    }

	
}
