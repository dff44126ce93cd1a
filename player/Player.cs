/*
 * Reads commands from standard input one line at a time and turns them into queued input for Host.
 * Run dispatches on the first word: it adds touches, pointer events, GUI clicks, a key, a slider
 * or toggle change, a call-back made through reflection, or a pause, and for most commands then
 * calls Host.Frame so the game scripts see it. The constructor calls Host.Reset, builds the
 * objects through Scene and runs one frame before any command is read. Commands name objects by
 * their slash-joined path, which Find resolves among active objects only. Show prints active
 * texts, sprites and GUI buttons, and during a game it also prints each board as a character grid
 * that Cells builds from block positions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The start: does the Unity host's part for this game. It builds the scene, runs frames of the
// stand-in engine and turns typed commands into the input a user gives (see README).
public class Player {
    public readonly Scene scene;
    /// <summary>
    /// Press increments this before each tap, so the first tap uses finger 101. An up without a
    /// down reuses the last number, so "down X" followed by "up X" ends the same finger that began.
    /// </summary>
    int nextFingerId = 100;

    /// <summary>
    /// Host.Reset runs before the build, so the new objects are created after the reset. One frame
    /// runs at once so the built scene has had an update before the first command. keepPrefs is
    /// only passed through to Host.Reset.
    /// </summary>
    public Player(bool example = false, bool keepPrefs = true) {
        Host.Reset(keepPrefs);
        scene = example ? Scene.BuildExample() : Scene.Build();
        Host.Frame();
    }

    public static void Main(string[] args) {
        Console.OutputEncoding = Encoding.UTF8;
        Host.onLog = Console.WriteLine;
        Player player = new Player(args.Contains("example"));
        string line;
        // The loop stops at the end of input or once Host.quitRequested is set; Host.Quit runs
        // afterwards in either case.
        while (!Host.quitRequested && (line = Console.ReadLine()) != null) {
            string error = player.Do(line);
            if (error != null) Console.WriteLine(error);
        }
        Host.Quit();
    }

    // Runs one command; answers an error line, or null.
    public string Do(string line) {
        // Words are split on spaces only, with empty entries dropped, so repeated spaces are
        // harmless. A blank line, or one whose first word starts with #, does nothing and gives no
        // error.
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return null;
        try {
            return Run(w);
        } catch (FormatException) {
            return "error: bad number in: " + line;
        }
    }

    string Run(string[] w) {
        // arg is null for a one-word command. Each command that needs a name checks the word
        // count, and key compares arg with escape, so a null arg gives an error rather than a
        // lookup.
        string arg = w.Length > 1 ? w[1] : null;
        float value;
        GameObject go;
        string error;
        switch (w[0]) {
            case "wait":
                if (w.Length != 2) return "error: wait S";
                // Seconds are read with the invariant culture, so 0.5 means half a second whatever
                // the machine's locale.
                Host.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                return null;
            case "show":
                Console.Write(Show());
                return null;
            case "click":
            case "down":
            case "up":
                if (w.Length != 2) return "error: " + w[0] + " NAME";
                go = Find(arg, out error);
                // Only click falls back to the immediate-mode GUI, and it does so whenever Find
                // gives nothing, whether no object or several objects match. The first GUI.Buttons
                // entry whose label equals the name is clicked at its rectangle's centre, and one
                // frame runs.
                if (go == null && w[0] == "click") {
                    foreach (KeyValuePair<Rect, string> b in GUI.Buttons) {
                        if (b.Value == arg) {
                            Host.AddGuiClick(b.Key.center);
                            Host.Frame();
                            return null;
                        }
                    }
                }
                if (go == null) return error;
                Press(go, w[0]);
                return null;
            case "touch":
                // The words after touch come in groups of four, ID PHASE X Y. For example, "touch
                // 1 began 100 200 2 began 300 200" has nine words and (9 - 1) % 4 is 0, so both
                // fingers are queued and then a single frame runs with both.
                if (w.Length < 5 || (w.Length - 1) % 4 != 0) return "error: touch ID PHASE X Y ...";
                for (int i = 1; i < w.Length; i += 4) {
                    TouchPhase phase;
                    // The phase word is matched to TouchPhase ignoring case, so Began and began
                    // both work.
                    if (!Enum.TryParse(w[i + 1], true, out phase)) return "error: phase is began, moved or ended";
                    Host.AddTouch(int.Parse(w[i]), phase, new Vector2(float.Parse(w[i + 2], CultureInfo.InvariantCulture), float.Parse(w[i + 3], CultureInfo.InvariantCulture)));
                }
                Host.Frame();
                return null;
            case "key":
                if (arg != "escape") return "error: key escape";
                Host.AddKey(KeyCode.Escape);
                Host.Frame();
                return null;
            case "slide":
            case "toggle":
                if (w.Length != (w[0] == "slide" ? 3 : 2)) return w[0] == "slide" ? "error: slide NAME VALUE" : "error: toggle NAME";
                go = Find(arg, out error);
                if (go == null) return error;
                Action handler;
                // Only objects made by Scene.Control are in changeHandlers, so any other object is
                // refused, even one carrying a Slider. The component is changed first, then its
                // handler runs, then a frame.
                if (!scene.changeHandlers.TryGetValue(go, out handler)) return "error: " + arg + " is not a " + (w[0] == "slide" ? "slider" : "toggle");
                if (w[0] == "slide") {
                    value = float.Parse(w[2], CultureInfo.InvariantCulture);
                    go.GetComponent<Slider>().value = value;
                } else {
                    go.GetComponent<Toggle>().isOn = !go.GetComponent<Toggle>().isOn;
                }
                handler();
                Host.Frame();
                return null;
            case "send":
                if (w.Length != 2) return "error: send METHOD";
                // The method is looked up by name on IOSCallback and called with no arguments. In
                // the example scene gameManager is null, so every send is refused there. An
                // exception from the call, including one for a method that needs arguments, is
                // logged, and a frame still runs.
                IOSCallback callback = scene.gameManager == null ? null : scene.gameManager.GetComponent<IOSCallback>();
                System.Reflection.MethodInfo m = callback == null ? null : typeof(IOSCallback).GetMethod(arg);
                if (m == null) return "error: no call-back " + arg;
                try {
                    m.Invoke(callback, null);
                } catch (Exception e) {
                    Host.LogException(e);
                }
                Host.Frame();
                return null;
            case "pause":
            case "resume":
                Host.Pause(w[0] == "pause");
                Host.Frame();
                return null;
            case "quit":
                Host.Quit();
                return null;
            default:
                return "error: unknown command " + w[0];
        }
    }

    // A finger on the object: touch and pointer down, then touch end, pointer up and (for a click)
    // the click. Each tap is a new finger.
    void Press(GameObject go, string how) {
        // The object's world position, with z dropped, is the touch point for both phases.
        Vector2 at = go.transform.position;
        // down and click begin a touch with a fresh finger number and send pointer code 1. up and
        // click end that finger and send code 2, or 3 for a click. A click therefore spends two
        // frames.
        if (how != "up") {
            Host.AddTouch(++nextFingerId, TouchPhase.Began, at);
            Host.AddPointer(go, 1);
            Host.Frame();
        }
        if (how != "down") {
            Host.AddTouch(nextFingerId, TouchPhase.Ended, at);
            Host.AddPointer(go, how == "click" ? 3 : 2);
            Host.Frame();
        }
    }

    static string Path(GameObject go) {
        // Joins the names from the root down, as in GameOverPanel/HomeButton/Text for the label
        // that Scene.Button adds.
        return go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;
    }

    static IEnumerable<GameObject> Active() {
        // activeInHierarchy also drops the children of inactive panels and the prefab templates
        // under the inactive Prefabs root.
        return Host.Objects.Where(o => o.activeInHierarchy);
    }

    // The active object NAME, or PARENT/NAME.
    public static GameObject Find(string name, out string error) {
        // A name matches an object's full path, or the end of that path after a slash. HomeButton
        // alone matches every active HomeButton: with GameUIPanel and GameOverPanel both active it
        // is ambiguous, and the error lists both paths, while GameOverPanel/HomeButton picks one.
        List<GameObject> found = Active().Where(o => Path(o) == name || Path(o).EndsWith("/" + name)).ToList();
        error = found.Count == 0 ? "error: no active object " + name
            : found.Count > 1 ? "error: " + name + " is ambiguous: " + string.Join(", ", found.Select(Path)) : null;
        return found.Count == 1 ? found[0] : null;
    }

    // The screen as text: time and display, texts, sprites, GUI buttons and the boards.
    public string Show() {
        StringBuilder sb = new StringBuilder();
        GameManager gm = scene.gameManager;
        sb.AppendFormat(CultureInfo.InvariantCulture, "time {0:F2}", Host.time);
        if (gm != null) sb.Append("  display " + gm.display);
        sb.AppendLine();
        foreach (GameObject go in Active()) {
            // Root objects with an Image are the panels that Scene.Panel makes. Each is listed by
            // name alone, ahead of its own text or sprite line.
            if (go.transform.parent == null && go.GetComponent<Image>() != null) sb.AppendLine("panel " + go.name);
            Text text = go.GetComponent<Text>();
            // Line breaks in a text are written as \n so that each text stays on one output line.
            if (text != null) sb.AppendLine(Path(go) + " \"" + text.text.Replace("\n", "\\n") + "\"");
            Image image = go.GetComponent<Image>();
            if (image != null && image.sprite != null) sb.AppendLine(Path(go) + " sprite " + image.sprite.name);
        }
        foreach (KeyValuePair<Rect, string> b in GUI.Buttons) sb.AppendLine("GUI button [" + b.Value + "]");
        // Boards are printed only while display is Game and a mode exists.
        if (gm != null && gm.display == "Game" && gm.mode != null) sb.Append(Boards(gm.mode));
        return sb.ToString();
    }

    // Each board as rows of cells, row 0 at the bottom: # block, + drop tip, . empty.
    public static string Boards(Tetris mode) {
        // Mode index 0 has one board; any other mode draws groupCount boards.
        int groups = mode.modeIndex == 0 ? 1 : mode.groupCount;
        char[,,] cells = Cells(mode, groups);
        StringBuilder sb = new StringBuilder();
        for (int g = 0; g < groups; g++) {
            // The next-shape lines come first, one per board. Then rows run from the top down,
            // each prefixed by its number padded to two characters, with the boards side by side
            // two spaces apart.
            sb.AppendLine("board " + g + " next: " + string.Join(" ", Queue(mode, g)));
        }
        for (int r = mode.rowCount - 1; r >= 0; r--) {
            sb.Append(r.ToString().PadLeft(2));
            for (int g = 0; g < groups; g++) {
                sb.Append("  ");
                for (int c = 0; c < mode.colCount; c++) sb.Append(cells[g, r, c]);
            }
            sb.AppendLine();
        }
        return sb.ToString();
    }

    // The cells by where the blocks stand on the screen.
    public static char[,,] Cells(Tetris mode, int groups) {
        char[,,] cells = new char[groups, mode.rowCount, mode.colCount];
        for (int g = 0; g < groups; g++)
            for (int r = 0; r < mode.rowCount; r++)
                for (int c = 0; c < mode.colCount; c++) cells[g, r, c] = '.';
        foreach (GameObject go in Active()) {
            Block block = go.GetComponent<Block>();
            // Objects without a Block are skipped unless they carry Block4A, and Blockbg
            // background cells are always skipped. BlockTip cells are marked + and every other
            // kept object is marked #.
            if ((block == null || block is Blockbg) && go.GetComponent<Block4A>() == null) continue;
            char mark = block is BlockTip ? '+' : '#';
            for (int g = 0; g < groups; g++) {
                Vector3 origin = mode.modeIndex == 0 ? mode.originPosition : mode.originPositions[g];
                // Each object is measured against every board's origin and rounded to the nearest
                // cell. With an origin x of 100 and a blockScale of 50, an x of 249 gives (249 -
                // 100) / 50 = 2.98, so column 3.
                int c = (int)Math.Round((go.transform.position.x - origin.x) / mode.blockScale);
                int r = (int)Math.Round((go.transform.position.y - origin.y) / mode.blockScale);
                // A position outside a board is ignored for that board, so a block lands only on
                // the boards whose area it falls in.
                if (r < 0 || r >= mode.rowCount || c < 0 || c >= mode.colCount) continue;
                // A # is never overwritten, so where a tip cell and a block share a spot the block
                // shows, whatever order the objects come in.
                if (cells[g, r, c] != '#') cells[g, r, c] = mark;
            }
        }
        return cells;
    }

    static IEnumerable<string> Queue(Tetris mode, int group) {
        // Mode1 keeps one queue per board; any other mode is read as Mode0 with its single queue.
        // Empty slots are skipped, and each entry shows its Shape's shapeName, which Scene sets to
        // the template's letter.
        GameObject[] queue = mode is Mode1 ? ((Mode1)mode).pendingRandomShapeQuenes[group] : ((Mode0)mode).pendingRandomShapeQuene;
        return queue.Where(q => q != null).Select(q => q.GetComponent<Shape>().shapeName);
    }
}
