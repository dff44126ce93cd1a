/*
 * Supplies the three-board layout for a mode that runs three groups side by side: a 21-row by
 * 11-column grid per group, a scale of 0.34, board origins and divider positions derived from
 * those numbers, and per-group containers for shapes, blocks, coordinates, pending-shape queues,
 * score text objects and round counters. Each container property fills a static field on the first
 * read and returns that same object on every later read. Every Mode2 instance in the process
 * therefore shares one set of board data. The boolean flags and the manager reference are instance
 * auto-properties instead, so each object has its own.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Derives from Mode1 and overrides its layout constants and data properties with three-group
/// values held in this class's own static fields.
/// </summary>
public class Mode2 : Mode1
{
    //==============================================================================
    //parameters,3players
    public override int groupCount { get { return 3; } }
    public override int modeIndex { get { return 2; } }
    /// <summary>
    /// Multiplier applied to column counts to get the x offsets below; 11 columns at 0.34 span
    /// 3.74.
    /// </summary>
    public override float blockScale { get { return 0.34f; } }
    public override int rowCount { get { return 21; } }

    public override int colCount { get { return 11; } }



    //==============================================================================
    //data set

    public override GameManager gameManager { get; set; }
    /// <summary>
    /// Unlike the static containers below, these values live on each instance, so a new Mode2
    /// object starts with gameOver, pause and isRestartConfirmed false and sensitivity 0.
    /// </summary>
    public override bool gameOver { get; set; }
    public override bool pause { get; set; }
    public override bool isRestartConfirmed { get; set; }

    public override float sensitivity { get; set; }


    /// <summary>
    /// Backing fields are static: the null check in each getter builds the value once, and every
    /// Mode2 instance then reads the same array.
    /// </summary>
    static Vector3[] m_OriginPositions;
    public override Vector3[] originPositions
    {
        get
        {
            if (m_OriginPositions == null)
            {
                m_OriginPositions = new Vector3[groupCount];
                // colCount / 2 is integer division, 11 / 2 = 5, so the left board's x is -0.34 *
                // (5 + 11 + 7) = -7.82.
                m_OriginPositions[0] = new Vector3(-blockScale * (colCount / 2 + colCount + 7), -3.2f, 0f);
                // Evaluated left to right as (-0.34 * 11) / 2 in floating point, giving -1.87 with
                // no truncation; 11 cells of 0.34 from here reach +1.87, so the middle board is
                // centred on x = 0.
                m_OriginPositions[1] = new Vector3(-blockScale * colCount / 2, -3.2f, 0f);
                // Right board: 0.34 * (5 + 7) = 4.08; all three boards share y = -3.2.
                m_OriginPositions[2] = new Vector3(blockScale * (colCount / 2 + 7), -3.2f, 0f);
            }
            return m_OriginPositions;
        }
    }

    static int[] m_LastRandomIndexes;
    public override int[] lastRandomIndexes
    {
        get
        {
            if (m_LastRandomIndexes == null)
            {
                m_LastRandomIndexes = new int[groupCount];
                for (int i = 0; i < m_LastRandomIndexes.Length; i++)
                {
                    // Each group starts at -1, a value no array index can equal, until a real
                    // index is stored for it.
                    m_LastRandomIndexes[i] = -1;
                }
            }
            return m_LastRandomIndexes;
        }
    }

    /// <summary>
    /// One shape slot per group; entries stay null until something assigns them.
    /// </summary>
    static Shape[] m_CurrentShapes;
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

    static ShapeTip[] m_CurrentShapeTips;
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

    /// <summary>
    /// A separate per-group shape array, independent of currentShapes, also null in every slot at
    /// first.
    /// </summary>
    static Shape[] m_CurrentShapesTouching;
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

    static List<Blockbg>[] m_Blockbgs;
    public override List<Blockbg>[] blockbgs
    {

        get
        {
            if (m_Blockbgs == null)
            {
                // Each group gets an empty list at creation, so callers can add to blockbgs[i]
                // without a null check; the list-per-group properties below follow the same
                // pattern.
                m_Blockbgs = new List<Blockbg>[groupCount];
                for (int i = 0; i < groupCount; i++)
                {
                    m_Blockbgs[i] = new List<Blockbg>();
                }
            }
            return m_Blockbgs;

        }
    }
    static List<Shape>[] m_ShapesExists;
    public override List<Shape>[] shapesExists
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

    static List<Block>[] m_BlocksExists;
    public override List<Block>[] blocksExists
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

    static List<int[]>[] m_CoordinatesExists;
    public override List<int[]>[] coordinatesExists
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

    static List<int[]>[] m_CoordinatesHole;
    public override List<int[]>[] coordinatesHole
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

    static List<int[]>[][] m_SubsetCoordinatesExists;
    public override List<int[]>[][] subsetsCoordinatesExists
    {
        get
        {
            if (m_SubsetCoordinatesExists == null)
            {
                // For each group i, slot i receives rowCount (21) empty lists, one per row index,
                // so subsetsCoordinatesExists[i][row] is non-null for rows 0 to 20.
                m_SubsetCoordinatesExists = new List<int[]>[rowCount][];
                for (int i = 0; i < groupCount; i++)
                {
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

    static List<int>[] m_MaxRowsInBlocksExists;
    public override List<int>[] maxRowsInBlocksExists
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

    static GameObject[][] m_PendingRandomShapeQuenes;
    public override GameObject[][] pendingRandomShapeQuenes
    {
        get
        {
            if (m_PendingRandomShapeQuenes == null)
            {
                m_PendingRandomShapeQuenes = new GameObject[Common.pendingCount][];
                for (int i = 0; i < groupCount; i++)
                {
                    // Each group's queue holds Common.pendingCount GameObject slots, all null at
                    // first.
                    m_PendingRandomShapeQuenes[i] = new GameObject[Common.pendingCount];
                }
            }
            return m_PendingRandomShapeQuenes;
        }
    }


    static Vector3[][] m_PositionsPendingRandomShapes;
    public override Vector3[][] positionsPendingRandomShapes
    {
        get
        {
            if (m_PositionsPendingRandomShapes == null)
            {
                m_PositionsPendingRandomShapes = new Vector3[groupCount][];
                for (int i = 0; i < groupCount; i++)
                {
                    // Positions come from Common.GetPositionsPendingShape with this instance and
                    // the group index; because the result is cached in a static field, later
                    // instances reuse the positions computed for the first one.
                    m_PositionsPendingRandomShapes[i] = Common.GetPositionsPendingShape(this, i);
                }
                return m_PositionsPendingRandomShapes;
            }
            else
            {
                return m_PositionsPendingRandomShapes;
            }


        }
    }



    static GameObject[] m_NewScoreTextObjs;
    public override GameObject[] newScoreTextObjs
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

    /// <summary>
    /// A single list shared by all groups rather than one per group; it starts empty.
    /// </summary>
    static List<GameObject> m_Spliters;
    public override List<GameObject> spliters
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

    /// <summary>
    /// One list of blocks per group, kept apart from blocksExists.
    /// </summary>
    static List<Block>[] m_Blocks4GameOver;
    public override List<Block>[] blocks4GameOver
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

    static Vector2[] m_SpliterPositions;
    public override Vector2[] spliterPositions
    {
        get
        {
            if (m_SpliterPositions == null)
            {
                // Dividers number groupCount - 1 = 2: -0.34 * (5 + 4) = -3.06 lies between the
                // first two origins (-7.82 and -1.87), and 0.34 * (5 + 3) = 2.72 lies between
                // -1.87 and 4.08.
                m_SpliterPositions = new Vector2[groupCount - 1];
                m_SpliterPositions[0] = new Vector2(-blockScale * (colCount / 2 + 4), 0f);
                m_SpliterPositions[1] = new Vector2(blockScale * (colCount / 2 + 3), 0f);
            }
            return m_SpliterPositions;
        }
    }

    static int[] m_Rounds;
    public override int[] rounds
    {
        get
        {
            if (m_Rounds == null)
            {
                // Each group's round counter starts at 0; the loop writes the value a new int
                // array already holds.
                m_Rounds = new int[groupCount];
                for (int i = 0; i < m_Rounds.Length; i++)
                {
                    m_Rounds[i] = 0;
                }
            }
            return m_Rounds;
        }
    }

    //==============================================================================
    //overridable methods,these methods are same when each class was implemented


    public override float GetOffsetNewScoreDst()
    {
        // A per-mode constant that reads no state: three groups use 2, while Mode3 returns 3.4.
        return 2f;
    }


}
