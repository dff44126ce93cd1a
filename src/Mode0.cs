/*
 * Runs one falling-block game mode on a 21-row by 11-column board. It animates the board and UI
 * in, then either starts fresh or restores the saved blocks, score, queue and current shape from
 * PlayerPrefs. The SpawnMoves coroutine drives each round: it takes the next shape from the
 * pending queue, drops it step by step, merges its blocks into the shared static collections,
 * clears full rows and scores them, then restarts itself until a column reaches the top row.
 * UpdateSets rebuilds the derived sets that the falling shape and its tip read by reference, and
 * UI and touch callbacks pause, save, resume or steer the current shape.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;

/// <summary>
/// Implements the confirm, game-over, settings, touch and UI callback interfaces so panels and
/// input can call back into the mode; most state flags are plain auto-properties that those
/// callbacks set and SpawnMoves reads.
/// </summary>
public class Mode0 : Tetris, IConfirmHandler, IGameOverHandler, ISettingsHandler, ITouchHandler, IUGUIHandler {
    #region Properties
    #region Prelayout
    /// <summary>
    /// Suffix for every PlayerPrefs key this mode uses, so saved values such as LastScore0 and
    /// BestScore0 stay apart from other modes.
    /// </summary>
    public override int modeIndex {
        get {
            return 0;
        }
    }

    /**
	*Row count
	*/
    public override int rowCount {
        // Row 0 is the bottom row and indices grow upward: a block at row r sits at
        // originPosition.y + r * blockScale, as the game-over grid places them.
        get {
            return 21;
        }
    }

    /**
	*Column count
	*/
    public override int colCount {
        get {
            return 11;
        }
    }

    /**
     *Block scale
     */
    public override float blockScale {
        // World size of one cell, so the 11 by 21 grid spans 4.4 by 8.4 units.
        get {
            return 0.4f;
        }
    }
    #endregion

    #region Script&State
    public override GameManager gameManager { get; set; }
    public override bool gameOver { get; set; }
    public override bool pause { get; set; }
    public override Shape currentShape { get; set; }
    public override ShapeTip currentShapeTip { get; set; }

    public override bool isButtonClicking { get; set; }

    /**
     *Whether restart the game
     */
    public override bool isRestartConfirmed { get; set; }

    /**
     *Current sensitivity
     */
    public override float sensitivity { get; set; }

    public int scoreUpdating { get; set; }
    #endregion

    #region Initial
    
    public override Vector3 originPosition {
        get {
            // Integer division makes colCount / 2 equal 5, so x is -0.4 * 5 = -2.0 and columns 0
            // to 10 sit at x -2.0 to 2.0, centered on zero; row 0 sits at y -4.0.
            return new Vector3(-blockScale * (colCount / 2), -4.0f, .0f);
        }
    }

    /// <summary>
    /// These collections are static, so each is created once and shared by every Mode0 instance;
    /// CleanOnGameOver empties them between games instead of a new instance starting with empty
    /// lists.
    /// </summary>
    private static List<Blockbg> m_Blockbgs;
    public List<Blockbg> blockbgs {
        get {
            if (m_Blockbgs == null) {
                m_Blockbgs = new List<Blockbg>();
            }

            return m_Blockbgs;
        }
    }
    /// <summary>
    /// Every landed shape, kept so DestroyObsoleteShapes can drop a shape once row clears leave it
    /// no active blocks.
    /// </summary>
    private static List<Shape> m_ShapesExists;
    public List<Shape> shapesExists {
        get {
            if (m_ShapesExists == null) {
                m_ShapesExists = new List<Shape>();
            }

            return m_ShapesExists;
        }
    }
    /// <summary>
    /// Blocks of landed shapes plus restored blocks; cleared blocks stay listed with active false,
    /// and entries compare equal to null once their parent shape has been destroyed.
    /// </summary>
    private static List<Block> m_BlocksExists;
    public List<Block> blocksExists {
        get {
            if (m_BlocksExists == null) {
                m_BlocksExists = new List<Block>();
            }

            return m_BlocksExists;
        }
    }
    /// <summary>
    /// Fixed-size queue of Common.pendingCount upcoming shapes; slot 0 plays next and each slot's
    /// Shape keeps a pendingIndex equal to its slot.
    /// </summary>
    private static GameObject[] m_PendingRandomShapeQuene;
    public GameObject[] pendingRandomShapeQuene {
        get {
            if (m_PendingRandomShapeQuene == null) {
                m_PendingRandomShapeQuene = new GameObject[Common.pendingCount];
            }

            return m_PendingRandomShapeQuene;
        }
    }
    #endregion

    #region Block coordinate set
    /// <summary>
    /// Row and column pairs of every active block, rebuilt from blocksExists and handed by
    /// reference to the current shape and its tip.
    /// </summary>
    private static List<int[]> m_CoordinatesExists;
    public List<int[]> coordinatesExists {
        get {
            if (m_CoordinatesExists == null) {
                m_CoordinatesExists = new List<int[]>();
            }

            return m_CoordinatesExists;
        }
    }

    /// <summary>
    /// Empty cells lying under the topmost block of their column; also passed to
    /// Common.GetRandomShapeIndex4Mode0 when new shapes are chosen.
    /// </summary>
    private static List<int[]> m_CoordinatesHole;
    public List<int[]> coordinatesHole {
        get {
            if (m_CoordinatesHole == null) {
                m_CoordinatesHole = new List<int[]>();
            }

            return m_CoordinatesHole;
        }
    }

    /// <summary>
    /// One list per row holding the same int[] instances as coordinatesExists, so a row's occupied
    /// cells can be checked without scanning every block.
    /// </summary>
    private static List<int[]>[] m_SubsetCoordinatesExists;
    public override List<int[]>[] subsetCoordinatesExists {
        get {
            if (m_SubsetCoordinatesExists == null) {
                // The field is assigned before the loop, so the loop's own reads of this property
                // return the new array instead of allocating again.
                m_SubsetCoordinatesExists = new List<int[]>[rowCount];

                for (int i = 0; i < subsetCoordinatesExists.Length; i++) {
                    subsetCoordinatesExists[i] = new List<int[]>();
                }
            }

            return m_SubsetCoordinatesExists;
        }
    }

    /// <summary>
    /// Highest occupied row for each of the 11 columns, or -1 for an empty column; SpawnMoves ends
    /// the game once the largest entry reaches the top row.
    /// </summary>
    private static List<int> m_MaxRowsInBlocksExists;
    public List<int> maxRowsInBlocksExists {
        get {
            if (m_MaxRowsInBlocksExists == null) {
                m_MaxRowsInBlocksExists = new List<int>();
            }

            return m_MaxRowsInBlocksExists;
        }
    }
    #endregion

    #region SpawnShapeAndGameOver
    /// <summary>
    /// Counts finished rounds on this instance; only round 0 may restore a saved current shape.
    /// </summary>
    private int round;
    /// <summary>
    /// Cover grid built by the game-over animation and destroyed again by CleanOnGameOver.
    /// </summary>
    private static List<Block> m_Blocks4GameOver;
    public List<Block> blocks4GameOver {
        get
        {
            if (m_Blocks4GameOver == null) {
                m_Blocks4GameOver = new List<Block>();
            }

            return m_Blocks4GameOver;
        }
    }
    #endregion

    #region Game UI
    private int newScore;
    /// <summary>
    /// Points and floating text of the most recent clear; each animation captures its own text
    /// object, so this field only ever points at the latest one.
    /// </summary>
    private GameObject newScoreTextObj;
    #endregion
    #endregion

    /// <summary>
    /// Hides every button group and panel, then spawns 231 background cells (21 by 11), each
    /// growing from zero to blockScale. All tweens are inserted at time 0, so they run together and
    /// the sequence completes after one Common.durationBackgroundInit, which chains into
    /// OnBlockbgInitAnimationComplete.
    /// </summary>
    public override void InitBackground() {
        for (int i = 0; i < gameManager.groupButtons.Length; i++) {
            gameManager.groupButtons[i].SetActive(false);
        }

        for(int i = 0; i < gameManager.controlButtons.Length; i++) {
            gameManager.controlButtons[i].SetActive(false);
        }

        for (int i = 0; i < gameManager.moveButtons.Length; i++) {
            gameManager.moveButtons[i].SetActive(false);
        }

        gameManager.exitConfirmPanel.SetActive(false);
        gameManager.restartConfirmPanel.SetActive(false);
        gameManager.settingsPanel.SetActive(false);
        gameManager.scoreText.SetActive(false);
        gameManager.messageText.SetActive(false);

        // Resets to finger control, matching the move buttons that were just hidden.
        InitMoveEnableButtonStatus();

        Sequence sequence = DOTween.Sequence();
        for (int i = 0; i < rowCount; i++) {
            for(int j = 0; j < colCount; j++) {
                GameObject bgObj = GameObject.Instantiate(gameManager.blockbg);
                Blockbg bgIns = bgObj.GetComponent<Blockbg>();
                bgIns.row = i;
                bgIns.col = j;
                bgIns.mode = this;
                bgIns.SetPosition(i, j);

                // Starts each cell at zero size so the tween grows it into place.
                bgObj.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

                Tweener fadeInTweener = bgObj.GetComponent<Transform>().DOScale(new Vector3(blockScale, blockScale, 1.0f), Common.durationBackgroundInit).SetEase(Ease.InOutSine);

                sequence.Insert(0f, fadeInTweener);

                blockbgs.Add(bgIns);
            }
        }

        sequence.OnComplete(OnBlockbgInitAnimationComplete);
    }

    /// <summary>
    /// Finger control is the default on every board setup and is shown by the movecontrol_enable
    /// sprite; MoveEnableSwitch swaps between this sprite and finger_enable.
    /// </summary>
    private void InitMoveEnableButtonStatus() {
        gameManager.fingerEnable = true;
        gameManager.moveEnableButton.GetComponent<Image>().sprite = (Resources.Load("movecontrol_enable", typeof(Sprite))) as Sprite;
    }

    /// <summary>
    /// Places the score text with its center half its height above h, the panel height from
    /// Common.GetHight, then slides it down by its full height: a 100-unit tall text with h = 1000
    /// moves from y 1050 to 950.
    /// </summary>
    private void PlayScoreTextInAnimation() {
        float h = Common.GetHight(gameManager.gameUIPanel.GetComponent<RectTransform>());
        GameObject scoreTextObj = gameManager.scoreText;
        float scoreTextObjHeight = scoreTextObj.GetComponent<RectTransform>().rect.height;
        Vector3 scoreTextObjPos = new Vector3(scoreTextObj.transform.position.x, scoreTextObjHeight / 2 + h, 0.0f);
        scoreTextObj.transform.position = scoreTextObjPos;
        scoreTextObj.GetComponent<RectTransform>().DOMoveY(-scoreTextObjHeight / 2 + h, Common.durationBackgroundInit).OnComplete(OnScoreTextAnimiationComplete);
    }

    /// <summary>
    /// Raises the message text from y = -height / 2 to +height / 2, moving it up by its own height.
    /// </summary>
    private void PlayMessageTextInAnimation() {
        GameObject messageTextObj = gameManager.messageText;
        messageTextObj.SetActive(true);
        messageTextObj.GetComponent<MessageText>().InitText();
        float messageTextObjHeight = messageTextObj.GetComponent<RectTransform>().rect.height;
        Vector3 messageTextObjPos = new Vector3(messageTextObj.transform.position.x, -messageTextObjHeight / 2, 0.0f);
        messageTextObj.transform.position = messageTextObjPos;
        messageTextObj.GetComponent<RectTransform>().DOMoveY(messageTextObjHeight / 2, Common.durationBackgroundInit);
    }

    /// <summary>
    /// ScoreText only gets its GameManager and initial text once the slide-in has finished.
    /// </summary>
    private void OnScoreTextAnimiationComplete() {
        gameManager.scoreText.SetActive(true);
        gameManager.scoreText.GetComponent<ScoreText>().gameManager = gameManager;
        gameManager.scoreText.GetComponent<ScoreText>().InitText();
    }

    /// <summary>
    /// Slides every control button except GroupSelectEnableButton down from above the panel, the
    /// same way as the score text; that one button stays inactive from InitBackground. Completion
    /// sets isBackgroundInitFinished, which is what lets SpawnMoves start dropping shapes.
    /// </summary>
    private void PlayUIButtonsInAnimation() {
        float h = Common.GetHight(gameManager.gameUIPanel.GetComponent<RectTransform>());

        Sequence sequence = DOTween.Sequence();
        for (int i = 0; i < gameManager.controlButtons.Length; i++) {
            GameObject buttonObj = gameManager.controlButtons[i];
            if (buttonObj.name == "GroupSelectEnableButton") {
                continue;
            }
            buttonObj.SetActive(true);
            float buttonObjHeight = buttonObj.GetComponent<RectTransform>().rect.height;
            Vector3 buttonObjPos = new Vector3(buttonObj.transform.position.x, buttonObjHeight / 2 + h, 0.0f);
            buttonObj.transform.position = buttonObjPos;

            Tweener moveUpTweener = buttonObj.GetComponent<RectTransform>().DOMoveY(-buttonObjHeight / 2 + h, Common.durationBackgroundInit);

            sequence.Insert(0f, moveUpTweener);
        }

        sequence.OnComplete(OnUIButtonAnimationComplete);
    }

    #region Animation Complete
    private void OnBlockbgInitAnimationComplete() {
        // PlayerPrefs returns an empty string for a missing key, so an empty value or "true" means
        // there is nothing to continue and play starts fresh at once; "false", written by
        // SaveLayout on exit, opens the restart panel, whose buttons call
        // OnRestartOfRestartConfirmClick or OnContinueOfRestartConfirmClick.
        string lastGameOverString = PlayerPrefs.GetString("LastGameOver" + modeIndex);

        // Buttons and score text animate in while play starts; SpawnMoves itself waits for the
        // buttons to finish.
        PlayUIButtonsInAnimation();
        PlayScoreTextInAnimation();

        if (lastGameOverString == string.Empty || lastGameOverString == "true") {
            isRestartConfirmed = true;
            Play();
        } else {
            RestartConfirm restartConfirmPanelIns = gameManager.restartConfirmPanel.GetComponent<RestartConfirm>();
            restartConfirmPanelIns.mode = this;
            restartConfirmPanelIns.PlayInAnimation();
        }
    }

    private void OnUIButtonAnimationComplete() {
        isBackgroundInitFinished = true;
    }
    #endregion

    public override void Pause() {
        // Only sets the flag; SpawnMoves checks it every Common.intervalPause and holds the
        // current shape in place meanwhile.
        pause = true;
    }

    public override void Restart() {
        pause = false;
    }

    public override void Stop() {
        // Stops every coroutine on this component, which ends the SpawnMoves chain and the
        // game-over row animation.
        StopAllCoroutines();
    }

    public override void Play() {
        // isRestartConfirmed must be set before this call, since each loader picks saved or fresh
        // state from it; the pending queue is filled before SpawnMoves starts because its first
        // round reads from it.
        InitSensitivity();
        InitScore();
        PlayMessageTextAnimation();
        InitBlocksExists();
        InitPendingRandomShapeQuene();

        StartCoroutine(SpawnMoves());
    }

    private void InitScore() {
        // A fresh start begins at 0 and a continued game at the saved LastScore; either way the
        // share bonus for the manager's current mode is added, so a saved 120 with a bonus of 30
        // shows 150.
        score = isRestartConfirmed ? 0 : PlayerPrefs.GetInt("LastScore" + modeIndex);
        int bonus = gameManager.bonusShareMode[gameManager.modeIndex];
        score += bonus;
        gameManager.scoreText.GetComponentInChildren<Text>().text = score.ToString();
    }

    private void PlayMessageTextAnimation() {
        GameObject messageTextObj = gameManager.messageText;
        messageTextObj.SetActive(true);
        messageTextObj.GetComponent<MessageText>().mode = this;
        messageTextObj.GetComponent<MessageText>().PlayTextAnimation();
    }

    public void InitSensitivity() {
        float lastSensitivity = PlayerPrefs.GetFloat("LastSensitivity" + modeIndex);
        // A missing key reads as 0, so a stored 0 and no stored value both fall back to
        // Common.sensitivityDefault.
        if (lastSensitivity == .0f) {
            sensitivity = Common.sensitivityDefault;
        } else {
            sensitivity = lastSensitivity;
        }
    }

    private void SetMessageText() {
        MessageText messageText = gameManager.messageText.GetComponent<MessageText>();
        messageText.mode = this;
        messageText.SetText();
    }

    private void InitBlocksExists() {
        // Rebuilds saved blocks from LastBlocksExists, which SaveLayout writes as "row,col" pairs
        // joined by '|'; for example "0,3|0,4|1,4" gives three blocks. Each becomes a
        // free-standing active block in blocksExists, not part of any shape, and UpdateSets then
        // derives the other sets before the first shape falls.
        string lastBlocksExistsString = PlayerPrefs.GetString("LastBlocksExists" + modeIndex);
        if (isRestartConfirmed || lastBlocksExistsString == string.Empty) {
            return;
        }

        string[] positionsString = lastBlocksExistsString.Split('|');
        for (int i = 0; i < positionsString.Length; i++) {
            int row = int.Parse(positionsString[i].Split(',')[0]);
            int col = int.Parse(positionsString[i].Split(',')[1]);
            GameObject blockObj = GameObject.Instantiate(gameManager.block);
            Block blockIns = blockObj.GetComponent<Block>();
            blockIns.mode = this;
            blockIns.active = true;
            blockIns.SetPosition(row, col);
            blocksExists.Add(blockIns);
        }

        UpdateSets();
    }

    private IEnumerator SpawnMoves() {
        // One round per run: wait for the UI, take the next shape, drop it, settle the board, then
        // either start a new run of this coroutine or end the game. Because each round is started
        // from the end of the previous one, Stop ends the whole chain.
        while (true) {
            if (isBackgroundInitFinished) {
                break;
            } else {
                // Polls every Common.intervalPause until OnUIButtonAnimationComplete sets the
                // flag.
                yield return new WaitForSeconds(Common.intervalPause);
            }
        }

        int[] indexAndStateOfCurrentShape = GetIndexAndStateOfCurrentShape();
        int shapeIndex = indexAndStateOfCurrentShape[0];
        int state = indexAndStateOfCurrentShape[1];
        GameObject currentShapeObj = Common.CreateShape(shapeIndex, state, this);

        if (currentShapeObj == null) {
            Debug.LogError("Shape is not created correctly.");
        }

        string shapeName = currentShapeObj.GetComponent<Shape>().shapeName;
        // The tip is built from the shape's own name and state, so it shows the same piece in the
        // same orientation.
        GameObject currentShapeTipObj = Common.CreateShapeTip(shapeName, state, this);
        if (currentShapeTipObj == null) {
            Debug.LogError("ShapeTip is not created correctly.");
        }

        currentShape = currentShapeObj.GetComponent<Shape>();
        currentShapeTip = currentShapeTipObj.GetComponent<ShapeTip>();

        // The shape and tip receive references to the shared lists, so UpdateSets after each
        // landing is visible to the next shape; they also hold each other so they can stay in
        // step.
        currentShape.InitShapePosition();
        currentShape.blocksExists = blocksExists;
        currentShape.coordinatesExists = coordinatesExists;
        currentShape.subsetCoordinatesExists = subsetCoordinatesExists;
        currentShape.maxRowsInBlocksExists = maxRowsInBlocksExists;
        currentShape.coordinatesHole = coordinatesHole;

        currentShapeTip.InitShapePosition();
        currentShapeTip.blockScale = blockScale;
        currentShapeTip.coordinatesExists = coordinatesExists;
        currentShapeTip.subsetCoordinatesExists = subsetCoordinatesExists;
        currentShapeTip.coordinatesHole = coordinatesHole;

        currentShape.currentShapeTip = currentShapeTip;
        currentShapeTip.currentShape = currentShape;
        currentShape.isFixed = false;
        // While paused the loop idles without moving; otherwise the shape steps down once per
        // Common.GetInterval(this) seconds until it can no longer move, and user moves in between
        // act on the same currentShape.
        while (true) {
            if (pause) {
                yield return new WaitForSeconds(Common.intervalPause);
            } else if (currentShape.IsMovableDown()) {
                currentShape.MoveDown();
                float interval = Common.GetInterval(this);
                yield return new WaitForSeconds(interval);
            } else {
                break;
            }
        }

        // Settling order matters: the shape's blocks join blocksExists before full rows are found,
        // rows are marked before the blocks above them are lowered, and the sets are rebuilt only
        // after every block has its final row, so holes and column heights match the new board.
        currentShape.isFixed = true;
        AddShapeExists(currentShape);
        UpdateBlocksExists(currentShape);
        List<int> rows = GetRowNumsAndMarkBlocksToRemove();
        FillRemovedRows(rows);
        UpdateScore(rows);
        UpdateSets();

        // A new tip is made with every shape, so the old one goes here; shapes whose blocks were
        // all cleared go too.
        Destroy(currentShapeTip.gameObject);
        DestroyObsoleteShapes();

        // Common.GetMax takes the largest of the 11 column heights; play continues while it is
        // below row 20 (rowCount - 1), and a landed block in row 20 ends the game.
        int maxRow = Common.GetMax(maxRowsInBlocksExists);
        if (maxRow < rowCount - 1) {
            round++;
            StartCoroutine(SpawnMoves());
        } else {
            gameOver = true;
            // "true" makes the next start skip the continue prompt. Stop runs before
            // PlayGameOverAnimation, because stopping afterwards would also end the coroutine that
            // call starts.
            PlayerPrefs.SetString("LastGameOver" + modeIndex, "true");
            SaveBestScore();
            Stop();
            PlayGameOverAnimation();
        }
    }

    private void SaveBestScore() {
        // The best score is only ever raised; a missing key reads as 0.
        int bestScore = PlayerPrefs.GetInt("BestScore" + modeIndex.ToString());
        if (score > bestScore) {
            PlayerPrefs.SetInt("BestScore" + modeIndex.ToString(), score);
        }
    }

    private int[,] GetIndexAndStateToInitPendingShape() {
        // Returns one row per queue slot, shape index in column 0 and state in column 1. A fresh
        // start draws each from Common; a continued game parses LastPendingShapes, "name,state"
        // pairs joined by '|', looking names up with Common.GetShapeIndex. Slots with no saved
        // pair keep index 0 and state 0.
        int[,] indexAndStateToInitPendingShape = new int[pendingRandomShapeQuene.Length, 2];
        string lastPendingShapesString = PlayerPrefs.GetString("LastPendingShapes" + modeIndex);
        if (isRestartConfirmed || lastPendingShapesString == string.Empty) {
            for (int i = 0; i < pendingRandomShapeQuene.Length; i++) {
                int randomShapeIndex = Common.GetRandomShapeIndex4Mode0(pendingRandomShapeQuene, coordinatesHole);
                indexAndStateToInitPendingShape[i, 0] = randomShapeIndex;
                indexAndStateToInitPendingShape[i, 1] = Common.GetRandomShapeState(randomShapeIndex);
            }
        } else {
            string[] shapeName2StateList = lastPendingShapesString.Split('|');
            for (int i = 0; i < shapeName2StateList.Length; i++) {
                indexAndStateToInitPendingShape[i, 0] = Common.GetShapeIndex(shapeName2StateList[i].Split(',')[0]);
                indexAndStateToInitPendingShape[i, 1] = int.Parse(shapeName2StateList[i].Split(',')[1]);
            }
        }

        return indexAndStateToInitPendingShape;
    }

    private void InitPendingRandomShapeQuene() {
        // Creates the queued shapes hidden; they are shown once SpawnMoves takes its first shape,
        // in GetIndexAndStateOfCurrentShape or in GetFirstShapeFromQuene.
        GameObject obj;
        Shape ins;
        int index;
        int state;
        int[,] indexAndStateToInitPendingShape = GetIndexAndStateToInitPendingShape();
        for (int i = 0; i < pendingRandomShapeQuene.Length; i++) {
            index = indexAndStateToInitPendingShape[i, 0];
            state = indexAndStateToInitPendingShape[i, 1];
            obj = Common.CreateShape(index, state, this);
            if (obj == null) {
                Debug.LogError("Shape is not created correctly.");
            }
            ins = obj.GetComponent<Shape>();
            ins.inPendingQuene = true;
            ins.pendingIndex = i;
            ins.SetVisible(false);

            pendingRandomShapeQuene[i] = obj;
        }
    }

    private int[] GetIndexAndStateOfCurrentShape() {
        // On the first round of a continued game the saved "name,state" in LastCurrentShape is
        // restored and the queue is only revealed, not shifted. Every other round takes the next
        // shape from the queue, keeps just its name and state and destroys its object, since
        // Common.CreateShape builds a fresh one for play.
        int[] indexAndState = new int[2];
        string lastCurrentShape = PlayerPrefs.GetString("LastCurrentShape" + modeIndex);
        if (round == 0 && !isRestartConfirmed && lastCurrentShape != string.Empty) {
            string[] shapeNameAndState = lastCurrentShape.Split(',');
            indexAndState = new int[] { Common.GetShapeIndex(shapeNameAndState[0]), int.Parse(shapeNameAndState[1]) };

            for(int i = 0; i < pendingRandomShapeQuene.Length; i++) {
                pendingRandomShapeQuene[i].GetComponent<Shape>().SetVisible(true);
            }
        } else {
            Shape shape = GetFirstShapeFromQuene();
            indexAndState[0] = Common.GetShapeIndex(shape.shapeName);
            indexAndState[1] = shape.state;
            Destroy(shape.gameObject);
        }

        return indexAndState;
    }

    private Shape GetFirstShapeFromQuene() {
        // Pops slot 0 and appends a new random shape. Each object is first snapped to its current
        // slot's position and scale; after the array shifts left, the final loop tweens each
        // object over one second to the slot it now holds, so every shape slides one place forward
        // and the new one appears in the last slot.
        Shape rootShape = pendingRandomShapeQuene[0].GetComponent<Shape>();
        Vector3[] tempPositionsPendingShape = Common.GetPositionsPendingShape(this, 0);
        Vector2[] tempLocalScales = Common.GetLocalScalesPendingShape();
        for (int i = 0; i < pendingRandomShapeQuene.Length; i++) {
            pendingRandomShapeQuene[i].transform.localScale = tempLocalScales[i];
            pendingRandomShapeQuene[i].transform.position = tempPositionsPendingShape[i];
        }

        for (int i = 0; i < pendingRandomShapeQuene.Length - 1; i++) {
            pendingRandomShapeQuene[i] = pendingRandomShapeQuene[i + 1];
            // Decremented in step with the shift so each shape's stored index still equals its
            // slot.
            pendingRandomShapeQuene[i].GetComponent<Shape>().pendingIndex--;
        }
        int newRandomShapeIndex = Common.GetRandomShapeIndex4Mode0(pendingRandomShapeQuene, coordinatesHole);
        int newRandomShapeState = Common.GetRandomShapeState(newRandomShapeIndex);
        GameObject newRandomShapeObj = Common.CreateShape(newRandomShapeIndex, newRandomShapeState, this);
        if (newRandomShapeObj == null) {
            Debug.LogError("Shape is not created correctly.");
        }
        newRandomShapeObj.transform.localScale = tempLocalScales[pendingRandomShapeQuene.Length - 1];
        newRandomShapeObj.transform.position = tempPositionsPendingShape[pendingRandomShapeQuene.Length - 1];
        Shape newRandomShape = newRandomShapeObj.GetComponent<Shape>();
        newRandomShape.inPendingQuene = true;
        newRandomShape.pendingIndex = pendingRandomShapeQuene.Length - 1;
        newRandomShape.SetVisible(true);
        pendingRandomShapeQuene[pendingRandomShapeQuene.Length - 1] = newRandomShapeObj;

        for (int i = 0; i < pendingRandomShapeQuene.Length; i++) {
            pendingRandomShapeQuene[i].GetComponent<Shape>().SetVisible(true);
            pendingRandomShapeQuene[i].GetComponent<Transform>().DOScale(tempLocalScales[i], 1.00f);
            pendingRandomShapeQuene[i].GetComponent<Transform>().DOMove(tempPositionsPendingShape[i], 1.00f);
        }
        
        return rootShape;
    }

    private void AddShapeExists(Shape shape) {
        shapesExists.Add(shape);
    }

    private void UpdateBlocksExists(Shape shape) {
        // Drops destroyed entries left by earlier shape destruction, then appends the landed
        // shape's blocks, which stay children of that shape's object.
        for (int i = 0; i < blocksExists.Count; i++) {
            if (blocksExists[i] == null) {
                blocksExists.RemoveAt(i);
            }
        }
        for (int i = 0; i < shape.blocks.Length; i++) {
            blocksExists.Add(shape.blocks[i]);
        }
    }

    /// <summary>
    /// Scans rows from the top (row 20) down and returns the full rows in that descending order, or
    /// null when there are no blocks. A row counts as full when its entry from
    /// Common.GetSumsOfEachRow equals 66, that is 11 * 12 / 2 = 1 + 2 + ... + 11. Blocks in full
    /// rows are only deactivated, not destroyed, so later steps can skip them by the active flag.
    /// </summary>
    public List<int> GetRowNumsAndMarkBlocksToRemove() {
        if (blocksExists.Count == 0) {
            return null;
        }

        List<int> rows = new List<int>();
        int sumOfOneRow = colCount * (colCount + 1) / 2;
        int[] sumsOfEachRow = Common.GetSumsOfEachRow(rowCount, blocksExists);
        for (int i = rowCount - 1; i >= 0; i--) {
            if (sumsOfEachRow[i] == sumOfOneRow) {
                rows.Add(i);
                // Walks backward so RemoveAt of destroyed entries does not skip the following
                // element.
                for (int j = blocksExists.Count - 1; j >= 0; j--) {
                    if (blocksExists[j] == null) {
                        blocksExists.RemoveAt(j);
                        continue;
                    }
                    try {
                        int row = blocksExists[j].row;
                        if (row == i && blocksExists[j].active) {
                            blocksExists[j].gameObject.SetActive(false);
                            blocksExists[j].active = false;
                        }
                    } catch (System.Exception ex) {
                        print(ex.Message);
                    }
                }
            }
        }

        return rows;
    }

    private void FillRemovedRows(List<int> rows) {
        // Sorts rows ascending and lowers blocks for the highest cleared row first. With rows 2
        // and 5 cleared, pass 5 moves blocks above row 5 down one, then pass 2 moves everything
        // above row 2 down one, so a block at 7 ends at 5 and one at 6 at 4; running row 2 first
        // would send both to row 5.
        if (rows == null || rows.Count == 0) {
            return;
        }
        rows.Sort();

        Block block;
        for (int i = rows.Count - 1; i >= 0; i--) {
            for (int j = 0; j < blocksExists.Count; j++) {
                block = blocksExists[j];
                if (!block.active) {
                    continue;
                }
                if (block.row > rows[i]) {
                    block.SetPosition(block.row - 1, block.col);
                }
            }
        }
    }

    private void UpdateScore(List<int> rows) {
        // Points come from Common.GetScore for the number of rows cleared at once; they are added
        // to score only when the floating-text animation finishes.
        if (rows.Count == 0) {
            return;
        }
        newScore = Common.GetScore(rows.Count);
        PlayNewScoreAnimation(newScore);
    }

    #region Seperated method invoked by UpdateScore
    private void PlayNewScoreAnimation(int newScore) {
        // Spawns the points text at the landed shape's position, then runs two parallel tracks: it
        // rises to y = originPosition.y + 0.4 * 21.5 = 4.6 over 2 s while halving its scale, then
        // moves to 4.64 over 0.5 s while shrinking to zero, 2.5 s in all.
        Sequence singleSequence = DOTween.Sequence();
        Sequence subSequence1 = DOTween.Sequence();
        Sequence subSequence2 = DOTween.Sequence();

        newScoreTextObj = Common.CreateNewScoreText(newScore, this);
        if (newScoreTextObj == null) {
            Debug.LogError("ScoreTextObj is not created correctly.");
        }
        Tweener moveAnimation1;
        Tweener scaleAnimation;

        Vector3 shapePosition = currentShape.gameObject.transform.position;
        Vector3 shapeScale = currentShape.gameObject.transform.localScale;
        newScoreTextObj.transform.position = new Vector3(shapePosition.x, shapePosition.y, newScoreTextObj.transform.position.z);
        newScoreTextObj.transform.localScale = new Vector3(shapeScale.x, shapeScale.y / 2, newScoreTextObj.transform.localScale.z);

        Vector3 targetPosition1 = new Vector3(0, originPosition.y + blockScale * (rowCount + 0.5f), newScoreTextObj.transform.position.z);
        moveAnimation1 = newScoreTextObj.transform.DOMove(targetPosition1, 2.0f).SetEase(Ease.InOutSine);
        subSequence1.Append(moveAnimation1);

        Vector3 targetScale = new Vector3(newScoreTextObj.transform.localScale.x / 2, newScoreTextObj.transform.localScale.y / 2, newScoreTextObj.transform.localScale.z);
        scaleAnimation = newScoreTextObj.transform.DOScale(targetScale, 2.0f);
        subSequence2.Append(scaleAnimation);

        Vector3 targetPosition2 = new Vector3(0, originPosition.y + blockScale * (rowCount + 0.6f), newScoreTextObj.transform.position.z);
        moveAnimation1 = newScoreTextObj.transform.DOMove(targetPosition2, 0.5f).SetEase(Ease.InOutSine);
        subSequence1.Append(moveAnimation1);

        Vector3 targetScale2 = new Vector3(0, 0, newScoreTextObj.transform.localScale.z);
        scaleAnimation = newScoreTextObj.transform.DOScale(targetScale2, .5f);
        subSequence2.Append(scaleAnimation);

        singleSequence.Insert(0f, subSequence1);
        singleSequence.Insert(0f, subSequence2);
        // The closure captures this local rather than the field, so when another clear starts
        // before this one ends, each completion adds its own points and destroys its own text.
        GameObject scoreTextObj = newScoreTextObj;
        singleSequence.OnComplete(() => OnNewScoreMoveAnimationComplete(newScore, scoreTextObj));
    }

    private void OnNewScoreMoveAnimationComplete(int newScore, GameObject newScoreTextObj) {
        ScoreText scoreText = gameManager.scoreText.GetComponent<ScoreText>();
        // ScoreText receives the total from before the add and the total after it before
        // PlayScoreAnimation runs, for example 150 and 250 after a 100-point clear.
        scoreText.lastScore = score;
        score += newScore;
        SetMessageText();
        scoreText.score = score;

        scoreText.PlayScoreAnimation();

        TryDestroyNewScoreTextObj(newScoreTextObj);
    }

    private void TryDestroyNewScoreTextObj(GameObject newScoreTextObj) {
        try {
            if (newScoreTextObj != null) {
                Destroy(newScoreTextObj);
            }
        }
        catch (System.Exception ex) {
            print(ex.Message);
        }
    }

    #endregion

    #region DestroyObsoleteObj
    private void DestroyObsoleteNewScore() {
        if (newScoreTextObj != null) {
            Destroy(newScoreTextObj);
        }
    }

    private void DestroyObsoleteBlocks() {
        // Removes inactive, already-cleared blocks, walking backward so RemoveAt does not skip
        // entries.
        if (blocksExists.Count == 0) {
            return;
        }

        for (int i = blocksExists.Count - 1; i >= 0; i--) {
            if (!blocksExists[i].active) {
                Destroy(blocksExists[i].gameObject);
                blocksExists.RemoveAt(i);
            }
        }
    }

    private void DestroyObsoleteShapes() {
        if (shapesExists.Count == 0) {
            return;
        }

        for (int i = shapesExists.Count - 1; i >= 0; i--) {
            // GetComponentsInChildren skips inactive components by default, so a shape whose
            // blocks were all deactivated by row clears counts as empty and is destroyed with
            // those blocks; their blocksExists entries then compare equal to null, which the null
            // checks in UpdateBlocksExists and GetRowNumsAndMarkBlocksToRemove handle.
            Block[] blocksOfShape = shapesExists[i].GetComponentsInChildren<Block>();
            if (blocksOfShape.Length == 0) {
                Destroy(shapesExists[i].gameObject);
                shapesExists.RemoveAt(i);
            }
        }
    }
    #endregion

    #region Update two collection sets
    /**
     *Update all sets and array of blocks.
     */
    public void UpdateSets() {
        // Order matters: the per-row lists and the column heights are derived from
        // coordinatesExists, and holes need both of them.
        UpdateCoordinatesExists();
        UpdateSubsetCoordinatesExists();
        UpdateMaxRowsInBlocksExists();
        UpdateCoordiantesHole();
    }

    public void UpdateCoordinatesExists() {
        coordinatesExists.Clear();

        for (int i = 0; i < blocksExists.Count; i++) {
            // Only active blocks count, so cells cleared this round are already free.
            if (!blocksExists[i].active) {
                continue;
            }

            coordinatesExists.Add(new int[] { blocksExists[i].row, blocksExists[i].col });
        }
    }

    public void UpdateSubsetCoordinatesExists() {
        for (int i = 0; i < subsetCoordinatesExists.Length; i++) {
            subsetCoordinatesExists[i].Clear();
        }

        int row;
        for (int i = 0; i < coordinatesExists.Count; i++) {
            row = coordinatesExists[i][0];

            // Rows above the board have no bucket in the 21-entry array and are left out.
            if (row >= rowCount) {
                continue;
            }

            subsetCoordinatesExists[row].Add(coordinatesExists[i]);
        }
    }

    public void UpdateMaxRowsInBlocksExists() {
        maxRowsInBlocksExists.Clear();

        int row;
        int col;
        for (int i = 0; i < colCount; i++) {
            // Every column starts at -1 and is raised to its highest occupied row; blocks at (0,3)
            // and (4,3) give column 3 the value 4.
            maxRowsInBlocksExists.Add(-1);
        }

        for (int i = 0; i < coordinatesExists.Count; i++) {
            row = coordinatesExists[i][0];
            col = coordinatesExists[i][1];
            if (row > rowCount - 1) {
                continue;
            }

            if (row > maxRowsInBlocksExists[col]) {
                maxRowsInBlocksExists[col] = row;
            }
        }
    }

    public void UpdateCoordiantesHole() {
        // For each column, every empty cell below its highest block is a hole: column 3 with
        // blocks at rows 0, 2 and 4 yields holes (1,3) and (3,3). Columns with height 0 or -1 have
        // no cells below their top and are skipped.
        coordinatesHole.Clear();

        int maxRow;
        int[] tempCoordinate;
        List<int[]> subSetOfCoordinatesExists;
        for (int j = 0; j < maxRowsInBlocksExists.Count; j++) {
            maxRow = maxRowsInBlocksExists[j];
            if (maxRow <= 0) {
                continue;
            }

            for (int i = 0; i < maxRow; i++) {
                tempCoordinate = new int[] { i, j };
                subSetOfCoordinatesExists = subsetCoordinatesExists[i];
                if (!Common.IsContained(tempCoordinate, subSetOfCoordinatesExists)) {
                    coordinatesHole.Add(tempCoordinate);
                }
            }
        }
    }
    #endregion

    #region Game over
    public void PlayGameOverAnimation() {
        StartCoroutine(SpawShowBlocksByRow());
    }

    /**
	*Spaw blocks by row to show layout of shapes from bottom to top.
	*/
    private IEnumerator SpawShowBlocksByRow() {
        // Builds a full 21 by 11 cover of blocks, one row per Common.intervalGameOverAnimation
        // from the bottom up, each block growing from zero to blockScale over 0.5 s.
        GameObject block = gameManager.block;
        for (int i = 0; i < rowCount; i++) {
            for (int j = 0; j < colCount; j++) {
                GameObject blockObj = Instantiate(block);
                blockObj.gameObject.GetComponent<Block>().mode = this;
                blockObj.transform.position = new Vector3(originPosition.x + j * blockScale, originPosition.y + i * blockScale, blockObj.transform.position.z);

                blockObj.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

                Tweener fadeInTweener = blockObj.GetComponent<Transform>().DOScale(new Vector3(blockScale, blockScale, 1.0f), 0.50f).SetEase(Ease.InOutSine);

                this.blocks4GameOver.Add(blockObj.GetComponent<Block>());

                // Only the last block of the top row carries the callback; it fires 0.5 s after
                // that row starts, when every earlier row's tweens have already finished.
                if (i == rowCount - 1 && j == colCount - 1) {
                    fadeInTweener.OnComplete(OnGameOverBlocksAnimationComplete);
                }
            }

            yield return new WaitForSeconds(Common.intervalGameOverAnimation);
        }
    }

    private void OnGameOverBlocksAnimationComplete() {
        // Shows the game-over panel, then runs CleanOnGameOver, which also destroys the cover
        // blocks just built.
        GameObject gameOverPanel = gameManager.gameOverPanel;

        gameManager.display = "GameOver";
        gameOverPanel.SetActive(true);
        gameOverPanel.GetComponent<GameOver>().mode = this;
        gameOverPanel.GetComponent<GameOver>().Init();
        gameOverPanel.GetComponent<GameOver>().PlayScoreAnimation();

        CleanOnGameOver();

        Common.EndUmeng(modeIndex);
    }
    #endregion

    /**
     *Clean Object of Scene.
     */
    public override void CleanOnGameOver() {
        // Also empties the shared static collections; UpdateSets after blocksExists is cleared
        // leaves no coordinates or holes and resets every column height to -1.
        gameManager.ClearBonusShareMode();

        for (int i = 0; i < blocksExists.Count; i++) {
            if (blocksExists[i] != null) {
                Destroy(blocksExists[i].gameObject);
            }
        }
        blocksExists.Clear();

        UpdateSets();

        for (int i = 0; i < shapesExists.Count; i++) {
            if (shapesExists[i] != null) {
                Destroy(shapesExists[i].gameObject);
            }
        }
        shapesExists.Clear();

        for (int i = 0; i < blockbgs.Count; i++) {
            Destroy(blockbgs[i].gameObject);
        }
        blockbgs.Clear();

        // The array keeps its slots after the objects are destroyed; InitPendingRandomShapeQuene
        // overwrites every slot at the next Play.
        for (int i = 0; i < pendingRandomShapeQuene.Length; i++) {
            if (pendingRandomShapeQuene[i] != null) {
                Destroy(pendingRandomShapeQuene[i].gameObject);
            }
        }
        if (currentShape != null) {
            Destroy(currentShape.gameObject);
        }
        if (currentShapeTip != null) {
            Destroy(currentShapeTip.gameObject);
        }

        for (int j = 0; j < blocks4GameOver.Count; j++) {
            Destroy(blocks4GameOver[j].gameObject);
        }
        blocks4GameOver.Clear();
    }

    #region UI callback
    public void OnGameOverHomeClick() {
        Common.ShowUnitySimpleAd();
        gameManager.Welcome();
    }

    public void OnReplayClick() {
        gameManager.EnterGame();
    }

    public void OnShareClick() {
    }

    public void OnRestartOfRestartConfirmClick() {
        // Both restart-panel choices set isRestartConfirmed before Play, which decides whether the
        // loaders use saved or fresh state.
        isRestartConfirmed = true;
        Play();
    }

    public void OnContinueOfRestartConfirmClick() {
        isRestartConfirmed = false;
        Play();
    }

    public void OnHomeClick() {
        // Pauses before the exit panel opens; its continue choice clears the pause again.
        pause = true;
        ExitConfirm exitConfirmIns = gameManager.exitConfirmPanel.GetComponent<ExitConfirm>();
        exitConfirmIns.mode = this;
        exitConfirmIns.PlayInAnimation();
    }

    public void OnContinueOfExitConfirmClick() {
        pause = false;
    }

    public void OnHomeOfExitConfirmClick() {
        // SaveLayout runs before CleanOnGameOver because it reads blocksExists, the queue and
        // currentShape, all of which cleanup destroys.
        pause = false;
        Stop();
        SaveLayout();
        CleanOnGameOver();
        gameManager.Welcome();
    }
    #region SaveLayout
    /// <summary>
    /// An empty board only marks the game over, so the next start offers no continue; the previous
    /// save keys keep their old values.
    /// </summary>
    private void SaveLayout() {
        if (blocksExists.Count == 0) {
            PlayerPrefs.SetString("LastGameOver" + modeIndex, "true");
            return;
        }

        PlayerPrefs.SetString("LastGameOver" + modeIndex, "false");
        StringBuilder blocksExistsString = new StringBuilder();
        Block block;
        string tempString = string.Empty;
        for (int i = 0; i < blocksExists.Count; i++) {
            block = blocksExists[i];
            if (block == null || !block.GetComponent<Block>().active) {
                continue;
            }

            tempString = block.row + "," + block.col + "|";
            tempString.Remove(tempString.Length - 1);
            blocksExistsString.Append(tempString);
        }
        if (blocksExistsString.Length > 0) {
            // Strips the final '|' so the result parses back in InitBlocksExists, e.g. "0,3|0,4".
            blocksExistsString.Remove(blocksExistsString.Length - 1, 1);
        }
        PlayerPrefs.SetString("LastBlocksExists" + modeIndex, blocksExistsString.ToString());

        tempString = string.Empty;
        GameObject tempObj;
        for (int i = 0; i < pendingRandomShapeQuene.Length; i++) {
            tempObj = pendingRandomShapeQuene[i];
            if (tempObj == null) {
                continue;
            }

            // Written as "name,state" pairs separated by '|', the form
            // GetIndexAndStateToInitPendingShape parses.
            tempString += tempObj.GetComponent<Shape>().shapeName + "," + tempObj.GetComponent<Shape>().state;
            if (i != pendingRandomShapeQuene.Length - 1) {
                tempString += "|";
            }
        }
        PlayerPrefs.SetString("LastPendingShapes" + modeIndex, tempString);

        // Before the first spawn the saved current shape and score still hold.
        if (currentShape == null) {
            return;
        }
        // Stored as "name,state" for GetIndexAndStateOfCurrentShape to restore on the first round
        // of the next continued game.
        tempString = currentShape.shapeName + "," + currentShape.state;
        PlayerPrefs.SetString("LastCurrentShape" + modeIndex, tempString);

        PlayerPrefs.SetInt("LastScore" + modeIndex, score);
    }
    #endregion

    public void OnSettingsClick() {
        // Ignored while gameManager reports a dialog panel showing; otherwise the game pauses and
        // the settings panel opens.
        if (gameManager.IsDialogPanelShowing()) {
            return;
        }
        pause = true;
        Settings settingsPanelIns = gameManager.settingsPanel.GetComponent<Settings>();
        settingsPanelIns.mode = this;
        settingsPanelIns.PlayInAnimation();
    }

    public void OnSensivitySlide(float value) {
        // Maps the slider to value * 20 plus the remainder of Common.sensitivityDefault divided by
        // 10, so a slider at 0.5 gives 10 plus that remainder; the result is stored for
        // InitSensitivity and the message text is refreshed.
        sensitivity = value * 20 + Common.sensitivityDefault % 10;
        PlayerPrefs.SetFloat("LastSensitivity" + modeIndex, sensitivity);
        gameManager.messageText.GetComponent<MessageText>().SetText();
    }

    public void OnBrightnessSlide(float value) {
        // Fades the panel image opposite to the slider: 0.3 gives alpha 0.7 over 0.1 s.
        gameManager.gameUIPanel.GetComponent<Image>().DOFade(1.0f - value, 0.1f);
    }

    public void OnNightClick(bool value) {
        // Night mode fades the panel image to alpha 0.5; turning it off fades it to 0.
        float toValue = value ? 0.5f : 0.0f;
        gameManager.gameUIPanel.GetComponent<Image>().DOFade(toValue, 0.5f);
    }

    public void OnPauseClick() {
        // Does nothing until the board and buttons have finished animating in; after that it
        // toggles between Pause and Restart, each of which sets pause itself.
        if (!isBackgroundInitFinished) {
            return;
        }

        if (!pause) {
            pause = false;
            Pause();
        } else {
            pause = true;
            Restart();
        }
    }

    public void OnGroupSelectEnableClick() {
    }

    public void OnMoveEnableClick() {
        MoveEnableSwitch();
    }


    private void MoveEnableSwitch() {
        // Turning finger control off brings the move buttons in over 1 s; turning it back on sends
        // them below the panel over 0.3 s, and the button sprite swaps with the mode.
        if (gameManager.fingerEnable) {
            gameManager.moveEnableButton.GetComponent<Image>().sprite = (Resources.Load("finger_enable", typeof(Sprite))) as Sprite;
            gameManager.fingerEnable = false;
            PlayMoveButtonsInAnimation(1.0f, null);
        } else {
            gameManager.moveEnableButton.GetComponent<Image>().sprite = (Resources.Load("movecontrol_enable", typeof(Sprite))) as Sprite;
            gameManager.fingerEnable = true;
            PlayMoveButtonsOutAnimation(0.3f);
        }
    }

    public void PlayMoveButtonsInAnimation(float duration, TweenCallback callback) {
        float w = Common.GetWidth(gameManager.gameUIPanel.GetComponent<RectTransform>());
        float h = Common.GetHight(gameManager.gameUIPanel.GetComponent<RectTransform>());
        float height = gameManager.leftButton.GetComponent<RectTransform>().rect.height;

        // Buttons 0 and 1 form the upper pair and 2 and 3 the lower pair, at a quarter and three
        // quarters of the panel width, so four move buttons are positioned. Each drops by h / 2
        // and bounces into place: with h = 1000 and button height 140, the upper pair goes from y
        // 1210 to 710 and the lower from 1050 to 550.
        Vector3[] outPositions = new Vector3[] {
            new Vector3(w / 4, h + height + height / 2, 0.0f),
            new Vector3(w * 3 / 4, h + height + height / 2, 0.0f),
            new Vector3(w / 4, h + height / 2 - height / 7, 0.0f),
            new Vector3(w * 3 / 4, h + height / 2 - height / 7, 0.0f)
        };

        Vector3[] inPositions = new Vector3[] {
            new Vector3(w / 4, h / 2 + height + height / 2, 0.0f),
            new Vector3(w * 3 / 4, h / 2 + height + height / 2, 0.0f),
            new Vector3(w / 4, h / 2 + height / 2 - height / 7, 0.0f),
            new Vector3(w * 3 / 4, h / 2 + height / 2 - height / 7, 0.0f)
        };

        GameObject obj;
        Tweener tweener;
        for (int i = 0; i < gameManager.moveButtons.Length; i++) {
            obj = gameManager.moveButtons[i];
            obj.SetActive(true);
            obj.transform.position = outPositions[i];
            tweener = obj.transform.DOMove(inPositions[i], duration)
                .SetEase(Ease.OutBounce);

            // Only the last button's tween carries the callback, so it runs once per animation.
            if (i == gameManager.moveButtons.Length - 1) {
                tweener.OnComplete(callback);
            }
        }
    }

    public void PlayMoveButtonsOutAnimation(float duration) {
        float w = Common.GetWidth(gameManager.gameUIPanel.GetComponent<RectTransform>());
        float h = Common.GetHight(gameManager.gameUIPanel.GetComponent<RectTransform>());
        float height = gameManager.leftButton.GetComponent<RectTransform>().rect.height;

        // Targets lie below the panel at -h plus each row's offset: with h = 1000 and height 140
        // the upper pair ends at -790 and the lower at -930. The buttons stay active after moving
        // out.
        Vector3[] inPositions = new Vector3[] {
            new Vector3(w / 4, -h + height + height / 2, 0.0f),
            new Vector3(w * 3 / 4, -h + height + height / 2, 0.0f),
            new Vector3(w / 4, -h + height / 2, 0.0f),
            new Vector3(w * 3 / 4, -h + height / 2, 0.0f)
        };

        GameObject obj;
        Tweener tweener;
        for (int i = 0; i < gameManager.moveButtons.Length; i++) {
            obj = gameManager.moveButtons[i];
            obj.SetActive(true);
            tweener = obj.transform.DOMove(inPositions[i], duration)
                .SetEase(Ease.InSine);
        }
    }

    /// <summary>
    /// Click and touch handlers forward to the current shape, which is only set once SpawnMoves
    /// spawns the first one; the touch variants pass a column offset for multi-column moves.
    /// </summary>
    public void OnMoveLeftClick() {
        currentShape.MoveLeft();
    }

    public void OnMoveRightClick() {
        currentShape.MoveRight();
    }

    public void OnMoveDownClick() {
        currentShape.MoveDownFast();
    }

    public void OnRotateClick() {
        currentShape.Rotate();
    }

    public void OnMoveLeftTouch(int offset) {
        currentShape.MoveLeft(offset);
    }

    public void OnMoveRightTouch(int offset) {
        currentShape.MoveRight(offset);
    }

    public void OnMoveDownTouch() {
        currentShape.MoveDownFast();
    }

    public void OnRotateTouch() {
        currentShape.Rotate();
    }
    #endregion
}
