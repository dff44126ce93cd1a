/*
 * Runs a confirm panel over the game. PlayInAnimation marks it showing, darkens the background and
 * slides it down into the centre of the game UI panel. Home and Continue fade it out and then pass
 * the choice to mode, cast to IConfirmHandler. Close fades it out and clears mode.pause itself.
 * isShowing is set on entry and cleared on each exit path, and mode must be assigned before any of
 * these run.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ExitConfirm : MonoBehaviour {

	// Attributes

	public GameObject closeButton;
	public GameObject logoImage;

	// Getter&Setter

	public Tetris mode { get; set; }

	/// <summary>
	/// True from PlayInAnimation until an exit path finishes; OnOutAnimationComplete checks it so
	/// the handler runs once.
	/// </summary>
	public bool isShowing;

	// Events

	void Start () {

		SetTextOfButtons ();

	}

	void Update () {
		
	}

	void SetLogoImage(){

		if (Common.IsChinese ()) {
			this.logoImage.GetComponent<Image> ().sprite = Resources.Load ("logoconfirm_c", typeof(Sprite))as Sprite;
		} else {
			this.logoImage.GetComponent<Image> ().sprite = Resources.Load ("logoconfirm_e", typeof(Sprite))as Sprite;
		}

	}
		
	void SetTextOfButtons(){


		// Buttons are matched by GameObject name, so any button other than HomeButton or
		// ContinueButton keeps its text but still gets its font size set.
		Button[] buttons = this.gameObject.GetComponentsInChildren<Button> ();

		foreach (Button button in buttons) {

			Text buttonText = button.gameObject.GetComponentInChildren<Text> ();

			if (button.name == "HomeButton") {
				if (Common.IsChinese ()) {
					buttonText.text = "主页";

				} else {
					buttonText.text = "Home";
				}

			}else if (button.name == "ContinueButton") {
				if (Common.IsChinese ()) {
					buttonText.text = "继续";
				} else {
					buttonText.text = "Continue";
				}
			}

			float size = (Common.IsChinese()==true)? 0.75f: 0.5f;
			Common.SetFontSize(button.gameObject,size);
		}



	}
		

	// Function

	public void PlayInAnimation(){
		isShowing = true;
		this.gameObject.SetActive (true);

		mode.gameManager.DarkenGameBackground ();

		float swidth = Common.GetWidth(mode.gameManager.gameUIPanel.GetComponent<RectTransform>()); 
		float sheight = Common.GetHight(mode.gameManager.gameUIPanel.GetComponent<RectTransform>()); 


		float srcpos_y = mode.gameManager.exitConfirmPanel.GetComponent<RectTransform> ().rect.height;

		// The panel starts with its centre half its own height above sheight; for example, sheight
		// 1920 and a panel height of 600 give y 2220, sliding to 960 over 0.5 seconds.
		Vector3 srcPosition = new Vector3 (swidth/2, sheight + srcpos_y/2, 0);
		Vector3 destPosition = new Vector3 (swidth/2, sheight/2, 0);
		this.gameObject.transform.position = srcPosition;
		this.gameObject.transform.DOMove (destPosition, 0.5f, false);
	}

	void OnOutAnimationComplete(bool isHomeClicked){
		
		// A second click during the fade finds the panel already closed by the first.
		if (!isShowing) {
			return;
		}
		isShowing = false;
		this.gameObject.SetActive (false);
		mode.gameManager.BrightenGameBackground ();
		Common.ResetPanelColor (this.gameObject, 1.0f);

		// The hard cast throws if mode does not implement IConfirmHandler.
		IConfirmHandler handler = (IConfirmHandler)mode;
		if (isHomeClicked) {
			handler.OnHomeOfExitConfirmClick ();
		} else {
			handler.OnContinueOfExitConfirmClick ();
		}
	}

	// Call Back of Animation
	public void OnContinueClick(){

		Common.PlayPanelFadeOutAnimation(this.gameObject, Common.durationPanelFade).OnComplete(() => {
			// The first click's own choice runs; a second click during the fade is dropped.
			this.OnOutAnimationComplete(false);
		});
	}
		
	public void OnHomeClick(){

		Common.PlayPanelFadeOutAnimation(this.gameObject, Common.durationPanelFade).OnComplete(() => {
			this.OnOutAnimationComplete(true);
		});
	}


	public void OnCloseClick(){

		Common.PlayPanelFadeOutAnimation(this.gameObject, Common.durationPanelFade).OnComplete(() => {
			mode.gameManager.BrightenGameBackground();
			this.gameObject.SetActive(false);
			this.isShowing = false;
			Common.ResetPanelColor (this.gameObject, 1.0f);
			// Close skips the handler and the isShowing check, and clears pause directly.
			mode.pause = false;
		});

	}	
}
