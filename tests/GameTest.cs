using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the player on a reset engine with fresh prefs, and drives it with the player's
// own commands.
public abstract class GameTest : IDisposable {
    protected Player player;
    readonly CultureInfo culture = CultureInfo.CurrentUICulture;

    protected GameTest() {
        Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(Path.GetTempPath(), "game-tests"));
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        ClearModeCaches();
        player = new Player(keepPrefs: false);
    }

    // The program closed and started again: prefs stay, the rest is new.
    protected void RestartProgram() {
        ClearModeCaches();
        player = new Player();
    }

    public void Dispose() {
        CultureInfo.CurrentUICulture = culture;
    }

    protected GameManager gm { get { return player.scene.gameManager; } }

    // The modes keep their boards in static fields; a test starts with none.
    static void ClearModeCaches() {
        foreach (Type t in new[] { typeof(Mode0), typeof(Mode1), typeof(Mode2), typeof(Mode3) }) {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                if (!f.IsInitOnly) f.SetValue(null, null);
            }
        }
    }

    // Runs player commands; each must be accepted and the game must log no error.
    protected void Do(params string[] commands) {
        foreach (string c in commands) Assert.Null(player.Do(c));
        AssertNoErrors();
    }

    static void AssertNoErrors() {
        Assert.Equal("", string.Join("\n", Host.log.Where(l => l.StartsWith("error"))));
    }

    protected static bool Logged(string text) {
        return Host.log.Any(l => l.Contains(text));
    }

    protected static GameObject Obj(string name) {
        string error;
        return Player.Find(name, out error);
    }

    protected static string TextOf(string name) {
        return Obj(name).GetComponent<UnityEngine.UI.Text>().text;
    }

    // Runs frames until the condition holds (at most the given game time).
    protected void WaitUntil(Func<bool> condition, float seconds) {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Host.Frame();
        Assert.True(condition());
        AssertNoErrors();
    }

    // One board row as the screen print shows it: # block, + drop tip, . empty.
    protected string Row(int group, int row) {
        int groups = gm.mode.modeIndex == 0 ? 1 : gm.mode.groupCount;
        char[,,] cells = Player.Cells(gm.mode, groups);
        return new string(Enumerable.Range(0, gm.mode.colCount).Select(c => cells[group, row, c]).ToArray());
    }

    // "row,col" of every cell of a row but the skipped columns.
    protected static string Cells(int row, params int[] skip) {
        return string.Join("|", Enumerable.Range(0, 11).Where(c => !skip.Contains(c)).Select(c => row + "," + c));
    }

    // A saved, unfinished game in the game's own format ('#' between boards for modes 1-3).
    protected static void SaveGame(int mode, string blocks, string current, string pending, int score = 0) {
        PlayerPrefs.SetString("LastGameOver" + mode, "false");
        PlayerPrefs.SetString("LastBlocksExists" + mode, blocks);
        PlayerPrefs.SetString((mode == 0 ? "LastCurrentShape" : "LastCurrentShapes") + mode, current);
        PlayerPrefs.SetString("LastPendingShapes" + mode, pending);
        PlayerPrefs.SetInt("LastScore" + mode, score);
    }

    // Enters a mode from the welcome screen and continues its saved game.
    protected void ContinueSaved(int mode) {
        Do("click Mode" + mode + "Button", "wait 3.5", "click ContinueButton", "wait 1.2");
    }

    protected static string Queue = "O,0|T,0|L,0|J,0";

    // Plays a saved classic game whose next shape tops out, until the game-over panel is up.
    protected void PlayToGameOver(int score) {
        SaveGame(0, string.Join("|", Enumerable.Range(0, 18).Select(r => r + ",5")), "I,1", Queue, score);
        ContinueSaved(0);
        WaitUntil(() => Row(0, 0) == "###########" && Row(0, 20) == "###########", 20);
        WaitUntil(() => gm.display == "GameOver", 5);
        Do("wait 2.5");
    }
}
