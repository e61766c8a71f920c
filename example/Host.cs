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
        UnityEngine.Random.InitState(seed);
        RegisterScenes();
        EngineLoop.LoadSceneNow(scene);
    }

    public static int Main(string[] args) {
        string scene = "MainMenu";
        int seed = 0;
        for (int i = 0; i + 1 < args.Length; i += 2) {
            if (args[i] == "--scene") scene = args[i + 1];
            else if (args[i] == "--seed") seed = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
        }
        Start(scene, seed);
        string line;
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null) {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            try {
                Run(line);
            } catch (Exception e) {
                Console.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
        }
        return 0;
    }

    /// <summary>Runs one typed command.</summary>
    public static void Run(string line) {
        string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0]) {
            case "press":
                EngineLoop.Press(ParseKey(arg));
                EngineLoop.Step(FrameTime);
                break;
            case "hold": EngineLoop.Hold(ParseKey(arg)); break;
            case "release": EngineLoop.Release(ParseKey(arg)); break;
            case "wait":
                int frames = arg.Length > 0 ? int.Parse(arg, CultureInfo.InvariantCulture) : 1;
                for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++) EngineLoop.Step(FrameTime);
                break;
            case "show": Console.Write(EngineLoop.Screen()); break;
            case "packet": Steamworks.SteamNetworking.ReceiveFromPeer(Convert.FromHexString(arg.Replace(" ", ""))); break;
            case "call":
                object result = Call(arg);
                if (result != null) Console.WriteLine("=> " + result);
                break;
            default: Console.WriteLine("unknown command: " + parts[0]); break;
        }
    }

    private static KeyCode ParseKey(string name) {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    /// <summary>Calls a public static method of the game, "Type.Method args", and gives what it returns.</summary>
    public static object Call(string text) {
        List<string> words = SplitArgs(text);
        string target = words[0];
        int dot = target.LastIndexOf('.');
        Type type = FindType(target.Substring(0, dot));
        string methodName = target.Substring(dot + 1);
        List<string> args = words.Skip(1).ToList();
        foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.Name == methodName)) {
            ParameterInfo[] parameters = method.GetParameters();
            if (args.Count > parameters.Length || args.Count < parameters.Count(p => !p.IsOptional)) continue;
            object[] values = new object[parameters.Length];
            bool ok = true;
            for (int i = 0; i < parameters.Length && ok; i++) {
                if (i >= args.Count) values[i] = parameters[i].DefaultValue;
                else ok = TryConvert(args[i], parameters[i].ParameterType, out values[i]);
            }
            if (ok) return method.Invoke(null, values);
        }
        throw new ArgumentException("no public static " + target + " takes (" + string.Join(", ", args) + ")");
    }

    private static Type FindType(string name) {
        Assembly game = typeof(Loader).Assembly;
        Type type = game.GetType(name) ?? game.GetType(name.Replace('.', '+')) ?? game.GetTypes().FirstOrDefault(t => t.FullName.Replace('+', '.') == name);
        if (type == null) throw new ArgumentException("no type " + name);
        return type;
    }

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
            string name = text.Substring(text.LastIndexOf('.') + 1);
            if (!Enum.TryParse(type, name, true, out value)) return false;
            return true;
        }
        if (type == typeof(bool) && bool.TryParse(text, out bool b)) { value = b; return true; }
        if (type == typeof(int) && int.TryParse(text, NumberStyles.Integer, inv, out int n)) { value = n; return true; }
        if (type == typeof(long) && long.TryParse(text, NumberStyles.Integer, inv, out long l)) { value = l; return true; }
        if (type == typeof(float) && float.TryParse(text, NumberStyles.Float, inv, out float f)) { value = f; return true; }
        if (type == typeof(double) && double.TryParse(text, NumberStyles.Float, inv, out double d)) { value = d; return true; }
        if (type == typeof(Vector2) || type == typeof(Vector3)) {
            string[] xy = text.Split(',');
            if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, inv, out float x) || !float.TryParse(xy[1], NumberStyles.Float, inv, out float y)) return false;
            value = type == typeof(Vector2) ? (object)new Vector2(x, y) : new Vector3(x, y);
            return true;
        }
        return false;
    }

}
