/*
 * Runs the game without the engine's own loop. Main reads optional "--scene" and "--seed" pairs,
 * and Start resets EngineLoop, seeds UnityEngine.Random, registers the scene builders and builds
 * the first scene. Each later line of standard input goes to Run, which turns it into key input,
 * frame steps, a screen dump, an incoming packet or a reflective call. Call splits its text with
 * SplitArgs, finds the target with Resolve and fits arguments with TryConvert. A failing command
 * is printed and the loop goes on; it ends at end of input, on "quit" or once EngineLoop asks to
 * quit.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The program's start: plays the engine's part. It registers the scenes, opens the first one and
/// runs frames on the commands typed on standard input, one a line.
/// </summary>
public static class Host {

    /// <summary>
    /// Game time that one frame step advances, 1/30 s, so "wait 30" moves the game on by one
    /// second.
    /// </summary>
    public const float FrameTime = 1f / 30f;

    /// <summary>The scene builders, one a scene that the code loads.</summary>
    public static void RegisterScenes() {
        EngineLoop.RegisterScene("MainMenu", Scene_MainMenu.Build);
        EngineLoop.RegisterScene("LoadingScreen", Scene_LoadingScreen.Build);
        EngineLoop.RegisterScene("GameScene", Scene_GameScene.Build);
        EngineLoop.RegisterScene("Overmap", Scene_Overmap.Build);
        EngineLoop.RegisterScene("MultiplayerMenu", Scene_MultiplayerMenu.Build);
    }

    /// <summary>Resets the engine and opens a scene, as the program's start does; tests start here too.</summary>
    public static void Start(string scene, int seed) {
        EngineLoop.Reset();
        Steamworks.SteamNetworking.Clear();
        // Seeded before the scene is built, so Random draws made while building and in the first
        // frames follow the given seed.
        UnityEngine.Random.InitState(seed);
        RegisterScenes();
        EngineLoop.LoadSceneNow(scene);
    }

    public static int Main(string[] args) {
        string scene = "MainMenu";
        int seed = 0;
        // Reads arguments in pairs: a trailing flag with no value is ignored, as is an unknown
        // flag with the word after it. For "--seed 7 --scene Overmap" the scene is Overmap and the
        // seed 7.
        for (int i = 0; i + 1 < args.Length; i += 2) {
            if (args[i] == "--scene") scene = args[i + 1];
            else if (args[i] == "--seed") seed = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
        }
        Start(scene, seed);
        string line;
        // QuitRequested is tested before reading, so the loop does not wait for another line once
        // the game asks to quit; end of input gives null and ends it too.
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null) {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            try {
                Run(line);
            } catch (Exception e) {
                // Call invokes methods through reflection, which wraps what they throw in
                // TargetInvocationException; printing the inner exception shows the game's own
                // error.
                Console.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
        }
        return 0;
    }

    /// <summary>Runs one typed command.</summary>
    public static void Run(string line) {
        // Splits off only the command word, so the rest stays one argument: "call A.B x y" gives
        // "call" and "A.B x y".
        string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0]) {
            case "press":
                // The press is followed by one frame, so it is read in that frame; hold and
                // release step no frame and take effect with the next press or wait.
                EngineLoop.Press(ParseKey(arg));
                EngineLoop.Step(FrameTime);
                break;
            case "hold": EngineLoop.Hold(ParseKey(arg)); break;
            case "release": EngineLoop.Release(ParseKey(arg)); break;
            case "wait":
                // With no count, one frame runs; steps stop early once the game asks to quit.
                int frames = arg.Length > 0 ? int.Parse(arg, CultureInfo.InvariantCulture) : 1;
                for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++) EngineLoop.Step(FrameTime);
                break;
            case "show": Console.Write(EngineLoop.Screen()); break;
            // Spaces are dropped before decoding, so "0a 1b" and "0a1b" give the same two bytes;
            // text that is not hex throws and Main prints it.
            case "packet": Steamworks.SteamNetworking.ReceiveFromPeer(Convert.FromHexString(arg.Replace(" ", ""))); break;
            case "call":
                object result = Call(arg);
                // Strings are enumerable too, so they are excluded and print as they are; other
                // sequences print their items joined by commas, and a null result, as from a void
                // method, prints nothing.
                if (result is System.Collections.IEnumerable items && !(result is string)) result = string.Join(", ", items.Cast<object>());
                if (result is System.Collections.ICollection list) result = "[" + string.Join(", ", list.Cast<object>()) + "]";
                if (result != null) Console.WriteLine("=> " + result);
                break;
            default: Console.WriteLine("unknown command: " + parts[0]); break;
        }
    }

    private static KeyCode ParseKey(string name) {
        // Case is ignored, so "space" and "Space" give the same key.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    /// <summary>
    /// Calls a public static method of the game, "Type.Method args", or a method of an object that a
    /// public static field holds, "Type.field.Method args", and gives what it returns; a field
    /// named last gives its value.
    /// </summary>
    public static object Call(string text) {
        List<string> words = SplitArgs(text);
        string target = words[0];
        // The last dot separates path from member: "GameHandler.overmapNode.IsEnemy" gives the
        // path "GameHandler.overmapNode" and the member IsEnemy.
        int dot = target.LastIndexOf('.');
        Type type = Resolve(target.Substring(0, dot), out object instance);
        string methodName = target.Substring(dot + 1);
        List<string> args = words.Skip(1).ToList();
        // A path that names a type calls static methods; a path that ends at an object calls its
        // instance methods.
        BindingFlags flags = BindingFlags.Public | (instance == null ? BindingFlags.Static : BindingFlags.Instance);
        // Overloads are tried in the order GetMethods returns them, and the first whose count fits
        // and whose words all convert is invoked.
        foreach (MethodInfo method in type.GetMethods(flags).Where(m => m.Name == methodName)) {
            ParameterInfo[] parameters = method.GetParameters();
            // Skips overloads with fewer parameters than there are words, or more required
            // parameters than words given.
            if (args.Count > parameters.Length || args.Count < parameters.Count(p => !p.IsOptional)) continue;
            object[] values = new object[parameters.Length];
            bool ok = true;
            for (int i = 0; i < parameters.Length && ok; i++) {
                // Missing trailing arguments take the optional parameters' defaults.
                if (i >= args.Count) values[i] = parameters[i].DefaultValue;
                else ok = TryConvert(args[i], parameters[i].ParameterType, out values[i]);
            }
            if (ok) return method.Invoke(instance, values);
        }
        // Reached only when no method matched; a field is read only when no arguments were given,
        // and a static one without an instance.
        FieldInfo field = type.GetField(methodName);
        if (field != null && args.Count == 0) return field.GetValue(field.IsStatic ? null : instance);
        throw new ArgumentException("no public " + target + " takes (" + string.Join(", ", args) + ")");
    }

    /// <summary>A type of the game by name, or the object at a path of public fields from one (its type).</summary>
    private static Type Resolve(string path, out object instance) {
        Assembly game = typeof(Loader).Assembly;
        instance = null;
        // Tries the exact name, then dots as nested-type separators, then any type whose full name
        // reads the same with dots, so "Unit.Type" finds the nested type.
        Type type = game.GetType(path) ?? game.GetType(path.Replace('.', '+')) ?? game.GetTypes().FirstOrDefault(t => t.FullName.Replace('+', '.') == path);
        if (type != null) return type;
        int dot = path.LastIndexOf('.');
        // When no type matches, the part before the last dot is resolved the same way,
        // recursively, and the last part is read as a public field of it; a path with no dot and
        // no type fails here.
        FieldInfo field = dot < 0 ? null : Resolve(path.Substring(0, dot), out instance).GetField(path.Substring(dot + 1));
        if (field == null) throw new ArgumentException("no type or field " + path);
        // The field's value becomes the instance and its runtime type is returned, so methods of a
        // subclass held in a base-typed field are found; a null value stops here instead of being
        // called on.
        instance = field.GetValue(field.IsStatic ? null : instance);
        if (instance == null) throw new ArgumentException(path + " is null");
        return instance.GetType();
    }

    /// <summary>
    /// Splits on spaces but keeps a double-quoted run as one word without its quotes: say "hi
    /// there" 3 gives say, hi there and 3; an unclosed quote takes the rest of the line.
    /// </summary>
    private static List<string> SplitArgs(string text) {
        List<string> words = new List<string>();
        int i = 0;
        while (i < text.Length) {
            if (text[i] == ' ') { i++; continue; }
            if (text[i] == '"') {
                int end = text.IndexOf('"', i + 1);
                if (end < 0) end = text.Length;
                words.Add(text.Substring(i + 1, end - i - 1));
                i = end + 1;
            } else {
                int end = text.IndexOf(' ', i);
                if (end < 0) end = text.Length;
                words.Add(text.Substring(i, end - i));
                i = end;
            }
        }
        return words;
    }

    private static bool TryConvert(string text, Type type, out object value) {
        CultureInfo inv = CultureInfo.InvariantCulture;
        value = null;
        if (type == typeof(string)) { value = text; return true; }
        if (type.IsEnum) {
            // Only the text after the last dot is parsed, ignoring case, so "Unit.Type.Minion" and
            // "minion" both give Minion.
            string name = text.Substring(text.LastIndexOf('.') + 1);
            if (!Enum.TryParse(type, name, true, out value)) return false;
            return true;
        }
        if (type == typeof(bool) && bool.TryParse(text, out bool b)) { value = b; return true; }
        // Numbers parse with the invariant culture, so "1.5" means one and a half everywhere; bad
        // or out-of-range text fails this overload and lets the next one be tried.
        if (type.IsPrimitive && type != typeof(bool) && type != typeof(char)) {
            try { value = Convert.ChangeType(text, type, inv); return true; } catch (FormatException) { return false; } catch (OverflowException) { return false; }
        }
        if (type == typeof(Vector2) || type == typeof(Vector3)) {
            string[] xy = text.Split(',');
            // Vectors are written "x,y" with no space, since SplitArgs would split at a space; a
            // Vector3 gets z 0, so "1.5,-2" gives (1.5, -2, 0).
            if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, inv, out float x) || !float.TryParse(xy[1], NumberStyles.Float, inv, out float y)) return false;
            value = type == typeof(Vector2) ? (object)new Vector2(x, y) : new Vector3(x, y);
            return true;
        }
        // No other parameter type can be given as text, so a method that takes one is never
        // chosen.
        return false;
    }

}
