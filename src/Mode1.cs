/*
 * Runs a two-field falling-block game in which each of two side-by-side fields, 21 rows by 11
 * columns, has its own falling shape, preview queue and landed blocks, driven by one SpawnMoves
 * coroutine per field. InitBackground builds the fields, and its chain of animation callbacks
 * either calls Play at once or shows a continue/restart prompt whose buttons call Play. Play
 * restores or rerolls score, blocks and queues, then starts the coroutines, which wait for
 * isBackgroundInitFinished. Each landing runs a fixed pipeline: record the blocks, mark full rows,
 * drop the rest, animate points, then rebuild the derived coordinate sets that shapes and tips
 * read. State lives in static, lazily built per-field arrays, saved to PlayerPrefs on leaving and
 * emptied by CleanOnGameOver.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using System.Text;

/// <summary>
/// Game mode with two fields that also receives UI, touch, settings, confirm, group-select and
/// game-over callbacks through the listed interfaces; most input handlers act on the shape stored
/// in currentShapes for a field.
/// </summary>
public class Mode1 : Tetris, IConfirmHandler, IGameOverHandler, IGroupSelectHandler, IGroupedTouchHandler, ISettingsHandler, ITouchHandler, IUGUIHandler
{
    /// <summary>
    /// All the state below is static, so it is shared by every Mode1 instance and survives from one
    /// game to the next; each property allocates its array on first read, and CleanOnGameOver
    /// empties the per-field lists.
    /// </summary>
    static Vector3[] m_OriginPositions;
    /// <summary>
    /// One entry per field, set to -1 on first read through lastRandomIndexes.
    /// </summary>
    static int [] m_LastRandomIndexes;
    static Shape [] m_CurrentShapes;
    static ShapeTip [] m_CurrentShapeTips;
    static Shape [] m_CurrentShapesTouching;
    static List<Blockbg>[] m_Blockbgs;
    /// <summary>
    /// Landed shapes per field; DestroyObsoleteShapes drops those whose blocks array has become
    /// empty.
    /// </summary>
    static List<Shape>[] m_ShapesExists;
    /// <summary>
    /// Every block that has landed in a field; blocks in rows cleared by
    /// GetRowNumsAndMarkBlocksToRemove stay in the list flagged inactive, so readers check
    /// Block.active.
    /// </summary>
    static List<Block>[] m_BlocksExists;
    /// <summary>
    /// Pairs of [row, col] for the active blocks, rebuilt from m_BlocksExists by
    /// UpdateCoordinatesExists.
    /// </summary>
    static List<int[]>[] m_CoordinatesExists;
    /// <summary>
    /// Empty cells below the highest block of each column, rebuilt by UpdateCoordiantesHole and
    /// handed to the random shape pickers.
    /// </summary>
    static List<int[]>[] m_CoordinatesHole;
    /// <summary>
    /// Per field, one list of [row, col] pairs for each row, so a row's occupancy can be checked
    /// without scanning every coordinate.
    /// </summary>
    static List<int[]>[][] m_SubsetCoordinatesExists;
    /// <summary>
    /// Per column, the highest occupied row or -1; its maximum decides game over after each
    /// landing.
    /// </summary>
    static List<int>[] m_MaxRowsInBlocksExists;
    /// <summary>
    /// Per field, the upcoming shapes in order; slot 0 is the next one taken by
    /// GetFirstShapeFromQuene.
    /// </summary>
    static GameObject[][] m_PendingRandomShapeQuenes;
    static Vector3[][] m_PositionsPendingRandomShapes;
    static GameObject[] m_NewScoreTextObjs;
    static List<GameObject> m_Spliters;
    /// <summary>
    /// Blocks that fill both fields during the game-over reveal, kept so CleanOnGameOver can
    /// destroy them.
    /// </summary>
    static List<Block>[] m_Blocks4GameOver;
    static Vector2[] m_SpliterPositions;
    /// <summary>
    /// Number of shapes spawned per field since Play; round 0 is the only one that may restore a
    /// saved current shape.
    /// </summary>
    static int[] m_Rounds;

    /// <summary>
    /// Points of the latest line clear, set in UpdateScore; the animation callback receives its own
    /// copy as a parameter.
    /// </summary>
    int newScore;
    /// <summary>
    /// Frame drawn over the selected field while group selection is on; created in
    /// ShowGroupSelectedTip and required by SelectGroup.
    /// </summary>
    public GameObject groupSelectTip;

    public override int groupCount
    {
        // Two fields; every per-field array below is sized from this value.
        get { return 2; }
    }

    public override int modeIndex
    {
        get { return 1; }
    }

    public override int rowCount
    {
        // Rows count up from 0 at the bottom, since the game-over reveal places row i at
        // originPosition.y + i * blockScale; a block left in row 20 ends the game.
        get { return 21; }
    }

    public override int colCount
    {
        // With 11 columns, a full row's check value in GetRowNumsAndMarkBlocksToRemove is 66.
        get { return 11; }
    }

    public override float blockScale
    {
        // World size of one cell; field sizes used elsewhere are multiples of it, such as 21 *
        // 0.36 = 7.56 for the divider height.
        get { return 0.36f; }
    }

    public override GameManager gameManager
    {
        get;
        set;
    }

    public override bool gameOver
    {
        get;
        set;
    }

    public override bool pause
    {
        get;
        set;
    }

    /// <summary>
    /// True means a fresh start: InitScore, InitBlocksExists and the queue and current-shape
    /// loaders then ignore saved PlayerPrefs data, so it must be set before Play.
    /// </summary>
    public override bool isRestartConfirmed
    {
        get;
        set;
    }

    /// <summary>
    /// Loaded by InitSensitivity, changed by OnSensivitySlide, and written to PlayerPrefs by both
    /// that slider and SaveLayout.
    /// </summary>
    public override float sensitivity
    {
        get;
        set;
    }

    public override Vector3[] originPositions
    {
        get
        {
            // Lower-left cell of each field. Field 0 starts at x = -0.36 * 16 = -5.76, so its last
            // column lies at -5.76 + 10 * 0.36 = -2.16; field 1 starts at 0.36 * 6 = 2.16,
            // mirroring it around the divider at x = 0.
            if (m_OriginPositions == null)
            {
                m_OriginPositions = new Vector3[groupCount];
                m_OriginPositions[0] = new Vector3(-blockScale * (colCount + 5), -3.5f, 0f);
                m_OriginPositions[1] = new Vector3(blockScale * 6, -3.5f, 0f);
            }
            return m_OriginPositions;
        }
    }

    public virtual int[] lastRandomIndexes
    {
        get
        {
            if (m_LastRandomIndexes == null)
            {
                m_LastRandomIndexes = new int[groupCount];
                for (int i = 0; i < m_LastRandomIndexes.Length; i++)
                {
                    // The value -1 marks that no index has been recorded for the field yet.
                    m_LastRandomIndexes[i] = -1;
                }
            }
            return m_LastRandomIndexes;
        }
    }

    public override Shape[] currentShapes
    {
        get
        {
            if (m_CurrentShapes == null)
            {
                m_CurrentShapes = new Shape[groupCount];
            }
            return m_CurrentShapes;
        }
    }

    public override ShapeTip[] currentShapeTips
    {
        get
        {
            if (m_CurrentShapeTips == null)
            {
                m_CurrentShapeTips = new ShapeTip[groupCount];
            }
            return m_CurrentShapeTips;
        }
    }

    public override Shape[] currentShapesTouching
    {
        get
        {
            if (m_CurrentShapesTouching == null)
            {
                m_CurrentShapesTouching = new Shape[groupCount];
            }
            return m_CurrentShapesTouching;
        }
    }

    public virtual List<Blockbg>[] blockbgs
    {
        get
        {
            if (m_Blockbgs == null)
            {
                m_Blockbgs = new List<Blockbg>[groupCount];
                for (int i = 0; i < groupCount; i++)
                {
                    m_Blockbgs[i] = new List<Blockbg>();
                }
            }
            return m_Blockbgs;
        }
    }

    public virtual List<Shape>[] shapesExists
    {
        get
        {
            if (m_ShapesExists == null)
            {
                m_ShapesExists = new List<Shape>[groupCount];
                for (int i = 0; i < groupCount; i++)
                {
                    m_ShapesExists[i] = new List<Shape>();
                }
            }
            return m_ShapesExists;
        }
    }

    public virtual List<Block>[] blocksExists
    {
        get
        {
            if (m_BlocksExists == null)
            {
                m_BlocksExists = new List<Block>[groupCount];
                for (int i = 0; i < groupCount; i++)
                {
                    m_BlocksExists[i] = new List<Block>();
                }
            }
            return m_BlocksExists;
        }
    }

    public virtual List<int[]>[] coordinatesExists
    {
        get
        {
            if (m_CoordinatesExists == null)
            {
                m_CoordinatesExists = new List<int[]>[groupCount];
                for (int i = 0; i < groupCount; i++)
                {
                    m_CoordinatesExists[i] = new List<int[]>();
                }
            }
            return m_CoordinatesExists;
        }
    }

    public virtual List<int[]>[] coordinatesHole
    {
        get
        {
            if (m_CoordinatesHole == null)
            {
                m_CoordinatesHole = new List<int[]>[groupCount];
                for (int i = 0; i < groupCount; i++)
                {
                    m_CoordinatesHole[i] = new List<int[]>();
                }
            }
            return m_CoordinatesHole;
        }
    }

    public override List<int[]>[][] subsetsCoordinatesExists
    {
        get
        {
            if (m_SubsetCoordinatesExists == null)
            {
                m_SubsetCoordinatesExists = new List<int[]>[rowCount][];
                for (int i = 0; i < groupCount; i++)
                {
                    // Each field gets rowCount lists, one per row, filled by
                    // UpdateSubsetCoordinatesExists.
                    List<int[]>[] subsets = new List<int[]>[rowCount];
                    for (int j = 0; j < subsets.Length; j++)
                    {
                        subsets[j] = new List<int[]>();
                    }
                    m_SubsetCoordinatesExists[i] = subsets;
                }
            }
            return m_SubsetCoordinatesExists;
        }
    }

    public virtual List<int>[] maxRowsInBlocksExists
    {
        get
        {
            if (m_MaxRowsInBlocksExists == null)
            {
                m_MaxRowsInBlocksExists = new List<int>[groupCount];
                for (int i = 0; i < groupCount; i++)
                {
                    m_MaxRowsInBlocksExists[i] = new List<int>();
                }
            }
            return m_MaxRowsInBlocksExists;
        }
    }

    public virtual GameObject[][] pendingRandomShapeQuenes
    {
        get
        {
            if (m_PendingRandomShapeQuenes == null)
            {
                m_PendingRandomShapeQuenes = new GameObject[Common.pendingCount][];
                for (int i = 0; i < groupCount; i++)
                {
                    // Each field's queue holds Common.pendingCount slots, filled by
                    // InitPendingRandomShapeQuenes.
                    m_PendingRandomShapeQuenes[i] = new GameObject[Common.pendingCount];
                }
            }
            return m_PendingRandomShapeQuenes;
        }
    }

    public virtual Vector3[][] positionsPendingRandomShapes
    {
        get
        {
            if (m_PositionsPendingRandomShapes == null)
            {
                m_PositionsPendingRandomShapes = new Vector3[groupCount][];
                for (int i = 0; i < groupCount; i++)
                {
                    // Slot positions come from Common once per field and are reused for every
                    // queue shift.
                    m_PositionsPendingRandomShapes[i] = Common.GetPositionsPendingShape(this, i);
                }
                return m_PositionsPendingRandomShapes;
            }
            return m_PositionsPendingRandomShapes;
        }
    }

    public virtual GameObject[] newScoreTextObjs
    {
        get
        {
            if (m_NewScoreTextObjs == null)
            {
                m_NewScoreTextObjs = new GameObject[groupCount];
            }
            return m_NewScoreTextObjs;
        }
    }

    public virtual List<GameObject> spliters
    {
        get
        {
            if (m_Spliters == null)
            {
                m_Spliters = new List<GameObject>();
            }
            return m_Spliters;
        }
    }

    public virtual Vector2[] spliterPositions
    {
        get
        {
            if (m_SpliterPositions == null)
            {
                m_SpliterPositions = new Vector2[1];
                // One divider at the world origin, between the two fields.
                m_SpliterPositions[0] = new Vector3(0f, 0f); 
            }
            return m_SpliterPositions;
        }
    }


    public virtual List<Block>[] blocks4GameOver
    {
        get
        {
            if (m_Blocks4GameOver == null)
            {
                m_Blocks4GameOver = new List<Block>[groupCount];
                for (int i = 0; i < groupCount; i++)
                {
                    m_Blocks4GameOver[i] = new List<Block>(); 
                }
            }
            return m_Blocks4GameOver;
        }
    }

    public virtual int[] rounds
    {
        get
        {
            if (m_Rounds == null)
            {
                m_Rounds = new int[groupCount];
                for (int i = 0; i < m_Rounds.Length; i++)
                {
                    // Rounds start at 0; InitRounds resets them on every Play.
                    m_Rounds[i] = 0; 
                }
            }
            return m_Rounds;
        }
    }

    public override void InitBackground()
    {
        // Hides every button, panel and text first; the later in-animations bring them back in
        // stages.
        for (int i = 0; i < gameManager.groupButtons.Length; i++)
        {
            gameManager.groupButtons[i].SetActive(false);
        }
        for (int i = 0; i < gameManager.controlButtons.Length; i++)
        {
            gameManager.controlButtons[i].SetActive(false);
        }
        for (int i = 0; i < gameManager.moveButtons.Length; i++)
        {
            gameManager.moveButtons[i].SetActive(false);
        }
        gameManager.exitConfirmPanel.SetActive(false);
        gameManager.restartConfirmPanel.SetActive(false);
        gameManager.settingsPanel.SetActive(false);
        gameManager.scoreText.SetActive(false);
        gameManager.messageText.SetActive(false);
        // Resets to finger control so the hidden move buttons match the button sprite.
        InitMoveEnableButtonStatus();

        PlaySpliterAnimation();
        // Builds rowCount * colCount = 231 backgrounds per field, 462 in all, each growing from
        // zero scale; every tween is inserted at time 0, so all run together and the sequence ends
        // when the last one finishes.
        Sequence seq = DOTween.Sequence();
        for (int k = 0; k < groupCount; k++)
        {
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                {
                    GameObject newBlockbgObj = Instantiate(gameManager.blockbg);
                    Blockbg blockbg = newBlockbgObj.GetComponent<Blockbg>();
                    blockbg.row = i;
                    blockbg.col = j;
                    blockbg.mode = this;
                    blockbg.SetPosition(i, j, k);
                    newBlockbgObj.transform.localScale = new Vector3(0.0f, 0.0f, 1f);
                    Tweener tweener = newBlockbgObj.GetComponent<Transform>().DOScale(new Vector3(blockScale, blockScale, 1.0f), Common.durationBackgroundInit).SetEase(Ease.InOutSine);
                    seq.Insert(0, tweener);
                    blockbgs[k].Add(blockbg);
                }
            }
        }
        // Only after every background has grown does the startup chain move on to the buttons, the
        // score text and the game start.
        seq.OnComplete(OnBlockbgInitAnimationComplete);
    }

    void InitGroupSelectEnableButtonStatus()
    {
        // Turns group selection off and loads the sprite matching that state from Resources.
        gameManager.groupSelectEnabled = false;
        gameManager.groupSelectEnableButton.GetComponent<Image>().sprite = Resources.Load("groupselect_enable", typeof(Sprite)) as Sprite;
    }

    void InitMoveEnableButtonStatus()
    {
        // Finger control on, with the sprite OnMoveEnableClick shows for that state.
        gameManager.fingerEnable = true;
        gameManager.moveEnableButton.GetComponent<Image>().sprite = Resources.Load("movecontrol_enable", typeof(Sprite)) as Sprite;
    }

    void ShowGroupSelectedTip()
    {
        groupSelectTip = Instantiate(gameManager.groupSelectTip);
        // Sizes the frame one cell larger than the field each way: (11 + 1) * 0.36 = 4.32 wide and
        // (21 + 1) * 0.36 = 7.92 tall.
        groupSelectTip.transform.localScale = new Vector3((colCount + 1) * blockScale, (rowCount + 1) * blockScale, groupSelectTip.transform.localScale.z);
        Vector3 originPosition = originPositions[currentGroup];
        // Centres the frame on the middle cell; integer division gives colCount / 2 = 5 and
        // rowCount / 2 = 10, offsets of 1.8 and 3.6 from the origin.
        groupSelectTip.transform.position = new Vector3(originPosition.x + blockScale * (colCount / 2), originPosition.y + blockScale * (rowCount / 2), groupSelectTip.transform.position.z);
        groupSelectTip.SetActive(true);
    }

    void HideGroupSelectedTip()
    {
        // Only hides the frame; the object itself is destroyed in CleanOnGameOver.
        if(groupSelectTip != null)
        {
            groupSelectTip.SetActive(false);
        }
    }

    public void PlaySpliterAnimation()
    {
        for (int i = 0; i < spliterPositions.Length; i++)
        { 
            GameObject spliterObj = Instantiate(gameManager.spliter);
            spliterObj.transform.position = spliterPositions[i];
            spliterObj.transform.localScale = new Vector3(blockScale / 8, 0f);
            spliterObj.transform.DOScaleY(rowCount * blockScale, Common.durationBackgroundInit);
            // Kept in spliters so CleanOnGameOver can destroy it.
            spliters.Add(spliterObj);
        }
    }

    void SelectGroup(int group)
    {
        currentGroup = group;
        Vector3 originPosition = originPositions[currentGroup];
        // Uses the same centre as ShowGroupSelectedTip, so the frame must already exist; it glides
        // there in 0.1 seconds.
        Vector3 destination = new Vector3(originPosition.x + blockScale * (colCount / 2), originPosition.y + blockScale * (rowCount / 2), groupSelectTip.transform.position.z);
        groupSelectTip.GetComponent<Transform>().DOMove(destination, 0.1f);
    }

    void PlayScoreTextInAnimation()
    {
        // Places the score text half its height above the panel top and slides it down to sit half
        // its height inside, so it enters from off screen.
        float hight = Common.GetHight(gameManager.gameUIPanel.GetComponent<RectTransform>());
        var scoreTextObj = gameManager.scoreText;
        float scoreTextObjHight = scoreTextObj.GetComponent<RectTransform>().rect.height;
        Vector3 position = new Vector3(scoreTextObj.transform.position.x, scoreTextObjHight / 2 + hight, 0);
        scoreTextObj.transform.position = position;
        Tweener tweener1 = scoreTextObj.GetComponent<RectTransform>().DOMoveY(-scoreTextObjHight / 2 + hight, Common.durationBackgroundInit);
        // The text is activated and filled only after the slide ends.
        tweener1.OnComplete(OnScoreTextAnimiationComplete);
    }

    void OnScoreTextAnimiationComplete()
    {
        gameManager.scoreText.SetActive(true);
        gameManager.scoreText.GetComponent<ScoreText>().gameManager = gameManager;
        gameManager.scoreText.GetComponent<ScoreText>().InitText();
    }

    void PlayMessageTextInAnimation()
    {
        var messageTextObj = gameManager.messageText;
        messageTextObj.SetActive(true);
        messageTextObj.GetComponent<MessageText>().InitText();
        float messageTextObjHight = messageTextObj.GetComponent<RectTransform>().rect.height;
        // Mirrors the score text from below: it starts centred at minus half its height and rises
        // to plus half its height.
        Vector3 messageTextObjPosition = new Vector3(messageTextObj.transform.position.x, -messageTextObjHight / 2, 0);
        messageTextObj.transform.position = messageTextObjPosition;
        messageTextObj.GetComponent<RectTransform>().DOMoveY(messageTextObjHight / 2, Common.durationBackgroundInit);
    }

    void PlayUIButtonsInAnimation()
    {
        // Activates the control buttons first so they are visible while they slide in.
        SetControlButtonsActive();
        float hight = Common.GetHight(gameManager.gameUIPanel.GetComponent<RectTransform>());
        Sequence seq = DOTween.Sequence();
        for (int i = 0; i < gameManager.controlButtons.Length; i++)
        {
            GameObject uiButtonObj = gameManager.controlButtons[i];
            float uiButtonObjHight = uiButtonObj.GetComponent<RectTransform>().rect.height;
            Vector3 position = new Vector3(uiButtonObj.transform.position.x, uiButtonObjHight / 2 + hight, 0);
            uiButtonObj.transform.position = position;
            // Each button drops from just above the panel to just inside its top edge; all tweens
            // are inserted at time 0, so the buttons move together.
            Tweener tweener = uiButtonObj.GetComponent<RectTransform>().DOMoveY(-uiButtonObjHight / 2 + hight, Common.durationBackgroundInit);
            seq.Insert(0, tweener);
        }
        // Completion sets isBackgroundInitFinished, which releases the SpawnMoves coroutines
        // waiting after Play.
        seq.OnComplete(OnUIButtonAnimationComplete);
    }

    public void SetControlButtonsActive()
    {
        for (int i = 0; i < gameManager.controlButtons.Length; i++)
        {
            GameObject obj = gameManager.controlButtons[i];
            // The two toggle buttons are matched by GameObject name and left inactive here.
            if (obj.name == "MoveEnableButton")
            {
                continue;
            }
            if(obj.name == "GroupSelectEnableButton")
            {
                continue;
            }
            obj.SetActive(true);
        }
    }

    void OnBlockbgInitAnimationComplete()
    {
        // An empty or "true" flag means there is no saved game to continue, so play starts at once
        // with fresh state; "false", written by SaveLayout, brings up the prompt whose buttons
        // call OnRestartOfRestartConfirmClick or OnContinueOfRestartConfirmClick.
        string lastGameOver = PlayerPrefs.GetString("LastGameOver" + modeIndex);
        // The button and score animations start in both cases; Play may run first, but its
        // coroutines wait for the button animation to finish.
        PlayUIButtonsInAnimation();
        PlayScoreTextInAnimation();
        if (lastGameOver == string.Empty || lastGameOver == "true")
        {
            isRestartConfirmed = true;
            Play();
            return;
        }
        var restartConfirm = gameManager.restartConfirmPanel.GetComponent<RestartConfirm>();
        restartConfirm.mode = this;
        restartConfirm.PlayInAnimation();
    }

    void OnUIButtonAnimationComplete()
    {
        isBackgroundInitFinished = true;
    }

    public void PlayGroupButtonsInAnimation(float duration, TweenCallback callback)
    {
        // The left button enters from off the left edge at x = -w/2 to x = w/2, and the right one
        // goes from width + w/2 to width - w/2, where w is each button's rect width.
        float width = Common.GetWidth(gameManager.gameUIPanel.GetComponent<RectTransform>());
        float groupButtonWidth;
        var groupLeftButtonObj = gameManager.groupLeftButton;
        Vector3 position = groupLeftButtonObj.transform.position;
        groupButtonWidth = groupLeftButtonObj.GetComponent<RectTransform>().rect.width;
        Vector3 newPosition = new Vector3(-groupButtonWidth / 2, position.y, position.z);
        groupLeftButtonObj.transform.position = newPosition;
        groupLeftButtonObj.SetActive(true);
        Tweener tweener1 = groupLeftButtonObj.GetComponent<RectTransform>().DOMoveX(groupButtonWidth / 2, Common.durationBackgroundInit);

        var groupRightButtonObj = gameManager.groupRightButton;
        position = groupRightButtonObj.transform.position;
        groupButtonWidth = groupRightButtonObj.GetComponent<RectTransform>().rect.width;
        Vector3 newPosition2 = new Vector3(width + groupButtonWidth / 2, position.y, position.z);
        groupRightButtonObj.transform.position = newPosition2;
        groupRightButtonObj.SetActive(true);
        Tweener tweener2 = groupRightButtonObj.GetComponent<RectTransform>().DOMoveX(-groupButtonWidth / 2 + width, Common.durationBackgroundInit);
        // The callback, which may be null, follows only the right button's tween; both tweens last
        // Common.durationBackgroundInit.
        tweener2.OnComplete(callback);
    }

    public void PlayGroupButtonsOutAnimation(float duration)
    {
        float width = Common.GetWidth(gameManager.gameUIPanel.GetComponent<RectTransform>());
        float groupButtonWidth;
        var groupLeftButtonObj = gameManager.groupLeftButton;
        groupButtonWidth = groupLeftButtonObj.GetComponent<RectTransform>().rect.width;
        groupLeftButtonObj.GetComponent<RectTransform>().DOMoveX(-groupButtonWidth / 2, Common.durationBackgroundInit);

        var groupRightButtonObj = gameManager.groupRightButton;
        groupButtonWidth = groupRightButtonObj.GetComponent<RectTransform>().rect.width;
        // Reverses the in-animation by moving each button back just past its screen edge; the
        // buttons stay active.
        groupRightButtonObj.GetComponent<RectTransform>().DOMoveX(groupButtonWidth / 2 + width, Common.durationBackgroundInit);
    }

    public void PlayMoveButtonsInAnimation(float duration, TweenCallback callback)
    {
        float width = Common.GetWidth(gameManager.gameUIPanel.GetComponent<RectTransform>());
        float height = Common.GetHight(gameManager.gameUIPanel.GetComponent<RectTransform>());
        // Button height h sets the vertical spacing between the two rows of move buttons.
        float h = gameManager.leftButton.GetComponent<RectTransform>().rect.height;
        // Start points lie above the panel top (height + ...); button i takes entry i, so
        // gameManager.moveButtons holds at most four buttons.
        Vector3[] originVects = new Vector3[]{
            new Vector3(width / 6, height + h + h / 2, 0),
            new Vector3(width * 6 / 7, height + h + h / 2, 0),
            new Vector3(width / 7, height + h / 2 - h / 7, 0),
            new Vector3(width * 6 / 7, height + h / 2 - h / 7, 0)
        };
        // End points form two rows around mid-height, at x = width/7 and at 6/7 of the width.
        Vector3[] destVects = new Vector3[]{
            new Vector3(width / 7, height / 2 + h + h / 2, 0),
            new Vector3(width * 6 / 7, height / 2 + h + h / 2, 0),
            new Vector3(width / 7, height / 2 + h / 2 - h / 7, 0),
            new Vector3(width * 6 / 7, height / 2 + h / 2 - h / 7, 0)
        };
        for (int i = 0; i < gameManager.moveButtons.Length; i++)
        {
            GameObject moveButtonObj = gameManager.moveButtons[i];
            moveButtonObj.SetActive(true);
            moveButtonObj.transform.position = originVects[i];
            Tweener tweener = moveButtonObj.transform.DOMove(destVects[i], duration).SetEase(Ease.OutBounce);
            // Only the last button's tween carries the callback, so it fires once, when that
            // button lands.
            if (i == (gameManager.moveButtons.Length - 1))
            {
                tweener.OnComplete(callback);
            }
        }
    }

    public void PlayMoveButtonsOutAnimation(float duration)
    {
        float width = Common.GetWidth(gameManager.gameUIPanel.GetComponent<RectTransform>());
        float height = Common.GetHight(gameManager.gameUIPanel.GetComponent<RectTransform>());
        float h = gameManager.leftButton.GetComponent<RectTransform>().rect.height;
        // Targets lie below the panel bottom (-height + ...), so the buttons drop out of view with
        // an accelerating ease while staying active.
        Vector3[] destVects = new Vector3[]{
            new Vector3(width / 7, -height + h + h / 2, 0),
            new Vector3(width * 6 / 7, -height + h + h / 2, 0),
            new Vector3(width / 7, -height + h / 2, 0),
            new Vector3(width * 6 / 7, - height + h / 2, 0)
        };
        for (int i = 0; i < gameManager.moveButtons.Length; i++)
        {
            GameObject moveButtonObj = gameManager.moveButtons[i];
            moveButtonObj.SetActive(true);
            Tweener tweener = moveButtonObj.transform.DOMove(destVects[i], duration).SetEase(Ease.InSine);
        }
    }

    public override void Pause()
    {
        // SpawnMoves polls this flag and waits instead of moving the shape while it is set.
        pause = true;
    }

    public override void Restart()
    {
        pause = false;
    }

    public override void Stop()
    {
        // Ends every coroutine started by this component, including both SpawnMoves loops and the
        // game-over reveal.
        StopAllCoroutines();
    }

    public override void Play()
    { 
        // Order matters here: the score depends on isRestartConfirmed, blocks are loaded before
        // the queues that pass coordinatesHole to the random picker, and the queues are filled
        // before SpawnMoves takes their first shape.
        InitSensitivity();
        InitScore();
        PlayMessageTextAnimation();
        InitRounds();
        InitBlocksExists();
        InitPendingRandomShapeQuenes();
        // Starts one independent coroutine per field; each waits for the startup animations and
        // then handles shape after shape.
        for (int k = 0; k < groupCount; k++)
        {
            StartCoroutine(SpawnMoves(k));
        }
    }

    void InitRounds()
    {
        for (int i = 0; i < rounds.Length; i++)
        {
            rounds[i] = 0; 
        }
    }

    void InitScore()
    {
        // A fresh start scores 0 and a continued one resumes the saved LastScore; in both cases
        // the bonus from gameManager.bonusShareMode is added, and CleanOnGameOver clears that
        // bonus.
        score = isRestartConfirmed ? 0 : PlayerPrefs.GetInt("LastScore" + modeIndex);
        int plusScore = gameManager.bonusShareMode[gameManager.modeIndex];
        score += plusScore;
        gameManager.scoreText.GetComponentInChildren<Text>().text = score.ToString();
    }

    void PlayMessageTextAnimation()
    {
        var messageTextObj = gameManager.messageText;
        messageTextObj.SetActive(true);
        messageTextObj.GetComponent<MessageText>().mode = this;
        messageTextObj.GetComponent<MessageText>().PlayTextAnimation();
    }

    public void InitSensitivity()
    {
        // PlayerPrefs.GetFloat gives 0 for a missing key, so 0 counts as never saved and falls
        // back to Common.sensitivityDefault.
        float lastSensitivity = PlayerPrefs.GetFloat("LastSensitivity" + modeIndex);
        if (lastSensitivity == 0f)
        {
            sensitivity = Common.sensitivityDefault;
        }
        else
        {
            sensitivity = lastSensitivity;
        }
    }

    void SetMessageText()
    {
        var messageText = gameManager.messageText.GetComponent<MessageText>();
        messageText.mode = this;
        messageText.SetText();
    }

    void InitBlocksExists()
    {
        // The saved format is one string per field, joined by '#', each a '|'-joined list of
        // "row,col"; for example, "0,1|0,2#" restores two blocks in field 0 and none in field 1.
        string lastBlocksExists = PlayerPrefs.GetString("LastBlocksExists" + modeIndex);
        if (isRestartConfirmed || lastBlocksExists == string.Empty)
        {
            return;
        }
        string[] groups = lastBlocksExists.Split('#');    
        for (int i = 0; i < groupCount; i++)
        {
            string lastBlocksExistsByGroup = groups[i];
            // An empty field string, like field 1 above, adds no blocks, and its derived sets are
            // not rebuilt here.
            if (lastBlocksExistsByGroup == string.Empty)
            {
                continue;
            }
            List<Block> blocksExistByGroup = blocksExists[i];
            string[] blocks = lastBlocksExistsByGroup.Split('|');
            for (int j = 0; j < blocks.Length; j++)
            {
                int row = int.Parse(blocks[j].Split(',')[0]);
                int col = int.Parse(blocks[j].Split(',')[1]);
                GameObject blockObj = Instantiate(gameManager.block);
                blockObj.transform.localScale = new Vector3(blockScale, blockScale, 1f);
                Block block = blockObj.GetComponent<Block>();
                block.mode = this;
                // Restored blocks are placed directly as active landed blocks, not as parts of a
                // shape, so DestroyObsoleteShapes never sees them.
                block.active = true;
                block.SetPosition(row, col, i);
                blocksExistByGroup.Add(block);
            }
            // Rebuilds the coordinate, per-row, column-height and hole sets from the restored
            // blocks so the first shape collides with them.
            UpdateSets(i);
        }
    }

    int[,,] GetIndexAndStateToInitPendingShape()
    {
        // The result is indexed [field, slot, k], where k = 0 holds the shape index and k = 1 its
        // rotation state.
        int[,,] indexAndStates = new int[groupCount, pendingRandomShapeQuenes[0].Length, 2];
        string lastPendingShapes = PlayerPrefs.GetString("LastPendingShapes" + modeIndex);
        if (isRestartConfirmed || lastPendingShapes == string.Empty)
        {
            for (int i = 0; i < groupCount; i++)
            {
                GameObject[] pendingQueue = pendingRandomShapeQuenes[i];
                List<int[]> subsetCoordinatesHole = coordinatesHole[i];
                for (int j = 0; j < pendingQueue.Length; j++)
                {
                    // Fresh queues are drawn at random slot by slot, passing the queue and the
                    // field's hole list to Common.GetRandomShapeIndex.
                    int index = Common.GetRandomShapeIndex(pendingQueue, subsetCoordinatesHole);
                    indexAndStates[i, j, 0] = index;
                    indexAndStates[i, j, 1] = Common.GetRandomShapeState(index);
                }
            }
        }
        else
        {
            // The saved format has fields joined by '#' and slots joined by '|', each
            // "name,state"; names map back to indexes through Common.GetShapeIndex, and slots with
            // no saved entry stay at index 0, state 0.
            string[] groups = lastPendingShapes.Split('#');
            for (int i = 0; i < groupCount; i++)
            {
                string lastGroup = groups[i];
                string[] shapes = lastGroup.Split('|');
                for (int j = 0; j < shapes.Length; j++) 
                {
                    indexAndStates[i, j, 0] = Common.GetShapeIndex(shapes[j].Split(',')[0]);
                    indexAndStates[i, j, 1] = int.Parse(shapes[j].Split(',')[1]);
                }
            }
        }
        return indexAndStates;
    }

    void InitPendingRandomShapeQuenes()
    {
        int[,,] indexAndStates = GetIndexAndStateToInitPendingShape();
        for (int i = 0; i < groupCount; i++)
        {
            GameObject[] pendingQueue = pendingRandomShapeQuenes[i];
            for (int j = 0; j < pendingQueue.Length; j++)
            {
                int index = indexAndStates[i, j, 0];
                int state = indexAndStates[i, j, 1];
                // Each queued shape is created hidden; it becomes visible when a shape is first
                // drawn from the queue or when a saved current shape is restored.
                GameObject pendingShapeObj = Common.CreateShape(index, state, this);
                if (pendingShapeObj == null)
                {
                    Debug.LogError("Shape is not created correctly.");
                }
                Shape pendingShape = pendingShapeObj.GetComponent<Shape>();
                pendingShape.group = i;
                // inPendingQuene and pendingIndex mark the shape as the preview in slot j rather
                // than the falling piece.
                pendingShape.inPendingQuene = true;
                pendingShape.pendingIndex = j;
                pendingShape.SetVisible(false);
                pendingQueue[j] = pendingShapeObj;
            }
        }
    }

    int[] GetIndexAndStateOfCurrentShape(int group)
    {
        int[] indexAndState = new int[2];
        string lastCurrentShapes = PlayerPrefs.GetString("LastCurrentShapes" + modeIndex);
        // A saved current shape is used only for a field's first spawn in a continued game; all
        // later spawns, and every spawn in a fresh game, take slot 0 of the queue.
        if(rounds[group] == 0 && !isRestartConfirmed && lastCurrentShapes != string.Empty)
        {
            string[] groups = lastCurrentShapes.Split('#');
            GameObject[] pendingQueue = pendingRandomShapeQuenes[group];
            string lastGroup = groups[group];
            string[] shapes = lastGroup.Split(',');
            indexAndState = new int[] { Common.GetShapeIndex(shapes[0]), int.Parse(shapes[1]) };
            for(int i = 0; i < pendingQueue.Length; i++)
            {
                // Restoring skips GetFirstShapeFromQuene, which normally reveals the queue, so the
                // hidden previews are shown here instead.
                pendingQueue[i].GetComponent<Shape>().SetVisible(true);
            }
        }
        else
        {
            // Only the index and state are kept; the queued object is destroyed because SpawnMoves
            // creates a new one in the falling position.
            var shape = GetFirstShapeFromQuene(group);
            indexAndState[0] = Common.GetShapeIndex(shape.shapeName);
            indexAndState[1] = shape.state;
            Destroy(shape.gameObject);
        }
        return indexAndState;
    }

    Shape GetFirstShapeFromQuene(int group)
    {
        GameObject[] pendingQueue = pendingRandomShapeQuenes[group];
        List<int[]> subsetCoordinatesHole = coordinatesHole[group];
        Shape firstShape = pendingQueue[0].GetComponent<Shape>();
        Vector3[] localPositionsThisGroup = positionsPendingRandomShapes[group];
        // Every slot is first shown and snapped to its own slot's scale and position before the
        // shift.
        Vector2[] lScalesThisGroup = Common.GetLocalScalesPendingShape();
        for (int i = 0; i < pendingQueue.Length; i++)
        {
            pendingQueue[i].GetComponent<Shape>().SetVisible(true); 
            pendingQueue[i].transform.localScale = lScalesThisGroup[i]; 
            pendingQueue[i].transform.position = localPositionsThisGroup[i];
        }
        // Shifts the queue forward by one and lowers each pendingIndex to match, then fills the
        // last slot with a new shape. The first entry is kept in firstShape before it is overwritten.
        for (int i = 0; i < pendingQueue.Length - 1; i++)
        {
            pendingQueue[i] = pendingQueue[i + 1];
            pendingQueue[i].GetComponent<Shape>().pendingIndex -= 1;
        }
        // The new last shape is chosen by Common.GetRandomShapeIndex4Mode0 from the shifted queue
        // and the field's holes.
        int newRandomIndex = Common.GetRandomShapeIndex4Mode0(pendingQueue, subsetCoordinatesHole);
        int newRandomState = Common.GetRandomShapeState(newRandomIndex);
        GameObject newPendingShapeObj = Common.CreateShape(newRandomIndex, newRandomState, this);
        if (newPendingShapeObj == null)
        {
            Debug.LogError("Shape is not created correctly.");
        }
        Shape newPendingShape = newPendingShapeObj.GetComponent<Shape>();
        newPendingShape.group = group;
        newPendingShape.inPendingQuene = true;
        newPendingShape.pendingIndex = pendingQueue.Length - 1;
        newPendingShape.SetVisible(true);
        pendingQueue[pendingQueue.Length - 1] = newPendingShapeObj;

        // The new shape appears in the last slot at once; then every slot tweens over one second
        // to the scale and position of its new index, so the others slide up one place.
        newPendingShapeObj.transform.localScale = lScalesThisGroup[pendingQueue.Length - 1];
        newPendingShapeObj.transform.position = localPositionsThisGroup[pendingQueue.Length - 1];
        for(int i = 0; i < pendingQueue.Length; i++)
        {
            pendingQueue[i].GetComponent<Transform>().DOScale(lScalesThisGroup[i], 1f);
            pendingQueue[i].GetComponent<Transform>().DOMove(localPositionsThisGroup[i], 1f);
        }
        // firstShape still refers to the old slot-0 object, which is now out of the queue; the
        // caller destroys it.
        return firstShape;
    }

    IEnumerator SpawnMoves(int group)
    {
        // Polls every Common.intervalPause seconds until the startup button animation has
        // finished.
        while(true)
        {
            if (isBackgroundInitFinished)
            { 
                break;
            }
            yield return new WaitForSeconds(Common.intervalPause);
        }

        int[] indexAndStateOfCurrentShape = GetIndexAndStateOfCurrentShape(group);
        int shapeIndex = indexAndStateOfCurrentShape[0];
        int state = indexAndStateOfCurrentShape[1];
        // The shape and its tip are built from the same name and state, so the tip matches the
        // falling shape.
        GameObject currentShapeObj = Common.CreateShape(shapeIndex, state, this);
        if (currentShapeObj == null)
        {
            Debug.LogError("Shape is not created correctly.");
        }
        string shapeName = currentShapeObj.GetComponent<Shape>().shapeName;
        GameObject currentShapeTipObj = Common.CreateShapeTip(shapeName, state, this);
        if (currentShapeTipObj == null)
        {
            Debug.LogError("ShapeTip is not created correctly.");
        }
        currentShapes[group] = currentShapeObj.GetComponent<Shape>();
        currentShapeTips[group] = currentShapeTipObj.GetComponent<ShapeTip>();

        Shape currentShape = currentShapes[group];
        currentShape.SetGroup(group);
        currentShape.InitShapePosition();
        // The shape and tip get references to this field's shared lists, not copies, so the
        // rebuilds after each landing are what they read.
        currentShape.blocksExists = blocksExists[group];
        currentShape.coordinatesExists = coordinatesExists[group];
        currentShape.subsetCoordinatesExists = subsetsCoordinatesExists[group];
        currentShape.maxRowsInBlocksExists = maxRowsInBlocksExists[group];
        currentShape.coordinatesHole = coordinatesHole[group];

        ShapeTip currentShapeTip = currentShapeTips[group];
        currentShapeTip.SetGroup(group);
        currentShapeTip.InitShapePosition();
        currentShapeTip.blockScale = blockScale;
        currentShapeTip.coordinatesExists = coordinatesExists[group];
        currentShapeTip.subsetCoordinatesExists = subsetsCoordinatesExists[group];
        currentShapeTip.coordinatesHole = coordinatesHole[group];

        currentShape.currentShapeTip = currentShapeTip;
        currentShapeTip.currentShape = currentShape;

        currentShape.isFixed = false;
        // The shape falls one row every Common.GetInterval(this) seconds and only waits while
        // paused; the loop ends the first time IsMovableDown is false, which lands the shape.
        while (true)
        {
            if(pause)
            {
                yield return new WaitForSeconds(Common.intervalPause);
                continue;
            }
            if (currentShape.IsMovableDown())
            {
                currentShape.MoveDown();
                float interval  = Common.GetInterval(this);
                yield return new WaitForSeconds(interval);
            }
            else
            {
                break;
            }
        }

        // Landing steps, in order: the blocks join the field list before the full-row scan so they
        // are counted; full rows are marked, then the remaining blocks drop; the points animate;
        // only then are the derived sets rebuilt from the final positions.
        currentShape.isFixed = true;
        AddShapeExists(group, currentShape);
        UpdateBlocksExists(group, currentShape);
        // rows lists the cleared row numbers from top to bottom, for example [5, 3].
        List<int> rows = GetRowNumsAndMarkBlocksToRemove(group);
        FillRemovedRows(group, rows);
        UpdateScore(group, rows);  
        UpdateSets(group);
       
        // The tip is needed only while the shape is falling.
        Destroy(currentShapeTip.gameObject);

        DestroyObsoleteShapes(group);

        // Highest occupied row in the field after clearing; with rowCount 21, a block left in row
        // 20 ends the game.
        int maxRow = Common.GetMax(maxRowsInBlocksExists[group]);
        if (maxRow < rowCount - 1)
        {
            // A new coroutine handles the next shape; this one ends right after starting it.
            rounds[group] += 1;
            StartCoroutine(SpawnMoves(group));
        }
        else
        {
            // Marks the save as over so the next start skips the continue prompt, records the best
            // score, stops every coroutine including the other field's, and plays the reveal.
            gameOver = true;
            PlayerPrefs.SetString("LastGameOver" + modeIndex, "true");
            SaveBestScore();
            Stop();
            PlayGameOverAnimation();
        }
    }

    void SaveBestScore()
    {
        // PlayerPrefs.GetInt gives 0 for a missing key, so the first positive score is stored as
        // the best.
        int bestScore = PlayerPrefs.GetInt("BestScore" + modeIndex.ToString());
        if (score > bestScore)
        {
            PlayerPrefs.SetInt("BestScore" + modeIndex.ToString(), score);
        }
    }

    public void UpdateSets(int group)
    {
        // Each step reads what an earlier one wrote: coordinates come from the active blocks,
        // per-row lists and column heights come from the coordinates, and holes come from the
        // heights and per-row lists.
        UpdateCoordinatesExists(group);
        UpdateSubsetCoordinatesExists(group);
        UpdateMaxRowsInBlocksExists(group);
        UpdateCoordiantesHole(group);
    }

    void AddShapeExists(int group, Shape shape)
    {
        List<Shape> shapesExistsThisGroup = shapesExists[group];
        shapesExistsThisGroup.Add(shape);
    }

    void UpdateBlocksExists(int group, Shape shape)
    {
        List<Block> blocksExistsThisGroup = blocksExists[group];
        // Destroyed blocks compare equal to null in Unity; such entries are removed before the new
        // shape's blocks are appended.
        for(int i = 0; i < blocksExistsThisGroup.Count; i++)
        {
            if(blocksExistsThisGroup[i] == null)
            {
                blocksExistsThisGroup.RemoveAt(i);
            }
        }
        for (int i = 0; i < shape.blocks.Length; i++)
        {
            blocksExistsThisGroup.Add(shape.blocks[i]);
        }
    }

    public List<int> GetRowNumsAndMarkBlocksToRemove(int group)
    {
        List<Block> blocksExistsThisGroup = blocksExists[group];
        if (blocksExistsThisGroup.Count == 0)
        {
            return null;
        }
        List<int> rows = new List<int>();
        // A full row's value from Common.GetSumsOfEachRow must equal 11 * 12 / 2 = 66, the sum of
        // 1 through 11.
        int standeradSum = colCount * (colCount + 1) / 2;
        int[] sumsOfEachRow = Common.GetSumsOfEachRow(rowCount, blocksExistsThisGroup);
        // Scans from the top row down, so the returned list is in descending order.
        for (int i = rowCount - 1; i >= 0; i--)
        {
            if (sumsOfEachRow[i] == standeradSum)
            {
                rows.Add(i);
                // Walks the list backwards so that RemoveAt on a null entry does not skip the next
                // one; blocks in the full row are hidden and flagged inactive but stay in the
                // list.
                for (int j = blocksExistsThisGroup.Count - 1; j >= 0; j--)
                {
                    if (blocksExistsThisGroup[j] == null)
                    {
                        blocksExistsThisGroup.RemoveAt(j);
                        continue;
                    }
                    try
                    {
                        int row = blocksExistsThisGroup[j].row;
                        if (row == i && blocksExistsThisGroup[j].active)
                        {
                            blocksExistsThisGroup[j].gameObject.SetActive(false);
                            blocksExistsThisGroup[j].active = false;
                        }
                    }
                    catch (System.Exception e)
                    {
                        // An error while reading a block is printed, and the scan continues with
                        // the next block.
                        print(e.Message);
                    }
                }
            }
        }
        return rows;
    }

    void FillRemovedRows(int group, List<int> rows)
    {
        List<Block> blocksExistsThisGroup = blocksExists[group];
        if (rows == null || rows.Count == 0)
        {
            return;
        }
        // Rows are sorted ascending and then processed from the highest cleared row down. With
        // rows 3 and 5 cleared, a block at row 7 moves to 6 on row 5's pass and to 5 on row 3's
        // pass, while a block at row 4 moves only once, to 3.
        rows.Sort();
        for (int m = rows.Count - 1; m >= 0; m--)
        {
            for (int n = 0; n < blocksExistsThisGroup.Count; n++)
            {
                Block blockBelow = blocksExistsThisGroup[n];
                // Cleared blocks are inactive and are skipped, so they stay where they were.
                if (!blockBelow.active)
                {
                    continue;
                }
                if (blockBelow.row > rows[m])
                {
                    // SetPosition moves the block to its new cell in this field.
                    blockBelow.SetPosition(blockBelow.row - 1, blockBelow.col, group);
                }
            }
        }
    }

    void UpdateScore(int group, List<int> rows)
    {
        // No cleared rows means no points and no animation.
        if(rows.Count == 0)
        {
            return;
        }
        // Points come from Common.GetScore for the number of cleared rows; they are added to score
        // only when the animation ends.
        newScore = Common.GetScore(rows.Count);
        PlayNewScoreAnimation(group, newScore);
    }

    void PlayNewScoreAnimation(int group, int newScore)
    {
        Sequence seq = DOTween.Sequence();
        Sequence seqMove = DOTween.Sequence();
        Sequence seqScale = DOTween.Sequence();
        Tweener tweener;

        Shape currentShape = currentShapes[group];
        Vector3 originPosition = originPositions[group];
        GameObject newScoreTextObj = Common.CreateNewScoreText(newScore, this);
        if (newScoreTextObj == null)
        {
            Debug.LogError("ScoreTextObj is not created correctly.");
        }
        // Only the latest popup per field is kept here; the completion callback destroys each
        // popup itself.
        newScoreTextObjs[group] = newScoreTextObj;
        Vector3 shapePos = currentShape.gameObject.transform.position;
        Vector3 shapeScale = currentShape.gameObject.transform.localScale;
        // The popup starts where the landed shape is, with the shape's width and half its height.
        newScoreTextObj.transform.position = new Vector3(shapePos.x, shapePos.y, newScoreTextObj.transform.position.z);
        newScoreTextObj.transform.localScale = new Vector3(shapeScale.x, shapeScale.y / 2, newScoreTextObj.transform.localScale.z);
        // With the default offset of 1.5, the first target is y = -3.5 + 0.36 * (21 + 1.5) = 4.6
        // at x = 0, reached in 2 seconds while the scale halves; the second step rises another 0.1
        // row, to about 4.636, while shrinking to zero in 0.5 seconds.
        float offset = GetOffsetNewScoreDst();
        Vector3 des1 = new Vector3(0, originPosition.y + blockScale * (rowCount + offset), newScoreTextObj.transform.position.z);
        tweener = newScoreTextObj.transform.DOMove(des1, 2f).SetEase(Ease.InOutSine);
        seqMove.Append(tweener);
        Vector3 des2 = new Vector3(newScoreTextObj.transform.localScale.x / 2, newScoreTextObj.transform.localScale.y / 2, newScoreTextObj.transform.localScale.z);
        Tweener tweener2 = newScoreTextObj.transform.DOScale(des2, 2f);
        seqScale.Append(tweener2);
        Vector3 des3 = new Vector3(0, originPosition.y + blockScale * (rowCount + offset + 0.1f), newScoreTextObj.transform.position.z);
        tweener = newScoreTextObj.transform.DOMove(des3, 0.5f).SetEase(Ease.InOutSine);
        seqMove.Append(tweener);
        Vector3 des4 = new Vector3(0f, 0f, newScoreTextObj.transform.localScale.z);
        tweener2 = newScoreTextObj.transform.DOScale(des4, 0.5f);
        seqScale.Append(tweener2);
        // The move and scale sequences are both inserted at time 0, so they run side by side and
        // the outer sequence ends after 2.5 seconds.
        seq.Insert(0f, seqMove);
        seq.Insert(0f, seqScale);
        // The lambda captures this popup's points and object, so overlapping clears each add their
        // own amount.
        seq.OnComplete(() => { OnNewScoreMoveAnimationComplete(newScore, newScoreTextObj); });
    }

    /// <summary>
    /// Extra rows above the field top where popups stop; the method is virtual so a subclass can
    /// change the offset.
    /// </summary>
    public virtual float GetOffsetNewScoreDst()
    {
        return 1.5f;
    }

    void OnNewScoreMoveAnimationComplete(int newScore, GameObject newScoreTextObj)
    {
        var scoreText = gameManager.scoreText.GetComponent<ScoreText>();
        // lastScore holds the value before the addition, so ScoreText receives both the old and
        // the new score for its animation.
        scoreText.lastScore = score;
        score += newScore;
        SetMessageText();
        scoreText.score = score;
        scoreText.PlayScoreAnimation();
        TryDestroyNewScoreTextObj(newScoreTextObj);
    }

    void TryDestroyNewScoreTextObj(GameObject newScoreTextObj)
    {
        // Any exception from the destroy call is caught and printed, so it does not escape the
        // tween callback.
        try
        {
            if(newScoreTextObj != null)
            {
                Destroy(newScoreTextObj);
            }
        }
        catch (System.Exception e)
        {
            print(e.Message);
        }
    }

    void DestroyObsoleteNewScore(int group)
    {
        // Destroys the popup last stored for the field, if there is one.
        GameObject scoreTextObj = newScoreTextObjs[group];
        if (scoreTextObj != null)
        {
            Destroy(scoreTextObj);
        }
    }

    void DestroyObsoleteBlocks(int group)
    {
        List<Block> blocksExistsThisGroup = blocksExists[group];
        if (blocksExistsThisGroup.Count == 0)
        {
            return;
        }
        // Reverse order keeps indexes valid while inactive blocks are destroyed and removed.
        for (int i = blocksExistsThisGroup.Count - 1; i >= 0 ; i--)
        {
            Block block = blocksExistsThisGroup[i];
            if (!block.active)
            {
                Destroy(blocksExistsThisGroup[i].gameObject);
                blocksExistsThisGroup.RemoveAt(i);
            }
        }
    }

    void DestroyObsoleteShapes(int group)
    {
        List<Shape> shapesExistsThisGroup = shapesExists[group];
        if (shapesExistsThisGroup.Count == 0)
        {
            return;
        }
        for (int i = shapesExistsThisGroup.Count - 1; i >= 0; i--)
        {
            // A shape is destroyed and removed only when its blocks array is empty.
            Block[] blocks = shapesExistsThisGroup[i].blocks;
            if (blocks.Length == 0)
            {
                Destroy(shapesExistsThisGroup[i].gameObject);
                shapesExistsThisGroup.RemoveAt(i);
            }
        }
    }

    void UpdateCoordinatesExists(int group)
    {
        List<Block> blocksExistsThisGroup = blocksExists[group];
        List<int[]> coordinatesExistsThisGroup = coordinatesExists[group];
        // Rebuilt from scratch on every call; inactive blocks, which are the ones in cleared rows,
        // are left out.
        coordinatesExistsThisGroup.Clear();
        for (int i = 0; i < blocksExistsThisGroup.Count; i++)
        {
            Block block = blocksExistsThisGroup[i];
            if (!block.active)
            {
                continue;
            }
            coordinatesExistsThisGroup.Add(new int[] {block.row, block.col});
        }
    }

    void UpdateSubsetCoordinatesExists(int group)
    {
        List<int[]>[] subsets = subsetsCoordinatesExists[group];
        List<int[]> coordinatesExistsThisGroup = coordinatesExists[group];
        for (int i = 0; i < subsets.Length; i++)
        {
            subsets[i].Clear();
        }
        for (int i = 0; i < coordinatesExistsThisGroup.Count; i++)
        {
            int row = coordinatesExistsThisGroup[i][0];
            // Coordinates at or above rowCount have no per-row list and are skipped.
            if (row >= rowCount)
            {
                continue;
            }
            subsets[row].Add(coordinatesExistsThisGroup[i]);
        }
    }

    void UpdateMaxRowsInBlocksExists(int group)
    {
        List<int[]> coordinatesExistsThisGroup = coordinatesExists[group];
        List<int> maxRowsInBlocksExistsThisGroup = maxRowsInBlocksExists[group];
        maxRowsInBlocksExistsThisGroup.Clear();
        int rowValue, colValue;
        // Every entry starts at -1, meaning empty; entry c then ends as the highest row of any
        // coordinate in column c. For blocks at rows 0 and 4 in column 2, entry 2 becomes 4.
        for (int j = 0; j < rowCount; j++)
        {
            maxRowsInBlocksExistsThisGroup.Add(-1);
        }
        for (int k = 0; k < coordinatesExistsThisGroup.Count; k++)
        {
            rowValue = coordinatesExistsThisGroup[k][0];
            colValue = coordinatesExistsThisGroup[k][1];
            // Rows above the field are ignored, so they never reach this list's maximum.
            if (rowValue > rowCount - 1)
            {
                continue;
            }
            if (rowValue > maxRowsInBlocksExistsThisGroup[colValue])
            {
                maxRowsInBlocksExistsThisGroup[colValue] = rowValue;
            }
        }
    }

    public void UpdateCoordiantesHole(int group)
    {
        List<int[]> coordinatesHoleByGroup = coordinatesHole[group];
        List<int> currentShapeMaxRows = maxRowsInBlocksExists[group];
        coordinatesHoleByGroup.Clear();
        int maxRow;
        int[] rowAndCol;
        List<int[]> coordinatesExists;
        // In each column, every row below the column's height that is missing from that row's list
        // counts as a hole. Column 2 with height 3 and blocks at rows 0 and 3 yields holes [1, 2]
        // and [2, 2]; heights of 0 or -1 have no rows below and are skipped.
        for (int i = 0; i < currentShapeMaxRows.Count; i++)
        {
            maxRow = currentShapeMaxRows[i];
            if(maxRow <= 0)
            {
                continue;
            }
            for (int j = 0; j < maxRow; j++)
            {
                rowAndCol = new int[] { j, i };
                coordinatesExists = subsetsCoordinatesExists[group][j];
                // Common.IsContained checks the pair against row j's occupied coordinates.
                if (!Common.IsContained(rowAndCol, coordinatesExists))
                {
                    coordinatesHoleByGroup.Add(rowAndCol);
                }
            }
        }
    }

    public void PlayGameOverAnimation()
    {
        // Started after Stop, which has already ended the SpawnMoves coroutines.
        StartCoroutine(SpawShowBlocksByRow());
    }

    IEnumerator SpawShowBlocksByRow()
    {
        GameObject block = gameManager.block;
        // Fills both fields one row at a time from the bottom, 2 * 11 = 22 blocks per row, pausing
        // Common.intervalGameOverAnimation between rows.
        for (int i = 0; i < rowCount; i++)
        {
            for (int group = 0; group < groupCount; group++)
            {
                for (int j = 0; j < colCount; j++)
                {
                    GameObject blockObj = Instantiate(block);
                    blockObj.gameObject.GetComponent<Block>().mode = this;
                    Vector3 originPosition = originPositions[group];
                    blockObj.transform.position = new Vector3(originPosition.x + j * blockScale, originPosition.y + i * blockScale, blockObj.transform.position.z);
                    blockObj.transform.localScale = new Vector3(0.0f, 0.0f, 1f);
                    Tweener tweener = blockObj.GetComponent<Transform>().DOScale(new Vector3(blockScale, blockScale, 1.0f), 0.5f).SetEase(Ease.InOutSine);
                    blocks4GameOver[group].Add(blockObj.GetComponent<Block>());
                    // Only the final block, in field 1, row 20, column 10, triggers the next step
                    // once it has grown.
                    if (group == groupCount - 1 && i == rowCount - 1 && j == colCount - 1)
                    {
                        tweener.OnComplete(OnGameOverBlocksAnimationComplete);
                    }
                }
            }
            yield return new WaitForSeconds(Common.intervalGameOverAnimation);
        }
    }

    void OnGameOverBlocksAnimationComplete()
    {
        // The game-over panel is set up and animated before CleanOnGameOver clears the fields.
        GameObject gameOverPanel = gameManager.gameOverPanel;
        gameOverPanel.SetActive(true);
        gameOverPanel.GetComponent<GameOver>().mode = this;
        gameOverPanel.GetComponent<GameOver>().Init();
        gameOverPanel.GetComponent<GameOver>().PlayScoreAnimation();
        CleanOnGameOver();
        Common.EndUmeng(modeIndex);
    }

    public override void CleanOnGameOver()
    {
        // The share bonus added in InitScore is cleared here at the end of the game.
        gameManager.ClearBonusShareMode();

        // Because all the lists are static, emptying them here is what lets the next game start
        // with empty fields.
        for (int i = 0; i < groupCount; i++)
        {
            List<Block> blocksExistsThisGroup = blocksExists[i];
            for (int j = 0; j < blocksExistsThisGroup.Count; j++)
            {
                if (blocksExistsThisGroup[j] != null)
                {
                    Destroy(blocksExistsThisGroup[j].gameObject);
                }
            }
            blocksExistsThisGroup.Clear();
            // Rebuilds the derived sets from the now-empty list, which leaves them empty too.
            UpdateSets(i);

            List<Shape> shapesExistsThisGroup = shapesExists[i];
            for (int j = 0; j < shapesExistsThisGroup.Count; j++)
            {
                if (shapesExistsThisGroup[j] != null)
                {
                    Destroy(shapesExistsThisGroup[j].gameObject);
                }
            }
            shapesExistsThisGroup.Clear();

            List<Blockbg> blockbgsThisGroup = blockbgs[i];
            for (int j = 0; j < blockbgsThisGroup.Count; j++)
            {
                Destroy(blockbgsThisGroup[j].gameObject);
            }
            blockbgsThisGroup.Clear();

            GameObject[] pendingRandomShapeQuenesThisGroup = pendingRandomShapeQuenes[i];
            for (int j = 0; j < pendingRandomShapeQuenesThisGroup.Length; j++)
            {
                if (pendingRandomShapeQuenesThisGroup[j] != null)
                {
                    Destroy(pendingRandomShapeQuenesThisGroup[j].gameObject);
                }
            }
            // Dividers, current shapes, tips and the selection frame are not per field, yet they
            // are handled inside this loop; the spliter list is cleared on the first pass.
            for (int j = 0; j < spliters.Count; j++)
            {
                if (spliters[j] != null)
                {
                    Destroy(spliters[j]);
                }
            }
            spliters.Clear();
            for (int j = 0; j < currentShapes.Length; j++)
            {
                if (currentShapes[j] != null)
                {
                    Destroy(currentShapes[j].gameObject);
                }
            }
            for (int j = 0; j < currentShapeTips.Length; j++)
            {
                if (currentShapeTips[j] != null)
                {
                    Destroy(currentShapeTips[j].gameObject);
                }
            }
            if (groupSelectTip != null)
            {
                Destroy(groupSelectTip.gameObject);
            }
           List<Block> blocks4GameOverThisGroup = blocks4GameOver[i];
            for (int j = 0; j < blocks4GameOverThisGroup.Count; j++)
            {
                // The reveal blocks are destroyed and their list is cleared.
                Destroy(blocks4GameOverThisGroup[j].gameObject);
            }
            blocks4GameOverThisGroup.Clear();
        }
    }

    public void OnGameOverHomeClick()
    {
        // Shows an ad through Common before returning to the welcome screen.
        Common.ShowUnitySimpleAd();
        gameManager.Welcome();
    }

    public void OnReplayClick()
    {
        gameManager.EnterGame();
    }

    public void OnShareClick()
    {
    }

    public void OnRestartOfRestartConfirmClick()
    {
        // Fresh start: saved blocks, queues, current shapes and score are ignored.
        isRestartConfirmed = true;
        Play();
    }

    public void OnContinueOfRestartConfirmClick()
    {
        // Continue: Play restores the saved layout and score.
        isRestartConfirmed = false;
        Play();
    }

    public void OnHomeClick()
    {
        // The game stays paused while the exit prompt is shown; OnContinueOfExitConfirmClick lifts
        // the pause.
        pause = true;
        var exitConfirm = gameManager.exitConfirmPanel.GetComponent<ExitConfirm>();
        exitConfirm.mode = this;
        exitConfirm.PlayInAnimation();
    }

    public void OnContinueOfExitConfirmClick()
    {
        pause = false;
    }

    public void OnHomeOfExitConfirmClick()
    {
        // Coroutines stop before SaveLayout so the shapes hold still while they are read, and
        // saving must come before CleanOnGameOver, which destroys the objects and clears the lists
        // SaveLayout reads.
        pause = false;
        Stop();
        SaveLayout();
        CleanOnGameOver();
        gameManager.Welcome();
    }

    void SaveLayout()
    {
        // Sensitivity is saved even when the board is empty.
        PlayerPrefs.SetFloat("LastSensitivity" + modeIndex, sensitivity);

        bool noBlockExists = true;

        for (int i = 0; i < groupCount; i++)
        {
            List<Block> blocksExists = this.blocksExists[i];
            if (blocksExists.Count != 0)
            {
                noBlockExists = false;
                break;
            }
        }
        if (noBlockExists)
        {
            PlayerPrefs.SetString("LastGameOver" + modeIndex, "true");
            return;
        }

        // The saved state is marked as not over only when some block exists; an empty board is
        // marked over and nothing else is written, so the next start offers no continue.
        PlayerPrefs.SetString("LastGameOver" + modeIndex, "false");
        // Writes one string per field, joined by '#', each a '|'-joined list of active "row,col";
        // with blocks (0,1) and (0,2) in field 0 and none in field 1 the result is "0,1|0,2#",
        // which InitBlocksExists reads back.
        StringBuilder sb = new StringBuilder();
        string str;
        for (int k = 0; k < groupCount; k++)
        {
            List<Block> blocksExists = this.blocksExists[k];
            str = string.Empty;
            foreach (Block block in blocksExists)
            {
                if (block == null || !block.GetComponent<Block>().active)
                {
                    continue;
                }
                str = block.row + "," + block.col + '|';
                sb.Append(str);
            }
            // Drops the trailing '|' after this field's last block before the separator is added.
            if (sb.Length > 0 && sb[sb.Length - 1] == '|')
            {
                sb.Remove(sb.Length - 1, 1);
            }
            if (k != groupCount - 1)
            {
                sb.Append("#");
            }
        }
        PlayerPrefs.SetString("LastBlocksExists" + modeIndex, sb.ToString());

        sb = new StringBuilder();
        // Queue slots are saved as "name,state", joined by '|' within a field and by '#' between
        // fields, the format GetIndexAndStateToInitPendingShape parses.
        for (int k = 0; k < groupCount; k++)
        {
            GameObject[] pendingRandomShapeQuenes = this.pendingRandomShapeQuenes[k];
            str = string.Empty;
            for (int i = 0; i < pendingRandomShapeQuenes.Length; i++)
            {
                GameObject g = pendingRandomShapeQuenes[i];
                if (g == null)
                {
                    continue;
                }
                str = str +
                    g.GetComponent<Shape>().shapeName + ',' +
                    g.GetComponent<Shape>().state;
                if (i != pendingRandomShapeQuenes.Length - 1)
                {
                    str += '|';
                }
            }
            if (k != groupCount - 1)
            {
                str += '#';
            }
            sb.Append(str);
        }
        PlayerPrefs.SetString("LastPendingShapes" + modeIndex, sb.ToString());

        sb = new StringBuilder();
        // Current shapes are saved as one "name,state" per field, joined by '#', and read back on
        // round 0 by GetIndexAndStateOfCurrentShape.
        for (int i = 0; i < groupCount; i++)
        {
            Shape currentShape = currentShapes[i];
            // Before the first spawn the saved current shapes and score still hold.
            if (currentShape == null)
            {
                return;
            }
            str = currentShape.shapeName + ',' +
                currentShape.state;
            if (i != groupCount - 1)
            {
                str += '#';
            }
            sb.Append(str);
        }
        PlayerPrefs.SetString("LastCurrentShapes" + modeIndex, sb.ToString());

        // The score saved is the one shown; points whose popup animation is still running are not
        // yet included in score.
        PlayerPrefs.SetInt("LastScore" + modeIndex, score);
    }

    public void OnSettingsClick()
    {
        // Does nothing while another dialog panel is open; otherwise it pauses the game and opens
        // the settings panel.
        if (gameManager.IsDialogPanelShowing())
        {
            return;
        }
        pause = true;
        var settings = gameManager.settingsPanel.GetComponent<Settings>();
        settings.mode = this;
        settings.PlayInAnimation();
    }
        
    public void OnSensivitySlide(float value)
    {
        // Maps the slider value to 20 * value plus the remainder of Common.sensitivityDefault
        // modulo 10; a value of 0.5 gives 10 plus that remainder. The result is saved at once and
        // the message text is refreshed.
        sensitivity = 20f * value + Common.sensitivityDefault % 10f;
        PlayerPrefs.SetFloat("LastSensitivity" + modeIndex, sensitivity);
        gameManager.messageText.GetComponent<MessageText>().SetText();
    }

    public void OnBrightnessSlide(float value)
    {
        // The panel image's alpha becomes 1 - value, so a slider value of 0.3 fades it to 0.7 over
        // 0.1 seconds.
        gameManager.gameUIPanel.GetComponent<Image>().DOFade(1 - value, 0.1f);
    }

    public void OnNightClick(bool value)
    {
        // Night mode fades the panel image to half alpha; otherwise it fades to fully transparent.
        float a = value ? 0.5f : 0f;
        gameManager.gameUIPanel.GetComponent<Image>().DOFade(a, 0.5f);
    }

    public void OnPauseClick()
    {
        // Ignored until the startup animations finish; after that, each click flips pause through
        // Pause or Restart.
        if (!isBackgroundInitFinished)
        {
            return;
        }
        if (!pause)
        {
            pause = false;
            Pause();
        }
        else
        {
            pause = true;
            Restart();
        }
    }

    public void OnGroupSelectEnableClick()
    {
        GroupSelectEnableSwitch();
    }

    void GroupSelectEnableSwitch()
    {
        // Turning selection on shows the left and right group buttons and creates the frame over
        // currentGroup; turning it off slides the buttons out and hides the frame. The button
        // sprite is swapped in both directions.
        if (!gameManager.groupSelectEnabled)
        {
            
            gameManager.groupSelectEnableButton.GetComponent<Image>().sprite = Resources.Load("groupselect_disable", typeof(Sprite)) as Sprite;
            gameManager.groupSelectEnabled = true;
            PlayGroupButtonsInAnimation(1f, null);
            ShowGroupSelectedTip();
        }
        else
        {
            gameManager.groupSelectEnableButton.GetComponent<Image>().sprite = Resources.Load("groupselect_enable", typeof(Sprite)) as Sprite;
            gameManager.groupSelectEnabled = false;
            PlayGroupButtonsOutAnimation(1f);
            HideGroupSelectedTip();
        }
    }

    public void OnMoveEnableClick()
    {
        // When finger control is on, this switches to the on-screen buttons, which drop in over
        // one second; switching back removes them in 0.3 seconds.
        if (gameManager.fingerEnable)
        {
            gameManager.moveEnableButton.GetComponent<Image>().sprite = Resources.Load("finger_enable", typeof(Sprite)) as Sprite;
            gameManager.fingerEnable = false;
            PlayMoveButtonsInAnimation(1f, null);
        }
        else
        {
            gameManager.moveEnableButton.GetComponent<Image>().sprite = Resources.Load("movecontrol_enable", typeof(Sprite)) as Sprite;
            gameManager.fingerEnable = true;
            PlayMoveButtonsOutAnimation(0.3f);
        }
    }

    public void OnMoveLeftClick()
    {
        // Button handlers act on the shape falling in the field stored in currentGroup.
        Shape currentShape = currentShapes[currentGroup];
        currentShape.MoveLeft();
    }

    public void OnMoveRightClick()
    {
        Shape currentShape = currentShapes[currentGroup];
        currentShape.MoveRight();
    }

    public void OnMoveDownClick()
    {
        Shape currentShape = currentShapes[currentGroup];
        currentShape.MoveDownFast();
    }

    public void OnRotateClick()
    {
        Shape currentShape = currentShapes[currentGroup];
        currentShape.Rotate();
    }

    public void OnMoveLeftTouch(int group, int offset)
    {
        // Grouped touch handlers name the field explicitly and pass offset through as the move
        // distance.
        Shape currentShape = currentShapes[group];
        currentShape.MoveLeft(offset);
    }

    public void OnMoveRightTouch(int group, int offset)
    {
        Shape currentShape = currentShapes[group];
        currentShape.MoveRight(offset);
    }

    public void OnMoveDownTouch(int group)
    {
        Shape currentShape = currentShapes[group];
        currentShape.MoveDownFast();
    }

    public void OnRotateTouch(int group)
    {
        Shape currentShape = currentShapes[group];
        currentShape.Rotate();
    }

    /// <summary>
    /// Ungrouped touch handlers use the field stored in currentGroup.
    /// </summary>
    public void OnMoveLeftTouch(int offset)
    {
        Shape currentShape = currentShapes[currentGroup];
        currentShape.MoveLeft(offset);
    }

    public void OnMoveRightTouch(int offset)
    {
        Shape currentShape = currentShapes[currentGroup];
        currentShape.MoveRight(offset);
    }

    public void OnMoveDownTouch()
    {
        Shape currentShape = currentShapes[currentGroup];
        currentShape.MoveDownFast();
    }

    public void OnRotateTouch()
    {
        Shape currentShape = currentShapes[currentGroup];
        currentShape.Rotate();
    }

    public void OnLeftGroupSelect()
    {
        // Common picks the next field leftwards from currentGroup, and SelectGroup then moves the
        // frame over it.
        int newGroup = Common.GetLeftwardsNextGroup(currentGroup, groupCount);
        currentGroup = newGroup;
        SelectGroup(currentGroup);
    }

    public void OnRightGroupSelect()
    {
        // Common picks the next field rightwards from currentGroup, and SelectGroup then moves the
        // frame over it.
        int newGroup = Common.GetRightwardsNextGroup(currentGroup, groupCount);
        currentGroup = newGroup;
        SelectGroup(currentGroup);
    }
}
