/*
 * Abstract base for the game modes used through GameManager. Every member is virtual with an empty
 * or fixed default, so each mode overrides only what it uses. The first block holds state shared
 * by all modes. The second serves modes with one current shape, tip and group. The third serves
 * modes that keep arrays of shapes, tips and occupied coordinates, plus the shape and group being
 * touched.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public abstract class Tetris : MonoBehaviour {

    /* 字段 */
    //通用
    public virtual int modeIndex { get; set; }
    public virtual int groupCount { get; set; }
    public virtual GameManager gameManager { get; set; }
    public virtual bool gameOver { get; set; }
    public virtual int score { get; set; }
    public virtual bool[] currentShapeFixeds { get; set; }
    public virtual bool pause { get; set; }
    public virtual bool isBackgroundInitFinished { get; set; }
    /// <summary>
    /// Getter-only members return 0, a zero vector or null here, unless a mode overrides them.
    /// </summary>
    public virtual float blockScale { get { return 0.0f; } }
    public virtual bool isButtonClicking { get; set; }
    public virtual bool isRestartConfirmed { get; set; }
    public virtual float sensitivity { get; set; }
    public virtual int countShareScore { get; set; }

    //单双方块
    public virtual int rowCount { get { return 0; } }
    public virtual int colCount { get { return 0; } }
    public virtual Vector3 originPosition { get { return new Vector3(); } }
    public virtual int currentGroup { get; set; }
    public virtual Shape currentShape { get; set; }
    public virtual ShapeTip currentShapeTip { get; set; }
    public virtual List<int[]>[] subsetCoordinatesExists { get; set; }
    

    //四双方块
    public virtual Vector3[] originPositions { get { return null; } }
    public virtual Shape[] currentShapes { get; set; }
    public virtual ShapeTip[] currentShapeTips { get; set; }
    public virtual List<int[]>[][] subsetsCoordinatesExists { get; set; }
    public virtual Shape currentShapeTouching { get; set; }
    public virtual Shape[] currentShapesTouching { get; set; }
    public virtual int currentGroupTouching { get; set; }

    /// <summary>
    /// These lifecycle hooks do nothing in the base, so a mode that leaves one unoverridden
    /// silently ignores that call.
    /// </summary>
    public virtual void InitBackground() { }
    public virtual void Play() { }
    public virtual void Pause() { }
    public virtual void Restart() { }
    public virtual void Stop() { }
    public virtual void CleanOnGameOver() { }
   
}
