using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
	public bool fingerEnable = true;

	public int modeIndex;
	public Tetris mode;
	public GameObject background;
	public GameObject logoImage;
	public GameObject blockbg;
	public GameObject block;
	public GameObject blockTip;
	public GameObject spliter;
	public GameObject groupSelectTip;
	public GameObject O;
	public GameObject I;
	public GameObject T;
	public GameObject L;
	public GameObject J;
	public GameObject S;
	public GameObject Z;
	public GameObject A;
	public GameObject O1;
	public GameObject I1;
	public GameObject T1;
	public GameObject L1;
	public GameObject J1;
	public GameObject S1;
	public GameObject Z1;
	public GameObject A1;
	public GameObject welcomeUIPanel;
	public GameObject gameUIPanel;
	public GameObject gameOverPanel;
	public GameObject aboutPanel;
	public GameObject mode0Button;
	public GameObject mode1Button;
	public GameObject mode2Button;
	public GameObject mode3Button;
	public GameObject leftButton;
	public GameObject rightButton;
	public GameObject downButton1;
	public GameObject downButton2;
	public GameObject groupLeftButton;
	public GameObject groupRightButton;
	public GameObject pauseButton;
	public GameObject homeButton;
	public GameObject settingsButton;
	public GameObject moveEnableButton;
	public GameObject groupSelectEnableButton;
	public GameObject eventDisablePanel1;
	public GameObject eventDisablePanel2;
	public GameObject[] modeButtons;
	public GameObject[] moveButtons;
	public GameObject[] groupButtons;
	public GameObject[] controlButtons;
	public GameObject[] eventDisablePanels;
	public GameObject scoreText;
	public GameObject messageText;
	public GameObject score100;
	public GameObject score250;
	public GameObject score500;
	public GameObject score1000;
	public GameObject exitConfirmPanel;
	public GameObject restartConfirmPanel;
	public GameObject settingsPanel;
	public GameObject iAPPanel;
	public GameObject rewardAdPanel;
	public GameObject shareModePanel;
	public GameObject shareModeResultPanel;
	public bool isGameEntered;
	public bool groupSelectEnabled;
	private Touch touch;
	private Dictionary<int, bool> touchValidDict = new Dictionary<int, bool>();
	private Dictionary<int, Vector3> beginFingerPosDict = new Dictionary<int, Vector3>();
	private Dictionary<int, Vector3> nowFingerPosDict = new Dictionary<int, Vector3>();
	private Dictionary<int, float> xOffsetDict = new Dictionary<int, float>();
	private Dictionary<int, float> yOffsetDict = new Dictionary<int, float>();
	private Dictionary<int, int> directionDict = new Dictionary<int, int>();
	private Dictionary<int, int> offsetDict = new Dictionary<int, int>();
	private Dictionary<int, bool> downFinishedDict = new Dictionary<int, bool>();
	private Dictionary<int, bool> isClickDict = new Dictionary<int, bool>();
	private Dictionary<int, int> groupTouchedDict = new Dictionary<int, int>();
	public bool isButtonClicked;
	public string display;
	public int[] bonusShareMode = new int[4];
	public bool isPurchased;
	public int countEnterWelcome;
	public string channel;
	[SerializeField]
	private string androidGameId = "YOUR_ANDROID_GAME_ID";
	[SerializeField]
	private string iosGameId = "YOUR_IOS_GAME_ID";
	[SerializeField]
	private bool testMode;

    void InitUnityAds() {
    	string gameId = null;
		#if UNITY_ANDROID
        	gameId = androidGameId;
        #elif UNITY_IOS
        	gameId = iosGameId;
        #endif
        if(Advertisement.isSupported && !Advertisement.isInitialized) {
	        Advertisement.Initialize(gameId, testMode);
	    }
	}

	void InitChannel() {
    	channel = "ku";
    }

	void InitUmeng() {
		Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", channel);
    }

    void InitShareMode() {
    	PlayerPrefs.SetInt("ModeShared" + 0, 1);
    	PlayerPrefs.SetInt("ModeShared" + 1, 1);
    	PlayerPrefs.SetInt("ModeShared" + 2, 1);
    	PlayerPrefs.SetInt("ModeShared" + 3, 1);
    }
    
    void Start() {
    	InitUnityAds();
    	InitChannel();
    	InitUmeng();
    	InitShareMode();
    	Welcome();
    }

	void Test() {
		modeIndex = 0;
		EnterGame();
	}

    public void Welcome() {
    	countEnterWelcome++;
    	ShowAdwoAd();
        display = "Welcome";
        isGameEntered = false;
        welcomeUIPanel.SetActive(true);
        logoImage.SetActive(true);
        gameUIPanel.SetActive(false);
        gameOverPanel.SetActive(false);
        iAPPanel.SetActive(false);
        rewardAdPanel.SetActive(false);
        shareModePanel.SetActive(false);
        shareModeResultPanel.SetActive(false);
        aboutPanel.SetActive(false);
        InitModeButtons();
        PlayLogoFadeInAnimation();
        PlayModeButtonInAnimation();
    }

    void ShowAdwoAd() {
    	if(countEnterWelcome > 1) {
    		Common.ShowAdwoInterstitialAd();
    	}
    }

    public void EnterGame() {
        display = "Game";
        welcomeUIPanel.SetActive(false);
        gameOverPanel.SetActive(false);
        gameUIPanel.SetActive(true);
        background.SetActive(true);
        InitUIControlArrays();
        InitUIButtonEvent();
    	CreateMode(modeIndex);
        mode.score = 0;
        mode.gameManager = this;
        mode.gameOver = false;
        mode.isBackgroundInitFinished = false;
        mode.currentGroup = 0;
        mode.InitBackground();
    }

    void InitUIControlArrays() {
    	groupButtons = new GameObject[] {
    		groupLeftButton, groupRightButton
    	};
    	moveButtons = new GameObject[] {
    		leftButton, rightButton, downButton1, downButton2
    	};
    	controlButtons = new GameObject[] {
    		pauseButton, homeButton, settingsButton, moveEnableButton, groupSelectEnableButton
    	};
    	eventDisablePanels = new GameObject[] {
    		eventDisablePanel1, eventDisablePanel2
    	};
    }

    void InitModeButtons() {
    	modeButtons = new GameObject[] {
    		mode0Button, mode1Button, mode2Button, mode3Button
    	};
    	for(var i=0; i<modeButtons.Length; i++) {
    		modeButtons[i].GetComponent<ModeSelect>().gameManager = this;
    		modeButtons[i].GetComponent<ModeSelect>().modeIndex = i;
    	}
    }

    void CreateMode(int modeIndex) {
    	switch(modeIndex) {
        case 0: {
            mode = gameObject.AddComponent<Mode0>();
            break;
        }
        case 1: {
            mode = gameObject.AddComponent<Mode1>();
            break;
        }
        case 2: {
            mode = gameObject.AddComponent<Mode2>();
            break;
        }
        case 3: {
            mode = gameObject.AddComponent<Mode3>();
            break;
        }
    	}
    }

    void Update() {
        if(display == "Welcome") {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                if(shareModeResultPanel.GetComponent<ShareModeResult>().isShowing) {
                    return;
                }
                else if(shareModePanel.GetComponent<ShareMode>().isShowing) {
                    shareModePanel.GetComponent<ShareMode>().OnCloseClick();
                    return;
                }
                else {
                    Application.Quit();
                }
            }
        }
        if (display == "Game") {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                OnUIControlClick(homeButton);
                return;
            }
            if(modeIndex != 0 && !groupSelectEnabled) {
                HandleGroupedTouchEvent();
            }
            else {
                HandleTouchEvent();
            }
        }
    }

	void HandleTouchEvent() {
		if(IsDialogPanelShowing()) {
			return;
		}
	    if ((Input.touchCount == 0) || (Input.touchCount > 2)) {
	        return;
	    }
		if (mode.gameOver) {
			return;
		}
		if (mode.pause) {
			return;
		}
	    ITouchHandler touchHandler = mode as ITouchHandler;
	    float sensitivity = mode.sensitivity;
	    for (int i = 0; i < Input.touchCount; i++) {
	        touch = Input.touches[i];
	        int touchId = touch.fingerId;
	        switch (touch.phase) {
	            case TouchPhase.Began: {
                    Shape shape = Common.GetCurrentShape(mode);
                    ShapeTip shapeTip = Common.GetCurrentShapeTip(mode);
	            	touchValidDict[touchId] = true;
	            	if(shape == null || shapeTip == null) {
	            		touchValidDict[touchId] = false;
	            		break;
	            	}
	                mode.currentShapeTouching = mode.currentShape;
	                directionDict[touchId] = 0;
	                offsetDict[touchId] = 0;
	                isClickDict[touchId] = true;
	                downFinishedDict[touchId] = false;
	                beginFingerPosDict[touchId] = touch.position;
	                break;
	            }
	            case TouchPhase.Moved: {
	            	if(!touchValidDict.ContainsKey(touchId)) {
	            		break;
	            	}
	            	if(!touchValidDict[touchId]) {
	            		break;
	            	}
	                if (mode.currentShape != mode.currentShapeTouching) {
	                	break;
	                }
	                UpdateFingerMoveParams(touchId, sensitivity);
	                if (offsetDict[touchId] == 0) {
	                    break;
	               	}
	               	int adjustedOffset = GetAdjustedMoveOffset(modeIndex, offsetDict[touchId]);
	                switch (directionDict[touchId]) {
	                    case 1: {
	                    	if(fingerEnable == false) break;
	                        touchHandler.OnMoveLeftTouch(adjustedOffset);
	                        break;
	                    }
	                    case 2: {
	                    	if(fingerEnable == false) break;
	                        touchHandler.OnMoveRightTouch(adjustedOffset);
	                        break;
	                    }
	                    case 4: {
	                    	if(fingerEnable == false) break;
	                        if (downFinishedDict[touchId]) {
	                            break;
	                        }
	                        touchHandler.OnMoveDownTouch();
	                        downFinishedDict[touchId] = true;
	                        break;
	                    }
	                    default:
	                        break;
	                }
                    beginFingerPosDict[touchId] = nowFingerPosDict[touchId];
	                break;
	            }
	            case TouchPhase.Ended: {
	            	if(!touchValidDict.ContainsKey(touchId)) {
	            		break;
	            	}
	            	if(!touchValidDict[touchId]) {
	            		break;
	            	}
	                if (mode.currentShape != mode.currentShapeTouching) {
	                	break;
	                }
	                if (isButtonClicked) {
	                    isButtonClicked = false;
	                    break;
	                }
	                if (isClickDict[touchId]) {
	                    touchHandler.OnRotateTouch();
	                }
	                break;
	            }
	        }
	    }
	}

	void HandleGroupedTouchEvent() {
		if(IsDialogPanelShowing()) {
			return;
		}
	    if ((Input.touchCount == 0) || (Input.touchCount > 4)) {
	        return;
	    }
		if (mode.gameOver) {
			return;
		}
		if (mode.pause) {
			return;
		}
	    IGroupedTouchHandler gTouchHandler = mode as IGroupedTouchHandler;
	    float sensitivity = mode.sensitivity;
	    for (int i = 0; i < Input.touchCount; i++) {
	        touch = Input.touches[i];
	        int touchId = touch.fingerId;
	        switch (touch.phase) {
	            case TouchPhase.Began: {
                    touchValidDict[touchId] = true;
                    for(var j=0; j<mode.currentShapes.Length; j++) {
                    	if(mode.currentShapes[j] == null) {
                    		touchValidDict[touchId] = false;
                    		break;
                    	}
                    }
                    if(!touchValidDict[touchId]) {
                    	break;
                    }
                    for(var j=0; j<mode.currentShapeTips.Length; j++) {
                    	if(mode.currentShapeTips[j] == null) {
                    		touchValidDict[touchId] = false;
                    		break;
                    	}
                    }
                    if(!touchValidDict[touchId]) {
                    	break;
                    }
                    groupTouchedDict[touchId] = GetGroup(touch.position);
                    var group = groupTouchedDict[touchId];
	                mode.currentShapesTouching[group] = mode.currentShapes[group];
	                directionDict[touchId] = 0;
	                offsetDict[touchId] = 0;
	                isClickDict[touchId] = true;
	                downFinishedDict[touchId] = false;
	                beginFingerPosDict[touchId] = touch.position;
	                break;
	            }
	            case TouchPhase.Moved: {
	            	if(!touchValidDict.ContainsKey(touchId)) {
	            		break;
	            	}
	            	if(!touchValidDict[touchId]) {
	            		break;
	            	}
	            	var group = groupTouchedDict[touchId];
	                if (mode.currentShapesTouching[group] != mode.currentShapes[group]) {
	                	break;
	                }
	                UpdateFingerMoveParams(touchId, sensitivity);
	                if (offsetDict[touchId] == 0) {
	                    break;
	               	}
	               	int adjustedOffset = GetAdjustedMoveOffset(modeIndex, offsetDict[touchId]);
	                switch (directionDict[touchId]) {
	                    case 1: {
	                    	if(fingerEnable == false) break;
	                        gTouchHandler.OnMoveLeftTouch(group, adjustedOffset);
	                        break;
	                    }
	                    case 2: {
	                    	if(fingerEnable == false) break;
	                        gTouchHandler.OnMoveRightTouch(group, adjustedOffset);
	                        break;
	                    }
	                    case 4: {
	                    	if(fingerEnable == false) break;
	                        if (downFinishedDict[touchId]) {
	                            break;
	                        }
	                        gTouchHandler.OnMoveDownTouch(group);
	                        downFinishedDict[touchId] = true;
	                        break;
	                    }
	                    default:
	                        break;
	                }
                    beginFingerPosDict[touchId] = nowFingerPosDict[touchId];
	                break;
	            }
	            case TouchPhase.Ended: {
	            	if(!touchValidDict.ContainsKey(touchId)) {
	            		break;
	            	}
	            	if(!touchValidDict[touchId]) {
	            		break;
	            	}
	            	var group = groupTouchedDict[touchId];
	                if (mode.currentShapesTouching[group] != mode.currentShapes[group]) {
	                	break;
	                }
	                if (isButtonClicked) {
	                    isButtonClicked = false;
	                    break;
	                }
	                if (isClickDict[touchId]) {
	                    gTouchHandler.OnRotateTouch(group);
	                }
	                break;
	            }
	        }
	    }
	}

	int GetAdjustedMoveOffset(int modeIndex, int offset) {
		int adjustedOffset = 0;
		switch(modeIndex) {
		case 0: {
			adjustedOffset = (offset > 1) ? 2 : 1;
			break;
		}
		case 1: {
			adjustedOffset = (offset > 2) ? 3 : ((offset > 1) ? 2 : 1);
			break;
		}
		case 2: {
			adjustedOffset = (offset > 3) ? 4 : ((offset > 2) ? 3 : ((offset > 1) ? 2 : 1));
			break;
		}
		case 3: {
			adjustedOffset = (offset > 4) ? 5 : ((offset > 3) ? 4 : ((offset > 2) ? 3 : ((offset > 1) ? 2 : 1)));
			break;
		}
		}
		return adjustedOffset;
	}

	void UpdateFingerMoveParams(int touchId, float sensitivity) {
        nowFingerPosDict[touchId] = touch.position;
        xOffsetDict[touchId] = Mathf.Abs(nowFingerPosDict[touchId].x - beginFingerPosDict[touchId].x);
        yOffsetDict[touchId] = Mathf.Abs(nowFingerPosDict[touchId].y - beginFingerPosDict[touchId].y);
        var x = xOffsetDict[touchId];
        var y = yOffsetDict[touchId];
        var height = Screen.height / sensitivity;
        if ((x < height) && (y < height)) {
            offsetDict[touchId] = 0;
            return;
        }
        isClickDict[touchId] = false;
        if (x / y > 1f) {
            offsetDict[touchId] = (int) (x / height);
            if (nowFingerPosDict[touchId].x < beginFingerPosDict[touchId].x) {
                directionDict[touchId] = 1;
            }
            else {
                directionDict[touchId] = 2;
            }
        }
        else {
            offsetDict[touchId] = (int) (y / height);
            if (nowFingerPosDict[touchId].y > beginFingerPosDict[touchId].y) {
                directionDict[touchId] = 3;
            }
            else {
                directionDict[touchId] = 4;
            }
        }
	}

	public int GetGroup(Vector3 position) {
        var stageWidth = Common.GetWidth(gameUIPanel.GetComponent<RectTransform>());
        int group = -1;
		switch(modeIndex) {
		case 1: {
			group = (position.x < stageWidth / 2f) ? 0 : 1;
			break;
		}
		case 2: {
			group = (position.x < stageWidth / 3f) ? 0 : (position.x < stageWidth * 2f / 3f) ? 1 : 2;
			break;
		}
		case 3: {
			group = (position.x < stageWidth / 4f) ? 0 : (position.x < stageWidth * 2f / 4f) ? 1 : (position.x < stageWidth * 3f / 4f) ? 2 : 3;
			break;
		}
		}
        return group;
	}

    void InitUIButtonEvent() {
    	for(var i=0; i<groupButtons.Length; i++) {
    		EventTriggerListener.Get(groupButtons[i].gameObject).onClick = OnUIControlClick;
    	}
    	for(var i=0; i<moveButtons.Length; i++) {
    		EventTriggerListener.Get(moveButtons[i].gameObject).onDown = OnUIControlDown;
    		EventTriggerListener.Get(moveButtons[i].gameObject).onUp = OnUIControlUp;
    	}
    	for(var i=0; i<controlButtons.Length; i++) {
    		EventTriggerListener.Get(controlButtons[i].gameObject).onClick = OnUIControlClick;
    	}
    	for(var i=0; i<eventDisablePanels.Length; i++) {
    		EventTriggerListener.Get(eventDisablePanels[i].gameObject).onDown = OnUIControlDown;
    	}
    }

    public void OnUIControlDown(GameObject go) {
    	if(IsDialogPanelShowing()) {
    		return;
    	}
        isButtonClicked = true;
		if (mode.gameOver) {
			return;
		}
		Shape shape = Common.GetCurrentShape(mode);
		ShapeTip shapeTip = Common.GetCurrentShapeTip(mode);
    	if(shape == null || shapeTip == null) {
    		return;
    	}
		mode.isButtonClicking = true;
        IUGUIHandler uguiHandler = mode as IUGUIHandler;
        if (go.name == "LeftButton") {
            uguiHandler.OnMoveLeftClick();
        }
        else if (go.name == "RightButton") {
            uguiHandler.OnMoveRightClick();
        }
        else if (go.name == "DownButton1" || go.name == "DownButton2") {
            uguiHandler.OnMoveDownClick();
        }
    }

    public void OnUIControlClick(GameObject go) {
    	if(IsDialogPanelShowing()) {
    		return;
    	}
        isButtonClicked = true;
        IUGUIHandler uguiHandler = mode as IUGUIHandler;
        if (go.name == "PauseButton") {
        	if(!mode.gameOver) {
	            uguiHandler.OnPauseClick();
	        }
	        return;
        }
        if (go.name == "HomeButton") {
            uguiHandler.OnHomeClick();
            return;
        }
        if (go.name == "SettingsButton") {
            uguiHandler.OnSettingsClick();
            return;
        }
        switch(modeIndex) {
        case 0: {
	        if (go.name == "MoveEnableButton") {
	            uguiHandler.OnMoveEnableClick();
	            return;
	        }
        	if(go.name == "EventDisablePanel1" || go.name == "EventDisablePanel2") {
        		break;
        	}
        	break;
        }
        case 1:
        case 2:
        case 3: {
	        IGroupSelectHandler groupSelectHandler = mode as IGroupSelectHandler;
	        if (go.name == "GroupSelectEnableButton") {
	            groupSelectHandler.OnGroupSelectEnableClick();
	            return;
	        }
	        if (go.name == "GroupLeftButton") {
	            groupSelectHandler.OnLeftGroupSelect();
	            return;
	        }
	        if (go.name == "GroupRightButton") {
	            groupSelectHandler.OnRightGroupSelect();
	            return;
	        }
        	if(go.name == "EventDisablePanel1" || go.name == "EventDisablePanel2") {
        		break;
        	}
        	break;
        }
        }
    }

    public void OnUIControlDrag(GameObject go, PointerEventData eventData) {
        isButtonClicked = true;
        go.transform.position = eventData.position;
    }

    public void OnUIControlUp(GameObject go) {
        mode.isButtonClicking = false;
    }
	
	public void DarkenGameBackground() {
        Common.ResetColor(gameUIPanel, 0.5f);
	}
	
	public void BrightenGameBackground() {
        Common.ResetColor(gameUIPanel, 0f);
	}
	
	public void DarkenWelcomeBackground() {
        Common.ResetColor(welcomeUIPanel, 0.5f);
	}
	
	public void BrightenWelcomeBackground() {
        Common.ResetColor(welcomeUIPanel, 0f);
	}
	
	public void DarkenGameOverBackground() {
        gameUIPanel.SetActive(false);
        welcomeUIPanel.SetActive(false);
        Common.ResetColor(gameOverPanel, 0.7f);
	}
	
	public void BrightenGameOverBackground() {
        gameUIPanel.SetActive(true);
        welcomeUIPanel.SetActive(true);
        Common.ResetColor(gameOverPanel, 1f);
	}
	
    void PlayLogoFadeInAnimation() {
    	SetLogoImage();
        Common.ResetColor(logoImage, 0f);
    	logoImage.GetComponent<Image>().DOFade(1f, 1f);
    }

    void SetLogoImage() {
    	if(Common.IsChinese()) {
			logoImage.GetComponent<Image>().sprite = Resources.Load("logo_c", typeof(Sprite)) as Sprite;
    	}
    	else {
			logoImage.GetComponent<Image>().sprite = Resources.Load("logo_e", typeof(Sprite)) as Sprite;
    	}
    }
	
    void PlayLogoFadeOutAnimation() {
    	logoImage.GetComponent<Image>().DOFade(0f, 1f);
    }

    void PlayModeButtonInAnimation() {
        Sequence seq = DOTween.Sequence();
        var width = Common.GetWidth(welcomeUIPanel.GetComponent<RectTransform>());
		float width0;
		var targetX = width * 0.75f;
		var allTime = 0.3f;
		for(var i=0; i<modeButtons.Length; i++) {
			GameObject go = modeButtons[i];
			var fontSize = Common.IsChinese() ? 0.75f : 0.50f;
			Common.SetFontSize(go, fontSize);
			width0 = go.GetComponent<RectTransform>().rect.width;
			go.transform.position = new Vector2(- width0 / 2f, go.transform.position.y);
			Tweener tw0 = go.GetComponent<RectTransform>().DOMoveX(targetX, allTime);
			tw0.SetEase(Ease.InSine);
			seq.Insert(i * Common.intervalModeButtonInOut, tw0);
		}
        seq.OnComplete(() => ShowRateReminder());
    }

    void ShowRateReminder() {
    }

    public void PlayModeButtonRotateAnimation() {
    	PlayModeButtonRotateAnimation(GetSelectedModeButton(modeIndex));
    }

    void PlayModeButtonRotateAnimation(GameObject go) {
        go.GetComponent<RectTransform>().DORotate(new Vector3(360f, 0f, 0f), 0.8f, RotateMode.LocalAxisAdd).OnComplete(() => {
	    	PlayModeButtonOutAnimation();
    		PlayLogoFadeOutAnimation();
	    });
    }

    public void OnMode0ButtonClick() {
    	if(isGameEntered) {
    		return;
    	}
		if (rewardAdPanel.GetComponent<RewardAd>().isShowing) {
			return;
		}
		if (shareModePanel.GetComponent<ShareMode>().isShowing) {
			return;
		}
    	modeIndex = 0;
    	isGameEntered = true;
    	Common.StartUmeng(modeIndex);
    	PlayModeButtonRotateAnimation();
    }

	public void OnMode1ButtonClick() {
    	if(isGameEntered) {
    		return;
    	}
		if (rewardAdPanel.GetComponent<RewardAd>().isShowing) {
			return;
		}
		if (shareModePanel.GetComponent<ShareMode>().isShowing) {
			return;
		}
    	modeIndex = 1;
		var modeShared = PlayerPrefs.GetInt("ModeShared" + modeIndex);
		if(modeShared == 0) {
            var shareMode = shareModePanel.GetComponent<ShareMode>();
            shareMode.gameManager = this;
            shareMode.Show();
			return;
		}

    	isGameEntered = true;
    	Common.StartUmeng(modeIndex);
    	PlayModeButtonRotateAnimation();
    }

	public void OnMode2ButtonClick() {
    	if(isGameEntered) {
    		return;
    	}
		if (rewardAdPanel.GetComponent<RewardAd>().isShowing) {
			return;
		}
		if (shareModePanel.GetComponent<ShareMode>().isShowing) {
			return;
		}
    	modeIndex = 2;
		var modeShared = PlayerPrefs.GetInt("ModeShared" + modeIndex);
		if(modeShared == 0) {
            var shareMode = shareModePanel.GetComponent<ShareMode>();
            shareMode.gameManager = this;
            shareMode.Show();
			return;
		}
    	isGameEntered = true;
    	Common.StartUmeng(modeIndex);
    	PlayModeButtonRotateAnimation();
    }

	public void OnMode3ButtonClick() {
    	if(isGameEntered) {
    		return;
    	}
		if (rewardAdPanel.GetComponent<RewardAd>().isShowing) {
			return;
		}
		if (shareModePanel.GetComponent<ShareMode>().isShowing) {
			return;
		}
    	modeIndex = 3;
		var modeShared = PlayerPrefs.GetInt("ModeShared" + modeIndex);
		if(modeShared == 0) {
            var shareMode = shareModePanel.GetComponent<ShareMode>();
            shareMode.gameManager = this;
            shareMode.Show();
			return;
		}
    	isGameEntered = true;
    	Common.StartUmeng(modeIndex);
    	PlayModeButtonRotateAnimation();
    }
	
	public void OnPurchaseConfirmed() {
		PlayModeButtonRotateAnimation();
	}
	
	public void OnRawardAdFinished() {
		PlayModeButtonRotateAnimation();
	}

    void PlayModeButtonOutAnimation() {
        Sequence seq = DOTween.Sequence();
        RectTransform rect;
        Tweener tw;
        var width0 = Common.GetWidth(welcomeUIPanel.GetComponent<RectTransform>());
		var targetX1 = width0 * 1.5f;
		var allTime = 0.2f;
        var go = GetSelectedModeButton(modeIndex);
        rect = go.GetComponent<RectTransform>();
        tw = rect.DOMoveX(targetX1, allTime);
        tw.SetEase(Ease.OutSine);
        seq.Insert(Common.intervalModeButtonInOut, tw);
        int startIndex = 0;
        for(var i=0; i<modeButtons.Length; i++) {
        	if(modeButtons[i] == go) {
        		startIndex = i;
        		break;
        	}
        }
        for (var j = 0; j < modeButtons.Length - 1; j++) {
            startIndex++;
            if (startIndex == modeButtons.Length) {
                startIndex = 0;
            }
            rect = modeButtons[startIndex].GetComponent<RectTransform>();
            tw = rect.DOMoveX(targetX1, allTime);
            tw.SetEase(Ease.OutSine);
            seq.Insert((j + 2) * Common.intervalModeButtonInOut, tw);
        }
        seq.OnComplete(() => EnterGame());
    }

    GameObject GetSelectedModeButton(int modeIndex) {
		GameObject go = null;
        switch(modeIndex) {
        	case 0: {
        		go = mode0Button;
				break;
        	}
			case 1: {
        		go = mode1Button;
				break;
        	}
			case 2: {
        		go = mode2Button;
				break;
        	}
			case 3: {
        		go = mode3Button;
				break;
        	}
        }
    	return go;
    }

    public bool IsDialogPanelShowing() {
    	if(exitConfirmPanel.GetComponent<ExitConfirm>().isShowing ||
			restartConfirmPanel.GetComponent<RestartConfirm>().isShowing ||
			settingsPanel.GetComponent<Settings>().isShowing) {
    		return true;
    	}
    	return false;
    }

    public void ClearBonusShareMode() {
    	bonusShareMode[modeIndex] = 0;
    }

}
