/*
 * Draws the landing preview of a piece as a Shape subclass that mirrors the piece's anchor, state
 * and group onto a BlockTip array instead of blocks. Locate copies the piece's anchor and moves
 * one row lower at a time with IsMovableDown(offset) until the cells would leave the grid or hit
 * occupied cells. It then moves to the lowest row that fits and hides preview blocks above the
 * grid. Rotate only advances the preview's state and lays out its blocks; the caller relocates it
 * afterwards.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShapeTip : Shape {
    // corresponding with Shape
    public Shape currentShape { get; set; }
    public BlockTip[] blockTips { get; set; }

    void Start() {
        InitBlockTipsScale ();
        InitBlockTipsPosition ();
        // After laying out the BlockTips relative to the parent, the preview drops straight to its
        // landing row.
        this.Locate();
    }

    // For Unity Method
    void Update() { }

    private void InitBlockTipsScale() {
        for (int i = 0; i < blockTips.Length; i++) {
            blockTips[i].gameObject.transform.localScale = new Vector3(blockScale, blockScale, 1);
        }   
    }

    private void InitBlockTipsPosition() {
        int[,] offsets = GetOffsets();
        int byRow;
        int byCol;

        Vector3 originPosition;
        for (int i = 0; i < blockTips.Length; i++) {
            byRow = offsets[i, 0];
            byCol = offsets[i,1];
            originPosition = blockTips[i].gameObject.transform.localPosition;
            blockTips[i].gameObject.transform.localPosition = new Vector3(blockScale * byCol, 
                blockScale * byRow, originPosition.z);
        }
    }

    // locate to where the corresponding block will reach
    public void Locate() {
        this.UpdateCoordinates(currentShape.row, currentShape.col);
        int offset = GetRowOffsetToLocate();
        // offset is normally zero or negative, so the preview sits at or below the piece's anchor;
        // e.g. offset -5 puts it five rows lower.
        this.SetPosition(this.row + offset, this.col);
        HideBlocksOutGameArea();
    }

    // hide shapeTip when currentShape moves up and down
    private void HideBlocksOutGameArea() {
        for (int i = 0; i < blockTips.Length; i++) {
            // Only hides; blockTips below rowCount are not re-shown here.
            if (blockTips[i].row >= mode.rowCount)
                blockTips[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lowers n until the cells at n no longer fit, then returns n + 1, the lowest shift that fits;
    /// e.g. fits at 0, -1 and -2 but not -3 returns -2. If the piece's own cells don't fit, the
    /// result is 1.
    /// </summary>
    public int GetRowOffsetToLocate() {
        int n = 0;
        while(true) {
            if (!IsMovableDown(n)) {
                return ++n;
            }
            n--;
        }
    }

    /// <summary>
    /// No lock and no rotatability check; Shape.Rotate does both before it calls this.
    /// </summary>
    public override void Rotate() {
        int nextState = GetNextState();
        SetBlockTipsPosition(nextState);
        UpdateState ();
    }

    public void SetBlockTipsPosition(int state) {
        List<int[]> coordinates = GetCoordinates(state);
        for (int i = 0; i < blockTips.Length; i++) {
            int blockRow = coordinates[i][0];
            int blockCol = coordinates[i][1];
            blockTips[i].GetComponent<BlockTip>().SetPosition(blockRow, blockCol);
        }
    }

	// override to set the group id of shapeTip and its blockTips
	public override void SetGroup(int group) {
		this.group = group;
		for (int i = 0; i < blockTips.Length; i++) {
			blockTips [i].group = group;
		}
	}

	// Update row and col of shapeTip and blockTips
	public override void UpdateCoordinates(int row, int col) {
		this.row = row;
		this.col = col;
        int[,] offsets = GetOffsets();
		for (int i = 0; i < blockTips.Length; i++) {
            blockTips[i].row = this.row + offsets[i,0];
			blockTips[i].col = this.col + offsets[i,1];
		}
	}

    // offset = -1: down; offset=-2: down 2 rows
    // offset = 0: current row
    // offset = 1: up; n=2: up 2 rows
    public bool IsMovableDown(int offset) {
        List<int[]> coordinates = GetVerticalOffsetCoordinates(offset);
        if (IsOutDownBorder(coordinates)) {
            return false;
        }
        // Shape "A1" stops one row above the hole row, whereas the "A" check in Shape stops on the
        // hole row itself.
        if (shapeName == "A1") {
            int[] lowestHole = GetLowestHoleByCol() ;
            if (lowestHole[0] != mode.rowCount) { // coordinatesHole not empty
                if (IsLowestHoleReached(coordinates, lowestHole)) {
                    return false;
                }
                return true;
            }
        }
        if (!IsSubsetCoordinatesToMoveDownEmpty(coordinates)) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Unlike IsOnDownBorder, row 0 itself is allowed; only rows below 0 are out.
    /// </summary>
    public bool IsOutDownBorder(List<int[]> coordinates) {
        for (int i = 0; i < coordinates.Count; i++) {
            int blockRow = coordinates [i][0];
            if (blockRow < 0) { // below row 0
                return true;
            } 
        }
        return false;
    }

    public bool IsLowestHoleReached(List<int[]> coordinates, int[] lowestHole) {
        if (coordinates[0][0] == lowestHole[0] - 1) {
            return true;
        }
        return false;
    }

    public bool IsSubsetCoordinatesToMoveDownEmpty(List<int[]> coordinatesMoved) {
        int blockRow;
        List<int[]> subset;
        for (int i = 0; i < coordinatesMoved.Count; i++) {
            blockRow = coordinatesMoved[i][0];

            // the top border, avoid too many tests
            if (blockRow >= mode.rowCount)
                continue;
            
            subset = subsetCoordinatesExists[blockRow];
            if (subset.Count == 0) continue;
            
            // whether exists spot hole or crossing
            if (Common.IsContained(coordinatesMoved[i], subset)) {
                return false;
            }
        }

        return true;
    }

}
