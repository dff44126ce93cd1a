/*
 * Runs the settings panel, with sensitivity and brightness sliders, a night toggle and a
 * restore-defaults toggle. Start localizes the labels and records the current control values. Each
 * change handler records them again and forwards the new value to mode through ISettingsHandler.
 * The restore toggle applies fixed defaults when on and the recorded values when off. Closing
 * fades the panel out and clears mode.pause, while the rate and about buttons hand off to Android
 * and to the about panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Settings : MonoBehaviour {

	public bool isShowing; 

	public GameObject sensitivitySlider;
	public GameObject brightnessSlider;
	public GameObject nightToggle;
	public GameObject defaultToggle;
	public GameObject closeButton;
	public GameObject rateButton;
	public GameObject aboutButton;

	/// <summary>
	/// Values the restore toggle applies when it is switched on.
	/// </summary>
	bool defaultNight = false;
    float defaultSensitivity = 0.5f;
    float defaultBrightness = 1f;

	/// <summary>
	/// Control values captured by the latest SetCurrentSettings call, reapplied when the restore
	/// toggle is switched off.
	/// </summary>
	float sensitivity;
    float brightness;
    bool night;

    /// <summary>
    /// Must be set before PlayInAnimation or any handler runs, and must implement ISettingsHandler,
    /// or the casts below throw InvalidCastException.
    /// </summary>
    public Tetris mode { get; set; }

	// Use this for initialization
	void Start () {
		// Any button label also reached by SetTextOfTexts is resized to 0.6 afterwards, because
		// SetTextOfButtons runs later.
		SetTextOfTexts();
		SetTextOfButtons();
		SetTextOfToggle();
		SetCurrentSettings();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void InitSensitivityTogggleValue() {
		// Maps mode.sensitivity onto the slider; e.g. a value 10 above the subtracted remainder
		// gives 0.5.
		float sensitivity = (mode.sensitivity - Common.sensitivityDefault % 10) / 20;
		sensitivitySlider.GetComponent<Slider>().value = sensitivity;
	}

	void SetCurrentSettings()
    {
        sensitivity = sensitivitySlider.GetComponent<Slider>().value;
        brightness = brightnessSlider.GetComponent<Slider>().value;
        night = nightToggle.GetComponent<Toggle>().isOn;
    }

	void SetTextOfTexts() {
		Text[] texts = gameObject.GetComponentsInChildren<Text>();
		foreach (Text item in texts) {
			Text t = item.gameObject.GetComponentInChildren<Text>();
			if (t.name == "SensitivityText") {
				t.text = Common.IsChinese() ? "方块灵敏度" : "Sensitivity";
			} else if (t.name == "BrightnessText") {
				t.text = Common.IsChinese() ? "屏幕亮度" : "Brightness";
			}
			Common.SetFontSize(t.gameObject);
		}
	}
	void SetTextOfButtons() {
		rateButton.GetComponentInChildren<Text>().text = Common.IsChinese() ? "评价意见" : "Rate the game";
		Common.SetFontSize(rateButton, 0.6f);
		aboutButton.GetComponentInChildren<Text>().text = Common.IsChinese() ? "关于我们" : "About us";
		Common.SetFontSize(aboutButton, 0.6f);
	}
	void SetTextOfToggle() {
		nightToggle.GetComponentInChildren<Text>().text = Common.IsChinese() ? " 夜间模式" : " Night mode";
		Common.SetFontSize(nightToggle);
		defaultToggle.GetComponentInChildren<Text>().text = Common.IsChinese() ? " 恢复默认" : " Default";
		Common.SetFontSize(defaultToggle);
	}
  
	public void PlayInAnimation() {
		isShowing = true;
		gameObject.SetActive(true);
		InitSensitivityTogggleValue();
		float width = Common.GetWidth(mode.gameManager.gameUIPanel.GetComponent<RectTransform>());
		float height = Common.GetHight(mode.gameManager.gameUIPanel.GetComponent<RectTransform>());
		float confirmH = mode.gameManager.exitConfirmPanel.GetComponent<RectTransform>().rect.height;
		Vector3 from = new Vector3(width / 2, height + confirmH / 2, 0);
		Vector3 end = new Vector3(width / 2, height / 2, 0);
		gameObject.transform.position = from;
		gameObject.SetActive(true);
		gameObject.transform.DOMove(end, 0.5f);

		// The about button is hidden for non-Chinese languages and is not reactivated here.
		if (!Common.IsChinese()) {
			aboutButton.SetActive(false);
		}
	}

	public void OnSensivitySlide() {
		SetCurrentSettings();
        float v = sensitivitySlider.GetComponent<Slider>().value;
        // Each handler first snapshots all controls, so turning restore off later brings back the
        // values as they stood after this change.
        ISettingsHandler h = (ISettingsHandler)mode;
        h.OnSensivitySlide(v);
	}
    public void OnBrightnessSlide() {
		SetCurrentSettings();
        float v = brightnessSlider.GetComponent<Slider>().value;
        ISettingsHandler h = (ISettingsHandler)mode;
        h.OnBrightnessSlide(v);
	}
    public void OnNightClick() {
		SetCurrentSettings();
        bool v = nightToggle.GetComponent<Toggle>().isOn;
        ISettingsHandler h = (ISettingsHandler)mode;
        h.OnNightClick(v);
	}
    public void OnRestoreClick() {
        Toggle tg = defaultToggle.GetComponent<Toggle>();
        bool isOn = tg.isOn;
        ISettingsHandler h = (ISettingsHandler)mode;
        if (isOn)
        {
            sensitivitySlider.GetComponent<Slider>().value = defaultSensitivity;
            h.OnSensivitySlide(defaultSensitivity);
            brightnessSlider.GetComponent<Slider>().value = defaultBrightness;
            h.OnBrightnessSlide(defaultBrightness);
            nightToggle.GetComponent<Toggle>().isOn = defaultNight;
            h.OnNightClick(defaultNight);
        }
        else
        {
            // Turning restore off reapplies the earlier snapshot, because this method itself does
            // not call SetCurrentSettings.
            sensitivitySlider.GetComponent<Slider>().value = sensitivity;
            h.OnSensivitySlide(sensitivity);
            brightnessSlider.GetComponent<Slider>().value = brightness;
            h.OnBrightnessSlide(brightness);
            nightToggle.GetComponent<Toggle>().isOn = night;
            h.OnNightClick(night);
        }
	}
    public void OnCloseClick() {
        Common.PlayPanelFadeOutAnimation(gameObject, Common.durationPanelFade).OnComplete(() => {
            isShowing = false;
            gameObject.SetActive(false);
            Common.ResetPanelColor(gameObject, 1f);
            // Gameplay resumes only after the fade finishes.
            mode.pause = false;
        });
	}   
	public void OnAboutClick() {
		mode.gameManager.aboutPanel.SetActive(true);
	}

	public void OnRateClick() {
		Umeng.Analytics.Event("rate");
		// Needs the Android player; after logging a rate event, it calls a rate method on the
		// current Unity activity.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("rate");
	}
}
