/*
 * Static helpers for a grid-based falling-block game that runs in modes 0 to 3, where modes above
 * 0 split the board into groups. They map grid rows and columns to world positions and lay out the
 * queue of pending preview shapes. They instantiate shape, tip and score prefabs held by the
 * mode's GameManager, and give each shape's per-rotation block offsets. They pick random shapes
 * and rotation states that avoid the pending queue, and turn cleared rows and score into points
 * and drop speed. UI alpha and font helpers, localized mode names, ad display and analytics calls
 * round it out.
 */
using UnityEngine;
using System.Collections.Generic;

using DG.Tweening;

public class Common : MonoBehaviour {
	/// <summary>
	/// Base drop interval per mode index, chosen by GetInterval before the score-based speed-up is
	/// subtracted; higher modes start slower.
	/// </summary>
	static float intervalMode0 = 0.5f;
	static float intervalMode1 = 0.7f;
	static float intervalMode2 = 0.9f;
	static float intervalMode3 = 1f;

	public static float intervalMoveDownFast = 0.01f;
	public static float intervalMoveLeft = 0.2f;
	public static float intervalMoveRight = 0.2f;
	public static float intervalPause = 0.1f;
	public static float intervalGameOverAnimation = 0.1f;
	public static float intervalModeButtonInOut = 0.1f;

	/// <summary>
	/// Pending slot i is scaled by 0.7^(i + 1.5): slot 0 gets about 0.586 and slot 3 about 0.201,
	/// so later slots shrink.
	/// </summary>
	public static float scaleRateForPendingShapes = 0.7f;
	public static float adjustScaleRateForPendingShapes = 1.5f;

	/// <summary>
	/// Sizes the position and scale arrays; the adjust pattern in GetCoordinatesPendingShape is
	/// written for exactly four slots (0 to 3).
	/// </summary>
	public static int pendingCount = 4;

	public static float durationBackgroundInit = 1f;
	public static float durationPanelFade = 0.7f;

	public static float sensitivityDefault = 15f;

	public static int dateSpanUnlockMode = 5;
	public static int shareModeBonus = 2000;
	public static int shareScoreBonus = 500;

	public static string screenshotName = "screenshot.png";

	/*
	 * get Vector3 form (row, col)
	 * */
	static public Vector3[] GetPositionsPendingShape(Tetris mode, int group) {
		// Each slot's fractional grid coordinate is turned into a world position with the group's
		// origin, so every group has its own preview column.
		Vector3[] positions = new Vector3[pendingCount];
		for (int pendingIndex = 0; pendingIndex < pendingCount; pendingIndex++) {
			float[] rowcol = GetCoordinatesPendingShape(mode, pendingIndex);
			float row = rowcol[0];
			float col = rowcol[1];

			positions[pendingIndex] = GetPosition(mode, group, row, col);
		}
		return positions;
	}

	static public float[] GetCoordinatesPendingShape(Tetris mode, int pendingIndex) {
		// Vertical spacing between slots; the division happens before the cast, so with an integer
		// rowCount of 20 it gives 20/2/3 = 3, not 3.33.
		float intervalRow = (float)(mode.rowCount / 2 / (pendingCount - 1));
		// The last slot gets no nudge, slots 1 and 2 get -1, and slot 0 gets +1; the nudge is
		// later scaled to a fifth of a spacing.
		float adjust = pendingIndex == pendingCount - 1 ? 0 : pendingIndex == 1 || pendingIndex == 2 ? -1 : 1;
		// Example with rowCount 20 and spacing 3: slot 3 sits at row 19, slot 2 at 19-3*0.8=16.6,
		// slot 1 at 13.6, slot 0 at 19-3*3.2=9.4, so the highest index is at the top.
		float row = mode.rowCount - 1 - intervalRow * (pendingCount - 1 - pendingIndex + adjust / 5f);

		// One column of gap to the right of the board's last column.
		float col = mode.colCount + 1;

		return new float[]{ row, col };
	}

	/// <summary>
	/// Uses the same formula as GetLocalScalePendingShape; the two must stay in step.
	/// </summary>
	static public Vector2[] GetLocalScalesPendingShape() {
		Vector2 unit = new Vector2(1f, 1f);
		Vector2[] localScales = new Vector2[pendingCount];
		for (int pendingIndex = 0; pendingIndex < localScales.Length; pendingIndex++) {
			localScales[pendingIndex] = unit * Mathf.Pow(scaleRateForPendingShapes, pendingIndex + adjustScaleRateForPendingShapes);
		}
		return localScales;
	}

	static public Vector2 GetLocalScalePendingShape(int pendingIndex) {
		Vector2 unit = new Vector2(1f, 1f);
		return unit * Mathf.Pow(scaleRateForPendingShapes, pendingIndex + adjustScaleRateForPendingShapes);
	}

	static public Vector3 GetPosition(Tetris mode, int group, float row, float col) {
		// Mode 0 has a single board origin; other modes look up the origin of the given group, so
		// group must be a valid index into originPositions.
		Vector3 originPos = mode.modeIndex == 0 ? mode.originPosition : mode.originPositions[group];
		// Row grows upward in world y. Example: origin (-2, -5), blockScale 0.5, row 4, col 3
		// gives (-0.5, -3, -10); z is fixed at -10 for every piece.
		return new Vector3(originPos.x + mode.blockScale * col, originPos.y + mode.blockScale * row, -10f);
	}

	/*
	 * shape.GetExtremeRowDown() > GetMax(maxRowsInBlocksExists) + 1
	 * */
	static public bool IsOnTop(Shape shape, int[] maxRowsInBlocksExists) {
		// True only when the shape's lowest block is more than one row above the highest stack
		// value. Example: max 5 and lowest row 7 gives true, lowest row 6 gives false.
		List<int[]> coordinates = shape.GetCoordinates();

		int extremeRowDown = GetExtremeRowDown(coordinates);
		int max = GetMax(maxRowsInBlocksExists);

		if (extremeRowDown > max + 1) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Matches by row and column values, not by array reference, with a linear scan of subset.
	/// </summary>
	static public bool IsContained(int[] cood, List<int[]> subset) {
		int row = cood[0];
		int col = cood[1];

		for (int index = 0; index < subset.Count; index++) {
			int row1 = subset[index][0];
			int col1 = subset[index][1];

			if (row == row1 && col == col1) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Seeded from the first entry, so an empty list throws; the result order is minRow, maxRow,
	/// minCol, maxCol.
	/// </summary>
	static public int[] GetExtremeCoordinates(List<int[]> coordinates) {
		int maxRow = coordinates[0][0];
		int minRow = coordinates[0][0];
		int maxCol = coordinates[0][1];
		int minCol = coordinates[0][1];
		for (int index = 0; index < coordinates.Count; index++) {
			int row = coordinates[index][0];
			int col = coordinates[index][1];

			if (row < minRow) {
				minRow = row;
			} 
			if (row > maxRow) {
				maxRow = row;
			}
			if (col < minCol) {
				minCol = col;
			}
			if (col > maxCol) {
				maxCol = col;
			}
		}

		return new int[4]{ minRow, maxRow, minCol, maxCol };
	}

	/// <summary>
	/// Returns the smallest row, which is the lowest block on screen because world y rises with
	/// row; an empty list throws.
	/// </summary>
	static public int GetExtremeRowDown(List<int[]> coordinates) {
		int extremeRowDown = coordinates[0][0];
		for (int index = 0; index < coordinates.Count; index++) {
			int row = coordinates[index][0];
			if (row < extremeRowDown) {
				extremeRowDown = row;
			}
		}
		return extremeRowDown;
	}

	/// <summary>
	/// For each row, sums col+1 over active blocks. The +1 makes a block in column 0 count; a row
	/// filled across columns 0 to 9 sums to 1+2+…+10 = 55.
	/// </summary>
	static public int[] GetSumsOfEachRow(int rowCount, List<Block> blocksExists) {
		int[] sums = new int[rowCount];
		// Shortcut only; the loop would also leave every sum at zero.
		if (blocksExists.Count == 0) {
			return sums;
		}

		foreach (Block block in blocksExists) {
			if (!block.active) {
				continue;
			}

			int blockRow = block.row;
			// Blocks at or above rowCount are outside the tracked rows and are skipped.
			if (blockRow >= rowCount) {
				continue;
			}

			int blockCol = block.col + 1;
			sums [blockRow] += blockCol;
		}

		return sums;
	}

	/// <summary>
	/// Index 0 to 7 maps to O, I, T, L, J, S, Z, A, the same order as GetShapeIndex; any other
	/// index leaves prefab null and GetComponent then throws.
	/// </summary>
	static public GameObject CreateShape(int index, int state, Tetris mode) {
		GameObject prefab = null;
		GameManager gm = mode.gameManager;
		switch (index) {
		case 0 :
			prefab = GameObject.Instantiate (gm.O);
			break;
		case 1 :
			prefab = GameObject.Instantiate (gm.I);
			break;
		case 2 :
			prefab = GameObject.Instantiate (gm.T);
			break;
		case 3 :
			prefab = GameObject.Instantiate (gm.L);
			break;
		case 4 :
			prefab = GameObject.Instantiate (gm.J);
			break;
		case 5 :
			prefab = GameObject.Instantiate (gm.S);
			break;
		case 6 :
			prefab = GameObject.Instantiate (gm.Z);
			break;
		case 7 :
			prefab = GameObject.Instantiate (gm.A);
			break;
		}

		Shape shape = prefab.GetComponent<Shape>();
		shape.mode = mode;
		shape.state = state;
		shape.blockScale = mode.blockScale;
		shape.blocks = prefab.GetComponentsInChildren<Block>();
		// The new shape starts hidden; showing it is left to the caller.
		shape.SetVisible(false);

		// Each child Block gets back-references to the mode and its owning shape.
		for (int blockIndex = 0; blockIndex < shape.blocks.Length; blockIndex++) {
			shape.blocks [blockIndex].mode = mode;
			shape.blocks [blockIndex].shape = shape;
		}

		// Only the A shape (index 7) has a Block4A child, which starts inactive.
		if (index == 7) {
			shape.block4A = prefab.GetComponentInChildren<Block4A>();
			shape.block4A.gameObject.SetActive(false);
		}

		return prefab;
	}

	/// <summary>
	/// Keyed by the bare letter only ("O", not "O1") and builds from the tip prefabs; an unmatched
	/// name leaves prefab null and GetComponent throws.
	/// </summary>
	static public GameObject CreateShapeTip(string shapeName, int state, Tetris mode) {
		GameObject prefab = null;
		GameManager gm = mode.gameManager;
		switch (shapeName) {
		case "O":
			prefab = GameObject.Instantiate (gm.O1);
			break;
		case "I":
			prefab = GameObject.Instantiate (gm.I1);
			break;
		case "T":
			prefab = GameObject.Instantiate (gm.T1);
			break;
		case "L":
			prefab = GameObject.Instantiate (gm.L1);
			break;
		case "J":
			prefab = GameObject.Instantiate (gm.J1);
			break;
		case "S":
			prefab = GameObject.Instantiate (gm.S1);
			break;
		case "Z":
			prefab = GameObject.Instantiate (gm.Z1);
			break;
		case "A":
			prefab = GameObject.Instantiate (gm.A1);
			break;
		}

		ShapeTip tip = prefab.GetComponent<ShapeTip>();
		tip.mode = mode;
		tip.state = state;
		tip.blockScale = mode.blockScale;
		tip.blockTips = prefab.GetComponentsInChildren<BlockTip>();

		for (int index = 0; index < tip.blockTips.Length; index++) {
			tip.blockTips [index].mode = mode;
			tip.blockTips [index].shape = tip;
		}

		return prefab;
	}

	/// <summary>
	/// Only the four values GetScore can return have a prefab; any other score returns null without
	/// throwing here.
	/// </summary>
	static public GameObject CreateNewScoreText(int score, Tetris mode) {
		GameObject prefab = null;
		GameManager gm = mode.gameManager;
		switch (score) {
		case 100 :
			prefab = GameObject.Instantiate (gm.score100);
			break;
		case 250 :
			prefab = GameObject.Instantiate (gm.score250);
			break;
		case 500 :
			prefab = GameObject.Instantiate (gm.score500);
			break;
		case 1000 :
			prefab = GameObject.Instantiate (gm.score1000);
			break;
		}

		return prefab;
	}

	/// <summary>
	/// The plain and "1"-suffixed names map to the same index; an unknown name gives -1, which
	/// GetShapeIndexNotInPendingQuene logs as an error.
	/// </summary>
	static public int GetShapeIndex(string shapeName) {
		int index = -1;
		switch (shapeName) 
		{
		case "O" :
		case "O1" :
			index = 0;
			break;
		case "I" :
		case "I1" :
			index = 1;
			break;
		case "T" :
		case "T1" :
			index = 2;
			break;
		case "L" :
		case "L1" :
			index = 3;
			break;
		case "J" :
		case "J1" :
			index = 4;
			break;
		case "S" :
		case "S1" :
			index = 5;
			break;
		case "Z" :
		case "Z1" :
			index = 6;
			break;
		case "A" :
		case "A1" :
			index = 7;
			break;
		}
		return index;
	}

	/// <summary>
	/// Rotation state counts: O and A have 1, I, S and Z have 2, T, L and J have 4, and any other
	/// index gives 0. These must match the state cases in GetOffsetsWithState.
	/// </summary>
	static public int GetStateCount(int shapeIndex) {
		int stateCount = 0;
		switch (shapeIndex)
		{
		case 0 :
			stateCount = 1;
			break;
		case 1 :
			stateCount = 2;
			break;
		case 2 :
			stateCount = 4;
			break;
		case 3 :
			stateCount = 4;
			break;
		case 4 :
			stateCount = 4;
			break;
		case 5 :
			stateCount = 2;
			break;
		case 6 :
			stateCount = 2;
			break;
		case 7 :
			stateCount = 1;
			break;
		}
		return stateCount;
	}

	/// <summary>
	/// Returns (row, col) offsets of each block from the pivot for a rotation state: four rows for
	/// most shapes, one for A. An unknown name or state returns null.
	/// </summary>
	static public int[,] GetOffsetsWithState(string shapeName, int state) {
		int[,] offsets = null;
		switch (shapeName)
		{
		case "O" :
		case "O1" :
			offsets = new int[,] { { 0, 0 }, { -1, 0 }, { -1, -1 }, { 0, -1 } };
			break;

		case "I" :
		case "I1" :
			switch (state) 
			{
			case 0:
				// A new int[4,2] starts at zero, so only the nonzero cells are set. State 0 gives
				// (0,-2),(0,-1),(0,0),(0,1), a horizontal bar; state 1 gives a vertical bar from
				// row -1 to 2.
				offsets = new int[4, 2];
				offsets [0, 1] = -2;
				offsets [1, 1] = -1;
				offsets [3, 1] = 1;
				break;
			case 1:
				offsets = new int[4, 2];
				offsets [0, 0] = 2;
				offsets [1, 0] = 1;
				offsets [3, 0] = -1;
				break;
			} 
			break;

		case "J" :
		case "J1" :
			switch (state)
			{
			case 0:
				offsets = new int[,] { { 0, -1 }, { 0, 0 }, { 0, 1 }, { -1, 1 } };
				break;
			case 1:
				offsets = new int[,] { { 1, 0 }, { 0, 0 }, { -1, 0 }, { -1, -1 } };
				break;
			case 2:
				offsets = new int[,] { { 0, 1 }, { 0, 0 }, { 0, -1 }, { 1, -1 } };
				break;
			case 3:
				offsets = new int[,] { { -1, 0 }, { 0, 0 }, { 1, 0 }, { 1, 1 } };
				break;
			} 
			break;

		case "L" :
		case "L1" :
			switch (state)
			{
			case 0:
				offsets = new int[,] { { 0, -1 }, { 0, 0 }, { 0, 1 }, { 1, 1 } };
				break;
			case 1:
				offsets = new int[,] { { 1, 0 }, { 0, 0 }, { -1, 0 }, { -1, 1 } };
				break;
			case 2:
				offsets = new int[,] { { 0, 1 }, { 0, 0 }, { 0, -1 }, { -1, -1 } };
				break;
			case 3:
				offsets = new int[,] { { -1, 0 }, { 0, 0 }, { 1, 0 }, { 1, -1 } };
				break;
			} 
			break;

		case "S" :
		case "S1" :
			switch (state)
			{
			case 0:
				offsets = new int[,] { { 1, 1 }, { 1, 0 }, { 0, 0 }, { 0, -1 } };
				break;
			case 1:
				offsets = new int[,] { { -1, 1 }, { 0, 1 }, { 0, 0 }, { 1, 0 } };
				break;
			} 
			break;

		case "T" :
		case "T1" :
			switch (state)
			{
			case 0:
				// State 0 gives (0,-1),(0,0),(0,1),(1,0): three in a row with the fourth one row
				// above the middle. The other states rotate this bump around the pivot.
				offsets = new int[4, 2];
				offsets [0, 1] = -1;
				offsets [2, 1] = 1;
				offsets [3, 0] = 1;
				break;
			case 1:
				offsets = new int[4, 2];
				offsets [0, 0] = 1;
				offsets [2, 0] = -1;
				offsets [3, 1] = 1;
				break;
			case 2:
				offsets = new int[4, 2];
				offsets [0, 1] = 1;
				offsets [2, 1] = -1;
				offsets [3, 0] = -1;
				break;
			case 3:
				offsets = new int[4, 2];
				offsets [0, 0] = -1;
				offsets [2, 0] = 1;
				offsets [3, 1] = -1;
				break;
			} 
			break;

		case "Z" :
		case "Z1" :
			switch (state)
			{
			case 0:
				offsets = new int[,] { { 1, -1 }, { 1, 0 }, { 0, 0 }, { 0, 1 } };
				break;
			case 1:
				offsets = new int[,] { { 1, 1 }, { 0, 1 }, { 0, 0 }, { -1, 0 } };
				break;
			} 
			break;

		case "A" :
		case "A1" :
			switch (state)
			{
			case 0:
				// A is a single block at the pivot; GetStateCount gives it one state, so random
				// picks only use state 0.
				offsets = new int[1, 2];
				break;
			case 1:
				offsets = new int[1, 2];
				break;
			} 
			break;
		}

		return offsets;
	}

	/// <summary>
	/// Clearing 1, 2, 3 or 4 rows gives 100, 250, 500 or 1000; 0 or more than 4 gives 0.
	/// </summary>
	static public int GetScore(int removedRowCount) {
		int score = 0;
		switch (removedRowCount)
		{
		case 1:
			score = 100;
			break;
		case 2:
			score = 250;
			break;
		case 3:
			score = 500;
			break;
		case 4:
			score = 1000;
			break;
		}
		return score;
	}

	/// <summary>
	/// Mode 0 has one current shape and modes 1 to 3 index by currentGroup; any other modeIndex
	/// returns null.
	/// </summary>
	static public Shape GetCurrentShape(Tetris mode) {
		Shape shape = null;
		switch (mode.modeIndex)
		{
		case 0:
			shape = mode.currentShape;
			break;

		case 1:
		case 2:
		case 3:
			shape = mode.currentShapes [mode.currentGroup];
			break;
		}
		return shape;
	}

	static public ShapeTip GetCurrentShapeTip(Tetris mode) {
		ShapeTip tip = null;
		switch (mode.modeIndex)
		{
		case 0:
			tip = mode.currentShapeTip;
			break;

		case 1:
		case 2:
		case 3:
			tip = mode.currentShapeTips [mode.currentGroup];
			break;
		}
		return tip;
	}

	/// <summary>
	/// Wraps around: with groupCount 3, group 0 goes to 2.
	/// </summary>
	static public int GetLeftwardsNextGroup(int currentGroup, int groupCount) {
		int newGroup = currentGroup - 1;
		if (currentGroup == 0) {
			newGroup = groupCount - 1;
		}
		return newGroup;
	}

	/// <summary>
	/// Wraps around: with groupCount 3, group 2 goes to 0.
	/// </summary>
	static public int GetRightwardsNextGroup(int currentGroup, int groupCount) {
		int newGroup = currentGroup + 1;
		if (currentGroup == groupCount - 1) {
			newGroup = 0;
		}
		return newGroup;
	}

	/// <summary>
	/// Seeded from element 0, so an empty array throws; a single element is returned as is.
	/// </summary>
	static public int GetMax(int[] array) {
		int max = array [0];
		for (int index = 1; index < array.Length; index++) {
			if (array[index] > max) {
				max = array[index];
			}
		}
		return max;
	}

	static public int GetMax(List<int> list) {
		int max = list [0];
		for (int index = 1; index < list.Count; index++) {
			if (list[index] > max) {
				max = list[index];
			}
		}
		return max;
	}

	/// <summary>
	/// GetLocalCorners fills bottom-left, top-left, top-right, bottom-right, so corner 2 minus
	/// corner 0 spans the full rect.
	/// </summary>
	static public float GetWidth(RectTransform rt) {
		Vector3[] v = new Vector3[4];
		rt.GetLocalCorners(v);
		return v[2].x - v[0].x;
	}

	static public float GetHight(RectTransform rt) {
		Vector3[] v = new Vector3[4];
		rt.GetLocalCorners(v);
		return v[2].y - v[0].y;
	}

	/// <summary>
	/// Each score text value gets a fixed step: 1, 3, 5 or 10; any other value gives 0.
	/// </summary>
	static public int GetHopOnScoreTextUpdate(int newScore) {
		int hop = 0;
		switch (newScore) {
		case 100 :
			hop = 1;
			break;
		case 250 :
			hop = 3;
			break;
		case 500 :
			hop = 5;
			break;
		case 1000 :
			hop = 10;
			break;
		}
		return hop;
	}

	/// <summary>
	/// Returns null for a mode index outside 0 to 3 in either language.
	/// </summary>
	static public string GetModeName(int modeIndex) {
		string name = null;
		if (IsChinese()) {
			switch (modeIndex)
			{
			case 0:
				name = "经 典 模 式";
				break;
			case 1:
				name = "噩 梦 模 式";
				break;
			case 2:
				name = "地 狱 模 式";
				break;
			case 3:
				name = "炼 狱 模 式";
				break;
			}
		}
		else {
			switch (modeIndex)
			{
			case 0:
				name = "Classic mode";
				break;
			case 1:
				name = "Double mode";
				break;
			case 2:
				name = "Triple mode";
				break;
			case 3:
				name = "Quadruple mode";
				break;
			}
		}

		return name;
	}

	static public bool IsChinese() {
		// Any SystemLanguage name containing "Chinese" counts, so simplified and traditional both
		// match.
		string lang = Application.systemLanguage.ToString();
		
		bool isChinese = true;
		if (!lang.Contains ("Chinese")) {
			isChinese = false;
		}
		
		return isChinese;
	}

	static public void SetFontSize(GameObject go) {
		float goHeight = go.GetComponent<RectTransform>().rect.height;
		// Font size is a fraction of the rect height, truncated: a height of 40 gives 30 in
		// Chinese and 24 otherwise.
		float rate = IsChinese() ? 3f / 4f : 3f / 5f;
		int fontSize = (int)(goHeight * rate);
		
		UnityEngine.UI.Text txt = go.GetComponentInChildren<UnityEngine.UI.Text>();
		txt.fontSize = fontSize;
	}

	static public void SetFontSize(GameObject go, float rate) {
		float goHeight = go.GetComponent<RectTransform>().rect.height;
		int fontSize = (int)(goHeight * rate);
		UnityEngine.UI.Text txt = go.GetComponentInChildren<UnityEngine.UI.Text>();
		txt.fontSize = fontSize;
	}

	/// <summary>
	/// True when no slot is null; an empty array also counts as full.
	/// </summary>
	static bool IsQueneFull(GameObject[] pendingRandomShapeQuene) {
		for (int index = 0; index < pendingRandomShapeQuene.Length; index++) {
			if (pendingRandomShapeQuene[index] == null) {
				return false;
			}
		}
		return true;
	}

	static public float GetInterval(Tetris mode) {
		float interval = 0;
		switch (mode.modeIndex) 
		{
		case 0 :
			interval = intervalMode0;
			break;
		case 1 :
			interval = intervalMode1;
			break;
		case 2 :
			interval = intervalMode2;
			break;
		case 3 :
			interval = intervalMode3;
			break;
		}

		// Every 1000 points above the mode's share bonus speeds the drop by 0.01. Example: mode 1,
		// score 5300, bonus 2000 gives 3300/1000 = 3, so 0.7 - 0.03 = 0.67. Integer division drops
		// any partial thousand, and this method sets no lower bound.
		int scoreST = (mode.score - mode.gameManager.bonusShareMode[mode.modeIndex]) / 1000;
		float acceleration = 0.01f;
		interval -= acceleration * scoreST;
		return interval;
	}

	static public Tweener PlayPanelFadeOutAnimation(GameObject gameObject, float duration) {
		UnityEngine.UI.Image[] images = gameObject.GetComponentsInChildren<UnityEngine.UI.Image>();
		for (int index = 0; index < images.Length; index++) {
			// Note that DOFade tweens start right away and run independently; only the root
			// tweener is returned.
			images[index].GetComponent<UnityEngine.UI.Image>().DOFade(0f, duration);
		}

		UnityEngine.UI.Button[] buttons = gameObject.GetComponentsInChildren<UnityEngine.UI.Button>();
		for (int index = 0; index < buttons.Length; index++) {
			buttons[index].GetComponent<UnityEngine.UI.Image>().DOFade(0f, duration);
		}

		UnityEngine.UI.Text[] texts = gameObject.GetComponentsInChildren<UnityEngine.UI.Text>();
		for (int index = 0; index < texts.Length; index++) {
			texts[index].DOFade(0f, duration);
		}

		// The root object must carry an Image itself. Its tweener is returned so the caller can
		// react when the fade ends.
		Tweener tweener = gameObject.GetComponent<UnityEngine.UI.Image>().DOFade(0f, duration);
		return tweener;
	}

	/// <summary>
	/// Sets alpha at once, with no tween, on every child Image, button object and Text, and on the
	/// root. Each button object and the root must carry an Image.
	/// </summary>
	static public void ResetPanelColor(GameObject gameObject, float alpha) {
		UnityEngine.UI.Image[] images = gameObject.GetComponentsInChildren<UnityEngine.UI.Image>();
		for (int index = 0; index < images.Length; index++) {
			ResetColor(images[index].gameObject, alpha);
		}

		UnityEngine.UI.Button[] buttons = gameObject.GetComponentsInChildren<UnityEngine.UI.Button>();
		for (int index = 0; index < buttons.Length; index++) {
			ResetColor(buttons[index].gameObject, alpha);
		}

		UnityEngine.UI.Text[] texts = gameObject.GetComponentsInChildren<UnityEngine.UI.Text>();
		for (int index = 0; index < texts.Length; index++) {
			ResetTextColor(texts[index], alpha);
		}

		ResetColor(gameObject, alpha);
	}

	static public void ResetColor(GameObject gameObject, float alpha) {
		Color c = gameObject.GetComponent<UnityEngine.UI.Image>().color;
		Color color = new Color(c.r, c.g, c.b, alpha);

		gameObject.GetComponent<UnityEngine.UI.Image>().color = color;
	}

	static public void ResetTextColor(UnityEngine.UI.Text text, float alpha) {
		Color c = text.color;
		Color color = new Color(c.r, c.g, c.b, alpha);
		text.color = color;
	}

	static public int GetRandomShapeIndex(GameObject[] pendingRandomShapeQuene, List<int[]> coordinatesHole) {
		// Random.Range with ints excludes max. 0 or 1 holes allow indices 0 to 6 (no A), 2 or 3
		// holes allow 0 to 7, and 4 or more allow 0 to 8.
		int max = coordinatesHole.Count == 0 || coordinatesHole.Count == 1 ? 7 : coordinatesHole.Count < 4 ? 8 : 9;

		int index = GetShapeIndexNotInPendingQuene(pendingRandomShapeQuene, max);

		// Index 8 is folded into 7, so with 4 or more holes A has two chances in nine.
		index = index == 8 ? 7 : index;
		return index;
	}

	static public int GetRandomShapeIndex4Mode0(GameObject[] pendingRandomShapeQuene, List<int[]> coordinatesHole) {
		// Same hole rule without the 0 to 8 tier: A (7) only becomes possible once there are 2 or
		// more holes.
		int max = coordinatesHole.Count == 0 || coordinatesHole.Count == 1 ? 7 : 8;

		int index = GetShapeIndexNotInPendingQuene(pendingRandomShapeQuene, max);
		return index;
	}

	/// <summary>
	/// Draws repeatedly until the index passes every check, so the result depends on what the queue
	/// already holds.
	/// </summary>
	static int GetShapeIndexNotInPendingQuene(GameObject[] pendingRandomShapeQuene, int max) {
		int index;
		while (true) {
			index = Random.Range(0, max);
			// While any queue slot is still empty, S (5) and Z (6) are rejected outright.
			if (!IsQueneFull(pendingRandomShapeQuene) && (index == 5 || index == 6)) 
			{
				continue;
			}

			bool isExist = false;
			// Rejects an index already held by a non-null queue entry, so the queue never gets a
			// duplicate shape from this method.
			for (int pendingIndex = 0; pendingIndex < pendingRandomShapeQuene.Length; pendingIndex++) {
				if (pendingRandomShapeQuene[pendingIndex] == null) {
					continue;
				}

				Shape shape = pendingRandomShapeQuene[pendingIndex].GetComponent<Shape>();
				int shapeIndex = GetShapeIndex(shape.shapeName);
				if (shapeIndex == -1) {
					Debug.LogError("Shape index is out of range.");
				}
				if (index == shapeIndex) {
					isExist = true;
					continue;
				}
			}
			
			if (!isExist) {
				break;
			}
		}
		return index;
	}

	/// <summary>
	/// Random.Range excludes stateCount, so a shape with 4 states gets 0 to 3. An unknown index has
	/// 0 states and only logs an error.
	/// </summary>
	static public int GetRandomShapeState(int shapeIndex) {
		int stateCount = GetStateCount(shapeIndex);
		if (stateCount == 0) {
			Debug.LogError("stateCount is out of range.");
		}
		int state = Random.Range(0, stateCount);

		return state;
	}

	/*
	 * get unity ads
	 * */
	static public void ShowUnitySimpleAd() {
		// Shows an ad only when one is ready; otherwise nothing happens.
		if (UnityEngine.Advertisements.Advertisement.IsReady()) {
			UnityEngine.Advertisements.Advertisement.Show();
		}
	}

	/*
	 * get unity ads on ReturnHome
	 * */
	static public void ShowUnityAdOnReturnHome() {
		// A missing key is treated as DateTime.MinValue, so the first call always shows an ad.
		string lastUnlockTimeStr;
		if (PlayerPrefs.GetString("LastUnlockTime") == string.Empty) {
			lastUnlockTimeStr = System.DateTime.MinValue.ToString();
		}
		else {
			lastUnlockTimeStr = PlayerPrefs.GetString("LastUnlockTime");
		}

		// The time is stored with ToString and read back with Parse, both using the current
		// culture.
		System.DateTime lastTime = System.DateTime.Parse(lastUnlockTimeStr);
		System.TimeSpan timeSpan = System.DateTime.Now.Subtract(lastTime);
		// TimeSpan.Days counts whole days, so at least 24 hours must pass before the next ad; the
		// stored time updates only when an ad path is taken.
		if (timeSpan.Days >= 1) {
			ShowUnitySimpleAd();

			PlayerPrefs.SetString("LastUnlockTime", System.DateTime.Now.ToString());
		}
	}

	/*
	 * start umeng
	 * */
	static public void StartUmeng(int modeIndex) {
		// Level name is "mode" plus the index, e.g. "mode2", and must match the one passed to
		// EndUmeng.
		Umeng.GA.StartLevel("mode" + modeIndex);
	}

	/*
	 * end umeng
	 * */
	static public void EndUmeng(int modeIndex) {
		Umeng.GA.FinishLevel("mode" + modeIndex);
	}

	/*
	 * umeng analytics share mode event
	 * */
	static public void UmengShareMode(int modeIndex) {
		Umeng.Analytics.Event("ShareMode:" + modeIndex);
	}

	static public void UmengShareScore(int modeIndex, int score, int bestScore) {
		// Event value has the form "modeIndex:score:bestScore", e.g. "1:5300:8000".
		Umeng.Analytics.Event("ShareScore", string.Format("{0}:{1}:{2}", modeIndex, score, bestScore));
	}

	/*
	 * show adwo android interstitial ad
	 * */
	static public void ShowAdwoInterstitialAd() {
		try{
			// Calls the Java method ShowAdwoInterstitialAd on the current Android activity by
			// name. Any failure, such as running off Android or the method being absent, is caught
			// and ignored.
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call("ShowAdwoInterstitialAd");
		}catch(System.Exception){
			
		}
	}
}
