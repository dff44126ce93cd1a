/*
 * Checks the rules the play tests rest on by calling Common, GameManager and Shape directly on
 * objects made in the test: score table and row sums, rotation tables, board wrap and screen
 * split, random shape choice and fall interval. The last three tests need a running game and use
 * SaveGame, ContinueSaved and player commands as JobTests does.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the jobs rest on, through the game's own code.
public class RuleTests : GameTest {
    /// <summary>
    /// A Block on no board, with just row, col and active set, for feeding GetSumsOfEachRow.
    /// </summary>
    static Block BlockAt(int row, int col, bool active = true) {
        Block b = new GameObject("Block", typeof(Block)).GetComponent<Block>();
        b.row = row;
        b.col = col;
        b.active = active;
        return b;
    }

    [Fact]
    public void RowsClearedAndScored() {
        // Rows cleared at once map to points: 1→100, 2→250, 3→500, 4→1000; 0 and 5 give 0.
        Assert.Equal(new[] { 0, 100, 250, 500, 1000, 0 }, Enumerable.Range(0, 6).Select(Common.GetScore));
        // A full active row 0, an inactive block on row 1 and an active one on row 21, past the
        // rows 0–20 that are counted.
        List<Block> blocks = Enumerable.Range(0, 11).Select(c => BlockAt(0, c)).ToList();
        blocks.Add(BlockAt(1, 0, false));
        blocks.Add(BlockAt(21, 3));
        int[] sums = Common.GetSumsOfEachRow(21, blocks);
        // Each block adds col + 1, so full row 0 gives 1 + 2 + … + 11 = 66; the inactive block
        // adds nothing and row 21 is left out, so the total is also 66.
        Assert.Equal(11 * 12 / 2, sums[0]);
        Assert.Equal(0, sums[1]);
        Assert.Equal(11 * 12 / 2, sums.Sum());
    }

    /// <summary>
    /// The offset table as a set of its (first, second) column pairs, so order does not matter.
    /// </summary>
    static HashSet<(int, int)> Offsets(string shape, int state) {
        int[,] o = Common.GetOffsetsWithState(shape, state);
        return new HashSet<(int, int)>(Enumerable.Range(0, o.GetLength(0)).Select(i => (o[i, 0], o[i, 1])));
    }

    [Fact]
    public void ShapeStatesTurnAQuarterAboutThePivotAndCycle() {
        string[] names = { "O", "I", "T", "L", "J", "S", "Z", "A" };
        for (int index = 0; index < names.Length; index++) {
            string name = names[index];
            int count = Common.GetStateCount(Common.GetShapeIndex(name));
            // Four cells for each shape but A, which has one.
            Assert.Equal(name == "A" ? 1 : 4, Offsets(name, 0).Count);
            // A trailing 1 on the name gives the same state-0 table.
            Assert.Equal(Offsets(name, 0), Offsets(name + "1", 0));
            if (name == "O" || name == "A") continue;
            // A state equal to the count is out of range and gives null.
            Assert.Null(Common.GetOffsetsWithState(name, count));
            // Mapping each pair (a, b) to (−b, a) is expected to give the next state's set, e.g.
            // (0, 1) → (−1, 0). Four-state shapes are checked all the way round; the others only
            // from state 0 to 1.
            for (int s = 0; s < (count == 4 ? 4 : 1); s++) {
                HashSet<(int, int)> turned = new HashSet<(int, int)>(Offsets(name, s).Select(p => (-p.Item2, p.Item1)));
                Assert.Equal(turned, Offsets(name, (s + 1) % count));
            }
            Shape shape = new GameObject(name, typeof(Shape)).GetComponent<Shape>();
            shape.shapeName = name;
            // GetNextState applied count times comes back to state 0.
            for (int s = 0; s < count; s++) shape.state = shape.GetNextState();
            Assert.Equal(0, shape.state);
        }
    }

    [Fact]
    public void GroupsWrapAroundAndTheScreenSplitsByBoards() {
        // Neighbours wrap: leftwards of 0 is the last group, rightwards of the last is 0.
        Assert.Equal(new[] { 1, 0 }, new[] { Common.GetLeftwardsNextGroup(0, 2), Common.GetLeftwardsNextGroup(1, 2) });
        Assert.Equal(new[] { 3, 0 }, new[] { Common.GetLeftwardsNextGroup(0, 4), Common.GetRightwardsNextGroup(3, 4) });
        Assert.Equal(2, Common.GetRightwardsNextGroup(1, 4));
        // Pairs straddle the board edges on a 1920-wide screen: modeIndex n gives n + 1 boards, so
        // two split at 960, three at 640 and 1280, four at 480, 960 and 1440.
        float[] xs = { 0, 479, 480, 639, 640, 959, 960, 1279, 1280, 1439, 1440, 1919 };
        gm.modeIndex = 1;
        Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 1, 1 }, xs.Select(x => gm.GetGroup(new Vector3(x, 500, 0))));
        gm.modeIndex = 2;
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2 }, xs.Select(x => gm.GetGroup(new Vector3(x, 500, 0))));
        gm.modeIndex = 3;
        Assert.Equal(new[] { 0, 0, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3 }, xs.Select(x => gm.GetGroup(new Vector3(x, 500, 0))));
    }

    /// <summary>
    /// A queue of shape objects; a null name leaves that slot empty.
    /// </summary>
    static GameObject[] QueueOf(params string[] names) {
        return names.Select(n => {
            if (n == null) return null;
            GameObject go = new GameObject(n, typeof(Shape));
            go.GetComponent<Shape>().shapeName = n;
            return go;
        }).ToArray();
    }

    /// <summary>
    /// The distinct indexes seen in 300 draws.
    /// </summary>
    static HashSet<int> Draws(System.Func<int> draw) {
        return new HashSet<int>(Enumerable.Range(0, 300).Select(i => draw()));
    }

    [Fact]
    public void RandomShapesNeverRepeatTheQueueAndAComesWithHoles() {
        List<int[]> noHoles = new List<int[]>();
        List<int[]> twoHoles = new List<int[]> { new[] { 0, 1 }, new[] { 0, 2 } };
        List<int[]> fourHoles = twoHoles.Concat(twoHoles).ToList();
        // With O, I, T and L queued, only 4, 5 and 6 come up; 7 comes up only when hole lists are
        // passed, two entries for the Mode0 variant and four here for the general one.
        GameObject[] full = QueueOf("O", "I", "T", "L");
        Assert.Equal(new HashSet<int> { 4, 5, 6 }, Draws(() => Common.GetRandomShapeIndex4Mode0(full, noHoles)));
        Assert.Equal(new HashSet<int> { 4, 5, 6, 7 }, Draws(() => Common.GetRandomShapeIndex4Mode0(full, twoHoles)));
        Assert.Equal(new HashSet<int> { 4, 5, 6, 7 }, Draws(() => Common.GetRandomShapeIndex(full, fourHoles)));
        // With the last two slots empty, the expected draws are 2, 3 and 4.
        GameObject[] partial = QueueOf("O", "I", null, null);
        Assert.Equal(new HashSet<int> { 2, 3, 4 }, Draws(() => Common.GetRandomShapeIndex(partial, noHoles)));
    }

    [Fact]
    public void PlaySpeedsUpPerThousandPointsAboveTheShareBonus() {
        // Both modes are wired to gm, whose bonusShareMode entry set below changes the result.
        Tetris classic = gm.gameObject.AddComponent<Mode0>();
        Tetris quadruple = gm.gameObject.AddComponent<Mode3>();
        classic.gameManager = quadruple.gameManager = gm;
        // 0.01 s faster per full thousand points: 999 keeps 0.5, and 12500 has twelve thousands,
        // so 0.5 − 0.12 = 0.38.
        classic.score = 999;
        Assert.Equal(0.5f, Common.GetInterval(classic), 4);
        classic.score = 12500;
        Assert.Equal(0.38f, Common.GetInterval(classic), 4);
        // A 2000 share bonus is not counted: 2999 − 2000 = 999, still 0.5.
        gm.bonusShareMode[0] = 2000;
        classic.score = 2999;
        Assert.Equal(0.5f, Common.GetInterval(classic), 4);
        // Quadruple mode at 1000 points, one full thousand, gives 0.99.
        quadruple.score = 1000;
        Assert.Equal(0.99f, Common.GetInterval(quadruple), 4);
    }

    [Fact]
    public void RotationWithNoRoomOnEitherSideIsDropped() {
        // Blocks at columns 3 and 7 of row 10 leave free runs 0–2, 4–6 and 8–10, each three wide,
        // so a flat I, four wide, fits nowhere on that row.
        SaveGame(0, "10,3|10,7", "I,1", Queue);
        ContinueSaved(0);
        // Paused so the shape stays on row 10.
        Do("click PauseButton");
        Shape shape = gm.mode.currentShape;
        shape.SetPosition(10, 0);
        // Run with a 3 s limit so a Rotate that keeps searching fails the test instead of hanging
        // it; the shape must stay upright at column 0.
        Assert.True(System.Threading.Tasks.Task.Run(() => shape.Rotate()).Wait(3000));
        Assert.Equal(1, shape.state);
        Assert.Equal(0, shape.col);
    }

    [Fact]
    public void ClearsWithinOneScoreFlightEachCountTheirOwn() {
        // Row 0 lacks column 5, rows 1 and 2 lack columns 4 and 5: the A clears one row (100),
        // then the queued O clears two (250).
        SaveGame(0, Cells(0, 5) + "|" + Cells(1, 4, 5) + "|" + Cells(2, 4, 5), "A,0", Queue);
        ContinueSaved(0);
        Do("touch 1 began 900 500", "touch 1 moved 900 300", "touch 1 ended 900 300", "wait 1.2");
        // The second drop comes one second after the first, so both flights are on screen
        // together; each adds its own points, 350 in all.
        Do("touch 2 began 900 500", "touch 2 moved 900 300", "touch 2 ended 900 300", "wait 1");
        Assert.NotNull(Obj("Score100(Clone)"));
        Assert.NotNull(Obj("Score250(Clone)"));
        Do("wait 4");
        Assert.Equal(350, gm.mode.score);
        // After four more seconds the first flight is gone.
        Assert.Null(Obj("Score100(Clone)"));
    }

    [Fact]
    public void MultiBoardHomeSavesEachBoardApart() {
        // Board 0 lacks column 5 of row 0; board 1 holds two blocks at column 3.
        string boards = Cells(0, 5) + "#" + "0,3|1,3";
        SaveGame(1, boards, "T,0#Z,1", Queue + "#" + Queue, 250);
        ContinueSaved(1);
        // Going home at once writes each board's blocks, shapes and queues back, joined by '#' and
        // unchanged, along with the score and the default sensitivity 15.
        Do("click GameUIPanel/HomeButton", "wait 0.6", "click ExitConfirmPanel/HomeButton", "wait 0.8");
        Assert.Equal(boards, PlayerPrefs.GetString("LastBlocksExists1"));
        Assert.Equal("T,0#Z,1", PlayerPrefs.GetString("LastCurrentShapes1"));
        Assert.Equal(Queue + "#" + Queue, PlayerPrefs.GetString("LastPendingShapes1"));
        Assert.Equal(250, PlayerPrefs.GetInt("LastScore1"));
        Assert.Equal(15f, PlayerPrefs.GetFloat("LastSensitivity1"));
    }
}
