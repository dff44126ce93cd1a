// Stand-in for the Unity services that reach the device (UnityEngine): PlayerPrefs kept in a file,
// Application, Resources, Sprite, Input and Touch, Screen, GUI.Button, and the Android bridge
// (AndroidJavaClass/AndroidJavaObject), which only logs what would reach the phone.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
    /// <summary>
    /// Answers device services locally: PlayerPrefs keeps typed values in prefs.json and rewrites
    /// it on every Set rather than on Save, and Screen is always 1920 by 1080.
    /// </summary>
    public static class PlayerPrefs {
        static Dictionary<string, string[]> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        static Dictionary<string, string[]> Values {
            get {
                if (values == null) {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string[]>();
                }
                return values;
            }
        }

        internal static void Reset(bool keep) {
            values = null;
            if (!keep && File.Exists(FilePath)) File.Delete(FilePath);
        }

        static string Get(string key, string type) {
            string[] v;
            return Values.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
        }

        static void Set(string key, string type, string value) {
            Values[key] = new[] { type, value };
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static int GetInt(string key) { string v = Get(key, "int"); return v == null ? 0 : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key) { string v = Get(key, "float"); return v == null ? 0f : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key) { return Get(key, "string") ?? string.Empty; }
        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value); }
    }

    public enum SystemLanguage {
        Arabic, Chinese, ChineseSimplified, ChineseTraditional, Dutch, English, French, German, Italian,
        Japanese, Korean, Portuguese, Russian, Spanish, Unknown
    }

    public static class Application {
        public static SystemLanguage systemLanguage {
            get {
                CultureInfo c = CultureInfo.CurrentUICulture;
                if (c.TwoLetterISOLanguageName == "zh") return SystemLanguage.ChineseSimplified;
                CultureInfo neutral = c.IsNeutralCulture ? c : c.Parent;
                SystemLanguage language;
                // Any Chinese culture gives ChineseSimplified, and a name that is not an enum
                // member gives English; Unity reports Unknown.
                return Enum.TryParse(neutral.EnglishName, out language) ? language : SystemLanguage.English;
            }
        }

        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("GAME_DATA");
                if (string.IsNullOrEmpty(path)) {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void Quit() { Host.Quit(); }

        // No renderer here: writes a blank file of that name.
        public static void CaptureScreenshot(string filename) {
            string path = Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, new byte[0]);
            Host.Write("screenshot: " + path);
        }
    }

    public class Sprite : Object { }

    public static class Resources {
        /// <summary>
        /// Gives an empty Sprite only for an existing png, else null; Unity loads assets of any
        /// type.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (systemTypeInstance != typeof(Sprite) || !File.Exists(file)) return null;
            return new Sprite { name = path };
        }
    }

    public enum TouchPhase { Began, Moved, Ended }

    public enum KeyCode { Escape }

    public struct Touch {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input {
        static Touch[] current = new Touch[0];
        static List<KeyCode> keys = new List<KeyCode>();

        internal static void Set(List<Touch> t, List<KeyCode> k) { current = t.ToArray(); keys = new List<KeyCode>(k); }
        internal static void Clear() { current = new Touch[0]; keys.Clear(); }

        public static int touchCount { get { return current.Length; } }
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
    }

    public static class Screen {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class GUI {
        internal static readonly List<KeyValuePair<Rect, string>> buttons = new List<KeyValuePair<Rect, string>>();
        internal static Vector2? click;

        // The buttons drawn in the last frame.
        public static IEnumerable<KeyValuePair<Rect, string>> Buttons { get { return buttons.ToArray(); } }

        public static bool Button(Rect position, string text) {
            buttons.Add(new KeyValuePair<Rect, string>(position, text));
            return click.HasValue && position.Contains(click.Value);
        }
    }

    public class AndroidJavaObject {
        readonly string label;

        public AndroidJavaObject(string className, params object[] args) : this(className) {
            Host.Write("android: new " + className + Args(args));
        }

        internal AndroidJavaObject(string label) { this.label = label; }

        internal static string Args(object[] args) {
            return "(" + string.Join(", ", args.Select(a => a is string ? "\"" + a + "\"" : a is AndroidJavaObject ? ((AndroidJavaObject)a).label : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
        }

        /// <summary>
        /// No Java runs: a string answer is the text after the last dot of the call, an object
        /// answer logs further, other types get their default.
        /// </summary>
        T Answer<T>(string what) {
            Host.Write("android: " + what);
            if (typeof(T) == typeof(string)) return (T)(object)what.Substring(what.LastIndexOf('.') + 1);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(what) : default(T);
        }

        public void Call(string methodName, params object[] args) { Host.Write("android: " + label + "." + methodName + Args(args)); }
        public T Call<T>(string methodName, params object[] args) { return Answer<T>(label + "." + methodName + Args(args)); }
        public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(label + "." + methodName + Args(args)); }
        public T GetStatic<T>(string fieldName) { return Answer<T>(label + "." + fieldName); }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) {
            Host.Write("android: class " + className);
        }
    }
}
