/*
 * Holds one falling piece made of Block objects and moves, rotates and collision-checks it on a
 * grid of mode.rowCount rows by mode.colCount columns, with row 0 at the bottom. The piece's
 * anchor (row, col) plus the per-state offset table from Common.GetOffsetsWithState gives every
 * block's cell. SetPosition places the transform, and UpdateCoordinates copies those cells into
 * the blocks. Collision checks build the cells a move or rotation would reach and look each one up
 * in subsetCoordinatesExists, which holds the occupied cells bucketed by row; rows at or above
 * rowCount are skipped. Moves and rotations take one static lock, and most then call
 * currentShapeTip.Locate so the landing preview follows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Several members are virtual so ShapeTip can send coordinate updates, grouping and rotation to
/// its BlockTip array instead of blocks.
/// </summary>
public class Shape : MonoBehaviour {
    public string shapeName;
    /// <summary>
    /// Game mode that supplies rowCount, colCount, the origin positions and the held-button flag;
    /// every grid bound check reads it.
    /// </summary>
    public Tetris mode { get; set; }

    /// <summary>
    /// When set before Start, the piece is shown in queue slot pendingIndex, scaled and placed by
    /// Common instead of on the grid.
    /// </summary>
    public bool inPendingQuene { get; set; }
    public int pendingIndex { get; set; }
    /// <summary>
    /// World units per grid cell: both block local positions and SetPosition multiply cell offsets
    /// by it.
    /// </summary>
    public float blockScale { get; set; } // scale for all blocks

    public int countRotate { get; set; } // rotate count
    /// <summary>
    /// Index into the offset table for this shape; GetNextState wraps it at 2 or 4 depending on
    /// shapeName.
    /// </summary>
    public int state { get; set; } // current state
    public bool rotatable { get; set; } // update each time rotate
    /// <summary>
    /// When true, MoveLeft(n), MoveRight(n) and Rotate return without acting.
    /// </summary>
    public bool isFixed { get; set; }

    /// <summary>
    /// Selects mode.originPositions[group] as the grid origin whenever mode.modeIndex is not 0.
    /// </summary>
    public int group { get; set; }
	public int row { get; set; } // row index (0 at the bottom row of game area)
    public int col { get; set; } // column index (0 at the leftmost column of game area)

	public Block[] blocks { get; set; } // all blocks of a game shape
    /// <summary>
    /// Extra block used only when shapeName is "A"; ShowBlock4AOnMove swaps its visibility with
    /// blocks[0].
    /// </summary>
    public Block4A block4A { get; set; }

    /// <summary>
    /// Landing preview, kept in step by Locate after moves and by Rotate after a rotation.
    /// </summary>
    public ShapeTip currentShapeTip { get; set; }

    // game area status map
    // all coordinates exists in game area, except blocks in current block
    public List<int[]> coordinatesExists { get; set; }
    // all blocks exists in game area, except blocks in current block
    public List<Block> blocksExists { get; set; }
    // to update when start, eliminate, row reduce, receive garbage, combine
	public List<int[]>[] subsetCoordinatesExists { get; set; }
    public List<int> maxRowsInBlocksExists { get; set; }
    /// <summary>
    /// Cells read by GetLowestHoleByCol; for shape "A" the lowest one in the anchor's column
    /// becomes the stop row.
    /// </summary>
    public List<int[]> coordinatesHole { get; set; }

    public bool initFinished { get; set; }
    /// <summary>
    /// Static, so every Shape and ShapeTip instance shares one lock. Moves take it again inside
    /// MoveVertical and MoveHorizontal, which C# monitors allow because they are reentrant on the
    /// same thread.
    /// </summary>
    static readonly object lockObj = new object();

    /// <summary>
    /// Lets MoveDownFast run only one drop coroutine at a time; SpawnMoveDown clears it when the
    /// piece lands.
    /// </summary>
    private bool isMovingDownFast;
    
	// For Unity method
	void Start() {
        // Blocks are sized and laid out relative to the parent first; a queued piece then rescales
        // and moves the parent, and its laid-out blocks go with it.
        InitBlocksScale();
        InitBlocksPosition ();
        if (inPendingQuene) {
            HandlePendingShape();
        }
	}

	// For Unity method
	void Update() {}

    /// <summary>
    /// Sets every block, plus block4A for shape "A", to blockScale in x and y, with z scale 1.
    /// </summary>
    private void InitBlocksScale() {
        for (int i = 0; i < blocks.Length; i++) {
            blocks[i].gameObject.transform.localScale = new Vector3(blockScale, blockScale, 1);
        }
        if (shapeName == "A") InitBlock4AScale();
    }

    private void InitBlock4AScale() {
        block4A.gameObject.transform.localScale = new Vector3(blockScale, blockScale, 1);
    }

	/// <summary>
	/// Puts block i at its offset times blockScale in local space, with x from the column and y
	/// from the row, and keeps its z; e.g. offset (1, -1) with blockScale 0.5 gives (-0.5, 0.5).
	/// Needs an offset table with at least blocks.Length rows.
	/// </summary>
	private void InitBlocksPosition() {
        int[,] offsets = GetOffsets();
        int byRow;
        int byCol;

        Vector3 originPosition;
        for (int i = 0; i < blocks.Length; i++) {
            byRow = offsets[i, 0];
            byCol = offsets[i,1];
            originPosition = blocks[i].gameObject.transform.localPosition;
            blocks[i].gameObject.transform.localPosition = new Vector3(blockScale * byCol, 
                blockScale * byRow, originPosition.z);
        }
        if (shapeName == "A") InitBlock4APosition();
    }

    private void InitBlock4APosition() {
        Vector3 originPosition = block4A.gameObject.transform.localPosition;
        // Block4A sits at the parent's origin, which is the anchor cell.
        block4A.gameObject.transform.localPosition = new Vector3(0, 0, originPosition.z);
    }

    private void HandlePendingShape() {
        // Size and place for queue slot pendingIndex come from Common; coordinates[0] and [1] go
        // to SetPosition as row and col, which it truncates to ints for the grid coordinates.
        var size = Common.GetLocalScalePendingShape(pendingIndex);
        gameObject.transform.localScale = size;
        float[] coordinates =  Common.GetCoordinatesPendingShape(mode, pendingIndex);
        this.SetPosition(coordinates[0], coordinates[1]);
    }

    // in most cases, move down out game edge, to show remain blocks in game area
    private void ShowBlocksInGameArea() {
        int blockRow;
        int blockCol;
        for (int i = 0; i < blocks.Length; i++) {
            blockRow = blocks[i].row;
            blockCol = blocks[i].col;
            // Only activates blocks inside the grid; blocks outside are left as they were, not
            // hidden.
            if (0 <= blockRow && blockRow < mode.rowCount 
                && 0 <= blockCol && blockCol < mode.colCount) {
                blocks[i].gameObject.SetActive(true);
            }
        }
    }

    // move to center top of game area, used to generate new shape
	public void InitShapePosition() {
        int[,] offsets = GetOffsets();
        // offsets.Length / 2 is the block count, since each row of the table holds one (row, col)
        // pair; the loop finds the lowest row offset.
        int minOffsetRow = offsets[0, 0];
        for (int i = 1; i < offsets.Length / 2; i++) {
            if (offsets[i, 0] < minOffsetRow) minOffsetRow = offsets[i, 0];
        }

        // Puts the bottom block on the first row above the grid: rowCount 20 and lowest offset -1
        // give anchor row 21, and the bottom block lands on row 20.
        int initRow = mode.rowCount + Mathf.Abs(minOffsetRow);
        // Integer division, so 10 columns give column 5, just right of the middle.
        int initCol = mode.colCount / 2;
        this.SetPosition(initRow, initCol);
    }

    /// <summary>
    /// Toggles only the blocks array, not block4A.
    /// </summary>
    public void SetVisible(bool visible) {
        for (int i = 0; i < blocks.Length; i++) {
            blocks [i].gameObject.SetActive (visible);
		}
    }
	
    // adjust position, make rotation available
    // cause all block out of game area cannot be rotated
    // offset to Left or Right
    public int GetOffsetToAdjustRotation(string direction, int offset) {
        // Shape "O" and every even state return 0 at once, so only odd states are ever shifted.
        if (shapeName == "O") return 0;
        if (state % 2 == 0) return 0;
        // With offset 0 this tries a shift of -1 once through IsRotatable; if that fails, the
        // search restarts as a rightward one from 0.
        if (direction == "Left" && IsMovableLeft()) { // current coordinates before rotate
            if (offset >= -2) {
                if (IsRotatable(--offset)) {
                    return offset;
                }
            }
            // offset to right
            return GetOffsetToAdjustRotation("Right", 0);
        } else if (IsMovableRight()) {
            // Tries shifts 1, 2, 3 and so on, and returns the first one at which the rotated cells
            // fit.
            int newOffset = 1; 
            // Past colCount every offset is out of the border, so the search stops there and 0
            // drops the rotation.
            while(newOffset < mode.colCount) {
                if (IsRotatable(newOffset)) {
                    return newOffset;
                }
                newOffset++;
            }
            return 0;
        } else { // for i in middle of both sides
            // Reached when the piece cannot move right and the left branch was not taken; Rotate
            // treats the 0 as giving up.
            return 0;
        }
    }

    // used when blocks of current shape rotatable and move to left or right
    // may have to adjust all blocks of current shape
    // used when rotate and rotatable
    private void AdjustPosition(int n) {
        MoveHorizontal(n);
    }

    private void MoveHorizontal(int n) {
        lock (lockObj) {
            // SetPosition moves the parent transform so all blocks follow; the anchor col changes
            // by n and the block coordinates are recomputed.
            SetPosition(row, col + n);

            // may have blocks out of game border for initial, 
            // and remain blocks out of move out game border
            ShowBlocksInGameArea();
        }
    }

    private void MoveVertical(int n) {
        lock (lockObj) {
            SetPosition(row + n, col);

            // to show remain blocks in game area
            ShowBlocksInGameArea();
            // Shape "A" also swaps blocks[0] and block4A after each vertical step.
            if (shapeName == "A") ShowBlock4AOnMove();
        }
    }

    // hide block in 4A, show block4A in spot hole in (0,2)
    private void ShowBlock4AOnMove() {
        // Looks up the anchor cell among the occupied cells of its own row; if it is occupied,
        // blocks[0] is hidden and block4A shown in its place, otherwise the reverse. Needs 0 <=
        // row < rowCount because it indexes subsetCoordinatesExists directly.
        List<int[]> subset = subsetCoordinatesExists[row];
        int[] current = new int[2] { row, col };
        if (Common.IsContained(current, subset)) {
            blocks[0].gameObject.SetActive(false);
            block4A.gameObject.SetActive(true);
        } else {
            blocks[0].gameObject.SetActive(true);
            block4A.gameObject.SetActive(false);
        }
    }

    public void MoveDownFast() {
        // A second call while the drop coroutine is running is ignored.
        if (isMovingDownFast) return;
        
        isMovingDownFast = true;
        StartCoroutine (SpawnMoveDown ());
        // The preview is located once, at the start; the drop coroutine does not relocate it.
        currentShapeTip.Locate();
    }

    /// <summary>
    /// Steps down one row, waits 0.008 s and repeats until IsMovableDown fails, then clears
    /// isMovingDownFast so another fast drop can start. The lock covers only each step and is
    /// released before every yield.
    /// </summary>
    private IEnumerator SpawnMoveDown () {
        while (true) {
            lock (lockObj) {
                if (!IsMovableDown()) {
                    isMovingDownFast = false;
                    break;
                }
                MoveVertical(-1);
            }
            yield return new WaitForSeconds(0.008f);
        }
    }

    /// <summary>
    /// Moves one column left every Common.intervalMoveLeft while mode.isButtonClicking stays true
    /// and the piece can move, so holding the button slides the piece. Releasing the button or
    /// reaching a wall or block ends the coroutine.
    /// </summary>
    private IEnumerator SpawnMoveLeft () {
        while (true) {     
            lock (lockObj) {
                if (!mode.isButtonClicking) {
                    break;
                }
                if (!IsMovableLeft()) {
                    break;
                }
                MoveHorizontal(-1);
                currentShapeTip.Locate();
            }
            yield return new WaitForSeconds(Common.intervalMoveLeft);
        }
    }

    /// <summary>
    /// Mirror of SpawnMoveLeft, using Common.intervalMoveRight and column +1.
    /// </summary>
    private IEnumerator SpawnMoveRight () {
        while (true) { 
            lock (lockObj) {
                if (!mode.isButtonClicking) {
                    break;
                }
                if (!IsMovableRight()) {
                    break;
                }
                MoveHorizontal(1);
                currentShapeTip.Locate();
            }
            yield return new WaitForSeconds(Common.intervalMoveRight);
        }
    }

    /// <summary>
    /// Single-row step down; does nothing if the piece is already resting.
    /// </summary>
    public void MoveDown() {
        lock (lockObj) {
            if (!IsMovableDown()) return;
            
            MoveVertical(-1);
            currentShapeTip.Locate();
        }
    }

    /// <summary>
    /// Starts the hold-to-move coroutine; every call starts a new one.
    /// </summary>
    public void MoveLeft() {
        StartCoroutine(SpawnMoveLeft());
    }

    /// <summary>
    /// Moves up to n columns and stops at the first blocked step, relocating the preview after
    /// every step; n of 0 or less does nothing.
    /// </summary>
    public virtual void MoveLeft(int n) {
        lock (lockObj) {
            if (isFixed) return;
            for (int i = 0; i < n; i++) {
                if (!IsMovableLeft()) {
                    return;
                }
                MoveHorizontal(-1);
                currentShapeTip.Locate();
            }
        }
    }
    
    public void MoveRight() {
        StartCoroutine(SpawnMoveRight());
    }

    public virtual void MoveRight(int n) {
        lock (lockObj) {
            if (isFixed) return;
            for (int i = 0; i < n; i++) {
                if (!IsMovableRight()) {
                    return;
                }
                MoveHorizontal(1);
                currentShapeTip.Locate();
            }
        }
    }

    public virtual void Rotate() {
        lock (lockObj) {
            if (shapeName == "O") return;
            if (isFixed) return; 

            // update rotatable each time to rotate
            UpdateRotatable ();
            // When the turn doesn't fit in place, a side shift is searched; 0 means none was found
            // and the rotation is dropped. rotatable is then set true because IsRotatable(offset)
            // already checked the shifted position.
            if (!rotatable) {
                int offset = GetOffsetToAdjustRotation("Left", 0);
                if (offset == 0) return;

                AdjustPosition(offset);
                rotatable = true;
            }

            // nextState is computed once for the block layout; UpdateState then computes the same
            // value from the unchanged state, so these two steps must stay in this order.
            int nextState = GetNextState();
            SetBlocksPosition(nextState);

            UpdateState ();
            // SetBlocksPosition hides blocks in the top three rows; this re-activates those still
            // inside the grid, so only blocks at or above rowCount stay hidden.
            ShowBlocksInGameArea();

            // The preview turns to the same state and is then relocated for the new shape of the
            // piece.
            currentShapeTip.Rotate();
            currentShapeTip.Locate();
        }
    }

    public void UpdateState() {
        state = GetNextState ();
    }

    // update rotatable each time to rotate
    // compare rotated coordinates with exists game area status map
    void UpdateRotatable() {
        // Starts true and is cleared if the next state's cells cross the bottom or a side edge or
        // hit an occupied cell; the top edge is not checked.
        rotatable = true;
        List<int[]> coordinatesRotated = GetCoordinatesRotated ();
        if (IsRotatedOutOfBorder(coordinatesRotated)) {
            rotatable = false;
            return;
        }
            
        if (!IsSubsetCoordinatesToRotateEmpty(coordinatesRotated)) {
            rotatable = false;
        }
    }

    public int GetNextState() {
        int newState = -1; // for error
        // I, S, Z and A, with their "1" variants, have two states, and T, L and J have four; e.g.
        // state 3 of "T" becomes 0. Any other name, "O" included, gives -1.
        switch (shapeName) {
            case "I":
            case "I1":
                newState = (state+1) % 2;
                break;
            case "T":
            case "T1":
                newState = (state+1) % 4;
                break;
            case "L":
            case "L1":
                newState = (state+1) % 4;
                break;
            case "J":
            case "J1":
                newState = (state+1) % 4;
                break;
            case "S":
            case "S1":
                newState = (state+1) % 2;
                break;
            case "Z":
            case "Z1":
                newState = (state+1) % 2;
                break;
            case "A":
            case "A1":
                newState = (state+1) % 2;
                break;
            default:
                break;
        }
        return newState;
    }

    /// <summary>
    /// Offset table for the current state: one row per block, holding its (row, col) offset from
    /// the anchor. A null table is only logged and is still returned.
    /// </summary>
    public int[,] GetOffsets() {
        int[,] offsets = Common.GetOffsetsWithState(shapeName, state);
        if (offsets == null) {
            Debug.LogError (shapeName + " " + state + " offsets is null");
        }
        return offsets;

    }

    /// <summary>
    /// Same table for the state the next rotation would reach.
    /// </summary>
    public int[,] GetNextOffsets() {
        int nextState = GetNextState();
        int[,] offsets = Common.GetOffsetsWithState(shapeName, nextState);
        if (offsets == null) {
            Debug.LogError ("offsets is null");
        }
        return offsets;
    }

    public List<int[]> GetCoordinatesRotated() {
        int nextState = GetNextState ();
        List<int[]> rotated = GetCoordinates(nextState);
        return rotated;
    }

    public List<int[]> GetCoordinates() {
        List<int[]> coordinates = GetCoordinates(state);
        return coordinates;
    }

    public List<int[]> GetCoordinates(int state) {
        int[,] offsets = Common.GetOffsetsWithState(shapeName, state);
        if (offsets == null) {
            Debug.LogError ("offsets is null");
        }
        List<int[]> coordinates = new List<int[]>();
        // Turns offsets into absolute cells at the current anchor; e.g. anchor (5, 4) with offsets
        // (0,0), (0,1), (-1,0) gives (5,4), (5,5), (4,4).
        for (int i = 0; i < offsets.Length / 2; i++) {
            int rowOffset = offsets[i,0];
            int colOffset = offsets[i,1];
            coordinates.Add(new int[2] { this.row + rowOffset, this.col + colOffset});
        }
        return coordinates;
    }

    /// <summary>
    /// Cells the current state would occupy if the anchor moved by (rowOffset, colOffset); the
    /// piece itself does not move.
    /// </summary>
    private List<int[]> GetOffsetCoordinates(int rowOffset, int colOffset) {
        int offsetRow = row + rowOffset;
        int offsetCol = col + colOffset;
        int[,] offsets = GetOffsets();
        List<int[]> coordinates = new List<int[]>();
        for (int i = 0; i < offsets.Length / 2; i++) {
            int rowOffset_ = offsets[i,0];
            int colOffset_ = offsets[i,1];
            coordinates.Add(new int[2] { offsetRow + rowOffset_, offsetCol + colOffset_});
        }
        return coordinates;
    }

    public List<int[]> GetHorizontalOffsetCoordinates(int offsetCol) {
        return GetOffsetCoordinates(0, offsetCol);
    }

    public List<int[]> GetVerticalOffsetCoordinates(int offsetRow) {
        return GetOffsetCoordinates(offsetRow, 0);
    }

    /// <summary>
    /// Cells of the next rotation state with the anchor shifted offsetCol columns, used to test a
    /// rotation combined with a side shift.
    /// </summary>
    public List<int[]> GetHorizontalOffsetRotatedCoordinates(int offsetCol) {
        int offsetRow = row;
        int offsetCol_ = col + offsetCol;
        int[,] offsets = GetNextOffsets();
        List<int[]> coordinates = new List<int[]>();
        for (int i = 0; i < offsets.Length / 2; i++) {
            int rowOffset_ = offsets[i,0];
            int colOffset_ = offsets[i,1];
            coordinates.Add(new int[2] { offsetRow + rowOffset_, offsetCol_ + colOffset_});
        }
        return coordinates;
    }

	// Update row and col of game mode
	public virtual void UpdateCoordinates(int row, int col) {
		this.row = row;
		this.col = col;
        // Block i takes offset row i, so the blocks array and the offset table must list blocks in
        // the same order.
        int[,] offsets = GetOffsets();
		for (int i = 0; i < blocks.Length; i++) {
            blocks[i].row = this.row + offsets[i,0];
			blocks[i].col = this.col + offsets[i,1];
		}
	}

    // set position and update coordinates
    // used for init shape of new game
    public void SetPosition(float row, float col) {
        // Mode 0 uses a single grid origin; other modes use the origin of the piece's group. World
        // position is origin plus cell times blockScale; e.g. blockScale 0.5, row 3, col 4 puts
        // the piece 1.5 above and 2 right of the origin.
        Vector3 originPosition = mode.modeIndex == 0 ? 
            mode.originPosition : mode.originPositions[group];
        gameObject.transform.position = new Vector3(originPosition.x + blockScale * col,
            originPosition.y + blockScale * row, gameObject.transform.position.z);
        // Fractions are truncated, so a queue coordinate of 2.7 is stored as row 2.
        UpdateCoordinates((int)row, (int)col);
    }

	// Set the group id of game shape and its blocks
	public virtual void SetGroup(int group) {
		this.group = group;
		for (int i = 0; i < blocks.Length; i++) {
			blocks [i].group = group;
		}
	}

    /// <summary>
    /// Places each block through its own SetPosition at the cells for the given state, and hides
    /// any block on row rowCount - 3 or higher.
    /// </summary>
    public void SetBlocksPosition(int state) {
        List<int[]> coordinates = GetCoordinates(state);
        for (int i = 0; i < blocks.Length; i++) {

            int blockRow = coordinates[i][0];
            int blockCol = coordinates[i][1];

            blocks[i].GetComponent<Block>().SetPosition(blockRow, blockCol);
            if (blockRow >= mode.rowCount - 3)
                blocks[i].gameObject.SetActive(false);
        }
    }

    public bool IsMovableLeft() {
        if (IsOnLeftBorder ()) {
            return false;
        }
        if (!IsSubsetCoordinatesToMoveLeftEmpty ()) {
            return false;
        }
        return true;
    }

    public bool IsOnLeftBorder() {
        List<int[]> coordinates = GetCoordinates ();
        for (int i = 0; i < coordinates.Count; i++) {
            int blockCol = coordinates [i][1];
            if (blockCol == 0) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks each cell one column to the left against the occupied cells of its row. Rows at or
    /// above rowCount are skipped, so a piece still entering from the top is blocked only inside
    /// the grid.
    /// </summary>
    public bool IsSubsetCoordinatesToMoveLeftEmpty() {
        List<int[]> coordinatesOffsetMove = GetHorizontalOffsetCoordinates(-1);
        int blockRow;
        List<int[]> subset;
        for (int i = 0; i < coordinatesOffsetMove.Count; i++) {
            blockRow = coordinatesOffsetMove[i][0];
            if (blockRow >= mode.rowCount)
                continue;
            subset = subsetCoordinatesExists[blockRow];

            // quick answer for subsetOffset empty
            if (subset.Count == 0) continue;
            
            if (Common.IsContained(coordinatesOffsetMove[i], subset)) {
                return false;
            }
        }
        return true;
    }
    

    public bool IsMovableRight() {
        if (IsOnRightBorder ()) {
            return false;
        }
        if (!IsSubsetCoordinatesToMoveRightEmpty ()) {
            return false;
        }
        return true;
    }

    public bool IsOnRightBorder() {
        List<int[]> coordinates = GetCoordinates ();
        for (int i = 0; i < coordinates.Count; i++) {
            int blockCol = coordinates [i][1];
            if (blockCol == mode.colCount - 1) {
                return true;
            }
        }
        return false;
    }

    public bool IsSubsetCoordinatesToMoveRightEmpty() {
        List<int[]> coordinatesOffsetMove = GetHorizontalOffsetCoordinates(1);
        int blockRow;
        List<int[]> subset;
        for (int i = 0; i < coordinatesOffsetMove.Count; i++) {
            blockRow = coordinatesOffsetMove[i][0];

            // the top border, avoid too many tests
            if (blockRow >= mode.rowCount)
                continue;

            subset = subsetCoordinatesExists[blockRow];
            if (subset.Count == 0) continue;
            
            if (Common.IsContained(coordinatesOffsetMove[i], subset)) {
                return false;
            }
        }
        return true;
    }

    public bool IsMovableDown() {
        if (IsOnDownBorder()) {
            return false;
        }
        if (shapeName == "A") {
            // For shape "A", a hole in the anchor's column takes over: the piece may fall until
            // block 0 reaches that hole's row, and the occupied-cell check is skipped. With no
            // hole in that column, the normal check applies.
            var lowestHole = GetLowestHoleByCol() ;
            if (lowestHole[0] != mode.rowCount) { // coordinatesHole not empty
                if (IsLowestHoleReached(lowestHole)) {
                    return false;
                }
                return true;
            }
        }
        if (!IsSubsetCoordinatesToMoveDownEmpty()) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Row 0 or lower counts as resting, so a piece never steps below row 0.
    /// </summary>
    public bool IsOnDownBorder() {
        List<int[]> coordinates = GetCoordinates ();
        for (int i = 0; i < coordinates.Count; i++) {
            int blockRow = coordinates [i][0];
            if (blockRow <= 0) { // in row 0 or lower row
                return true;
            } 
        }
        return false;
    }

    public int[] GetLowestHoleByCol() {
        // Returns the hole with the smallest row in the anchor's column, or the marker (rowCount,
        // colCount) when that column has none, which callers test through lowestHole[0] !=
        // rowCount. A found hole is returned as the same array instance held in coordinatesHole.
        int[] lowestHole = new int[2] { mode.rowCount, mode.colCount };
        for (int i = 0; i < coordinatesHole.Count; i++) {
            int rowExist = coordinatesHole[i][0];
            int colExist = coordinatesHole[i][1];
            if (colExist != col) continue;
            if (rowExist < lowestHole[0])
                lowestHole = coordinatesHole[i];
        }
        return lowestHole;
    }

    /// <summary>
    /// Compares only block 0's row with the hole row; e.g. a hole at row 3 stops the piece when
    /// block 0 is on row 3.
    /// </summary>
    public bool IsLowestHoleReached(int[] lowestHole) {
        List<int[]> coordinates = GetCoordinates();
        if (coordinates[0][0] == lowestHole[0]) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same test as the sideways checks, but on the cells one row lower; a hit means the piece
    /// would land on or cross an existing block.
    /// </summary>
    public bool IsSubsetCoordinatesToMoveDownEmpty() {
        List<int[]> coordinatesOffsetMove = GetVerticalOffsetCoordinates(-1);

        int blockRow;
        List<int[]> subset;
        for (int i = 0; i < coordinatesOffsetMove.Count; i++) {
            blockRow = coordinatesOffsetMove[i][0];

            // the top border, avoid too many tests
            if (blockRow >= mode.rowCount)
                continue;
            
            subset = subsetCoordinatesExists[blockRow];
            if (subset.Count == 0) continue;
            
            // whether exists spot hole or crossing
            if (Common.IsContained(coordinatesOffsetMove[i], subset)) {
                return false;
            }
        }

        return true;
    }

    // whether current Shape is rotatable
    public bool IsRotatable() {
        List<int[]> coordinatesRotated = GetCoordinatesRotated ();
        if (IsRotatedOutOfBorder(coordinatesRotated)) {
            return false;
        }
        //  all coordinates after rotated
        if (!IsSubsetCoordinatesToRotateEmpty(coordinatesRotated)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Test for a rotation with a shift, used by GetOffsetToAdjustRotation; offset is counted in
    /// columns.
    /// </summary>
    public bool IsRotatable(int offset) {
        List<int[]>  coordinatesOffsetRotated = GetHorizontalOffsetRotatedCoordinates(offset);
        if (IsRotatedOutOfBorder(coordinatesOffsetRotated)) {
            return false;
        }
        //  all coordinates after rotated
        if (!IsSubsetCoordinatesToRotateEmpty(coordinatesOffsetRotated)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only the bottom, left and right edges count; cells above the grid pass, so a piece can turn
    /// while it is still entering.
    /// </summary>
    public bool IsRotatedOutOfBorder(List<int[]> coordinates) {
        for (int i = 0; i < coordinates.Count; i++) {
            int rowRotated = coordinates[i][0];
            int colRotated = coordinates[i][1];
            if (rowRotated < 0 || colRotated < 0 || colRotated > mode.colCount-1) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns false at the first rotated cell that is already occupied; cells at or above rowCount
    /// are never treated as occupied here.
    /// </summary>
    public bool IsSubsetCoordinatesToRotateEmpty(List<int[]> coordinates) {
        int blockRow;
        List<int[]> subset;
        for (int i = 0; i < coordinates.Count; i++) {
            blockRow = coordinates[i][0];

            // the top border, avoid too many tests
            if (blockRow >= mode.rowCount)
                continue;
            
            subset = subsetCoordinatesExists[blockRow];
            if (subset.Count == 0) continue;
            
            if (Common.IsContained(coordinates[i], subset)) {
                return false;
            }
        }
        return true;
    }

}
