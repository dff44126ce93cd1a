/*
 * Places a grid block's game object in world space from its row and column, offset from an origin
 * held by its owning mode and spaced by that mode's block scale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Block : MonoBehaviour {

    public Tetris mode { get; set; }
    public Shape shape { get; set; }
    public int row { get; set; }
    public int col { get; set; }
    public int group { get; set; }
	public bool active = true;

    void Start() {

    }

    void Update() {

    }

    public void SetPosition(int row, int col) {
        // Mode index 0 uses one shared origin; other modes use the origin of this block's group.
        Vector3 origin = mode.modeIndex == 0 ? mode.originPosition : mode.originPositions[group];
        this.row = row;
        this.col = col;
        // With origin (1, 2), scale 0.5, row 4, col 3, the block lands at (2.5, 4); z is left
        // unchanged.
        gameObject.transform.position = new Vector3(origin.x + mode.blockScale * col, origin.y + mode.blockScale * row, gameObject.transform.position.z);
    }

    /// <summary>
    /// Uses the given group's origin whatever the mode index.
    /// </summary>
    public void SetPosition(int row, int col, int group) {
      
        this.row = row;
        this.col = col;
        gameObject.transform.position = new Vector3(mode.originPositions[group].x + mode.blockScale * col, mode.originPositions[group].y + mode.blockScale * row, gameObject.transform.position.z);
    }

    void OnMouseDown() {
        print("Block Clicked");
    }
}
