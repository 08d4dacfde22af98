// The start: one short program that does the engine's part and no more. It builds the objects the
// game's scripts look up, as the scenes would hold them, points CustomNetwork at the server
// stand-in, runs the frame loop, and takes typed lines naming a handler and its arguments, the way
// a button's onClick or another script calls it. After each line it runs frames until the
// coroutines and callbacks rest, then prints what changed on screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Firebase.Database;
using Firebase.DynamicLinks;
using Firebase.Storage;
using GooglePlayGames;

/// <summary>
/// Holds the objects it builds, the instances that handlers run on, and the last screen snapshot.
/// Execute compares each new snapshot with that one and prints only what changed.
/// </summary>
public class Start
{
    // Where typed handler names are looked for, in this order
    static readonly Type[] handlers = { typeof(PopupManager), typeof(CustomNetwork), typeof(DBHelper), typeof(StorageHelper), typeof(DynamicLinkHelper), typeof(GameEngine) };
    /// <summary>
    /// Call looks up an instance here only when the method is not static, so handler types used
    /// only through static methods need no entry.
    /// </summary>
    readonly Dictionary<Type, object> targets = new Dictionary<Type, object>();
    readonly TextWriter output;
    /// <summary>
    /// Built once in the constructor; OpenPopup falls back to it when no shop popup is loaded.
    /// </summary>
    public PopupInformation setting;
    /// <summary>
    /// The previous Screen() result, replaced at the end of every Execute.
    /// </summary>
    Dictionary<string, string> screen;

    /// <summary>
    /// Saved settings load first, then the objects are built. One frame runs before the network
    /// gets its address. The first snapshot is taken last, so the first Execute reports only what
    /// its own line changed.
    /// </summary>
    public Start(string certAddress, TextWriter output)
    {
        this.output = output;
        // Runs before any component is added, because MainSound's Awake reads Global.isBGM when
        // AddComponent creates it.
        Data.LoadData();

        PopupManager popupManager = new GameObject("PopupManager").AddComponent<PopupManager>();
        popupManager.fade = new GameObject("Fade").AddComponent<UISprite>();
        popupManager.UI_Camera = new GameObject("UI Camera").transform;
        setting = Blank<PopupInformation>("Popups/SettingPopup", "SettingPopup");
        setting.transform.parent = popupManager.UI_Camera;
        // Every submenu from index 1 on is hidden, so the setting popup starts with no submenu
        // open.
        for (int i = 1; i < setting.SettingMenu.Length; i++) setting.SettingMenu[i].SetActive(false);
        CustomNetwork network = new GameObject("CustomNetwork").AddComponent<CustomNetwork>();
        // Other scripts reach the network through Global.pNetwork, so it is set before any of them
        // can call it.
        Global.pNetwork = network;
        new GameObject("DynamicLinkHelper").AddComponent<DynamicLinkHelper>();
        new GameObject("SoundManager").AddComponent<SoundManager>();
        new GameObject("MainSound").AddComponent<MainSound>();
        // Panels the scenes show only when asked
        Blank<MainScene>("MainScene", "MainScene").FreeSolution_Button.SetActive(false);
        Blank<LevelManager>("LevelManager", "LevelManager").LoadingPanel.SetActive(false);
        GameEngine engine = Blank<GameEngine>("GameEngine", "GameEngine");
        engine.WaitingPanel.SetActive(false);
        engine.Publish_MapEditor.SetActive(false);
        // Four types get instances here; DBHelper's is its Singleton instance.
        targets[typeof(GameEngine)] = engine;
        targets[typeof(PopupManager)] = popupManager;
        targets[typeof(CustomNetwork)] = network;
        targets[typeof(DBHelper)] = Singleton<DBHelper>.Instance;

        FrameLoop.Frame();
        network.SetAddress(certAddress);
        // The baseline for the first Execute's comparison.
        screen = Screen();
    }

    // A scene object whose art is missing: a blank placeholder of its prefab
    static T Blank<T>(string prefab, string name) where T : Component
    {
        // Each call instantiates a fresh copy of the prefab, so two calls with one prefab give two
        // objects.
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/" + prefab));
        go.name = name;
        return go.GetComponent<T>();
    }

    /// <summary>
    /// The first word picks the command. The rest goes whole to a built-in command, or is split
    /// into tokens for a handler call. Errors are printed, not thrown, and frames still run
    /// afterwards, so effects that happened before a failure still show.
    /// </summary>
    public void Execute(string line)
    {
        // Split with a count of 2 keeps the remainder intact: "Shop 1 2" gives "Shop" and "1 2".
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        string rest = words.Length > 1 ? words[1] : string.Empty;
        try
        {
            switch (words[0])
            {
                case "click": Click(rest); break;
                // The first word names the object and everything after the first space is the
                // value, so "type UserName Ann Lee" sets "Ann Lee"; with no text the input is
                // emptied.
                case "type": Find(rest.Split(' ')[0]).GetComponent<UIInput>().value = rest.Contains(' ') ? rest.Substring(rest.IndexOf(' ') + 1) : string.Empty; break;
                case "link": DynamicLinks.ReceiveLink(rest); break;
                // Any argument other than "no" counts as online.
                case "online": Application.internetReachability = rest == "no" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; break;
                case "scene": SceneManager.LoadScene(rest); break;
                case "editmap": EditMap(rest); break;
                case "install": AndroidJavaObject.installedPackages.Add(rest); break;
                // The path is the first word of the remainder and the JSON is everything after its
                // first space.
                case "db": FirebaseDatabase.DefaultInstance.GetReference(words[1].Split(' ')[0]).SetRawJsonValueAsync(rest.Substring(rest.IndexOf(' ') + 1)); break;
                default: Call(words[0], Tokens(rest)); break;
            }
        }
        catch (Exception e)
        {
            // Reflection wraps a handler's own exception in TargetInvocationException, so the
            // inner exception carries the handler's message.
            output.WriteLine("! " + (e is TargetInvocationException ? e.InnerException : e).Message);
        }
        FrameLoop.RunUntilIdle();
        Dictionary<string, string> now = Screen();
        foreach (KeyValuePair<string, string> item in now)
        {
            string before;
            // New keys are printed unless their value is "True". This hides the .active line of
            // every newly created active object but still shows inactive ones as False.
            if (!screen.TryGetValue(item.Key, out before)) { if (item.Value != "True") output.WriteLine("  + " + item.Key + " = " + item.Value); }
            else if (before != item.Value) output.WriteLine("  ~ " + item.Key + ": " + before + " -> " + item.Value);
        }
        // Removed keys are reported except .active ones, so a vanished object shows through its
        // text, sprite or button keys.
        foreach (string key in screen.Keys.Where(k => !now.ContainsKey(k) && !k.EndsWith(".active"))) output.WriteLine("  - " + key);
        screen = now;
    }

    // Presses a button by its object's name, as a touch runs its onClick list
    void Click(string name)
    {
        GameObject go = Find(name);
        UIButton button;
        // A missing object and an object with no UIButton both throw, and Execute prints the
        // message.
        if (go == null || !go.TryGetComponent(out button)) throw new ArgumentException("no button " + name);
        // Runs the whole onClick list, as a real press would, not just one handler.
        EventDelegate.Execute(button.onClick);
    }

    // The map editor's part: saves a small custom map as the current file and opens its publish
    // popup in the game scene
    void EditMap(string name)
    {
        // File.WriteAllText does not create folders, so the folder is made first.
        Directory.CreateDirectory(Level_IO.CustomMapFolder());
        File.WriteAllText(Level_IO.CustomMapFolder() + name + ".xml", "<Level name=\"" + name + "\"><Row>0110</Row></Level>");
        // GameEngine.PublishMap reads Global.sCurrentFile for the map's name and file path.
        Global.sCurrentFile = name;
        SceneManager.LoadScene("GameScene");
        GameObject publish = new GameObject("PublishPopup");
        publish.transform.parent = GameEngine.engine.transform;
        // Added after the scene load so the game scene's popup list holds it; it is parented under
        // whichever GameEngine last ran Awake.
        GameEngine.loadedObjects.Add(publish);
    }

    static GameObject Find(string name)
    {
        List<GameObject> all = GameObject.All();
        // An active object with the name wins over an inactive one, the last listed of each kind;
        // null when no object has the name.
        return all.LastOrDefault(g => g.name == name && g.activeInHierarchy) ?? all.LastOrDefault(g => g.name == name);
    }

    /// <summary>
    /// Splits on spaces but keeps double-quoted text as one token without its quotes: a "b c" d
    /// gives a, b c and d. An unclosed quote runs to the end of the text.
    /// </summary>
    static List<string> Tokens(string text)
    {
        List<string> tokens = new List<string>();
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == ' ') continue;
            int end = text[i] == '"' ? text.IndexOf('"', i + 1) : text.IndexOf(' ', i);
            if (end < 0) end = text.Length;
            tokens.Add(text[i] == '"' ? text.Substring(i + 1, end - i - 1) : text.Substring(i, end - i));
            i = end;
        }
        return tokens;
    }

    /// <summary>
    /// "Type.Method" searches only that handler type; a bare name tries the handler types in the
    /// order of handlers. The first overload that accepts the typed words runs.
    /// </summary>
    void Call(string name, List<string> typed)
    {
        string[] parts = name.Split('.');
        IEnumerable<Type> types = parts.Length > 1 ? handlers.Where(t => t.Name == parts[0]) : handlers;
        string method = parts[parts.Length - 1];
        foreach (Type type in types)
        {
            IEnumerable<MethodInfo> methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Where(m => m.Name == method).OrderBy(m => m.GetParameters().Any(p => p.ParameterType.IsEnum) ? 0 : 1).ThenBy(m => m.GetParameters().Length);
            foreach (MethodInfo m in methods)
            {
                object[] args;
                if (!Arguments(m.GetParameters(), typed, out args)) continue;
                // Static methods get a null target; instance methods run on the object registered
                // for their type.
                object target = m.IsStatic ? null : targets[type];
                object result = m.Invoke(target, args);
                // A returned IEnumerator runs as a coroutine on the PopupManager; any other
                // non-null result prints after "= ".
                if (result is System.Collections.IEnumerator) ((MonoBehaviour)targets[typeof(PopupManager)]).StartCoroutine((System.Collections.IEnumerator)result);
                else if (result != null) output.WriteLine("= " + result);
                return;
            }
            // A type that has the method name but no fitting overload ends the search here, so
            // later handler types with the same name are not tried.
            if (methods.Any()) throw new ArgumentException("arguments do not fit " + type.Name + "." + method);
        }
        throw new ArgumentException("unknown handler " + name + " (try: " + string.Join(", ", handlers.Select(t => t.Name)) + " methods, click, type, link, online, scene, editmap, install, db)");
    }

    // Typed words become the handler's arguments; references come from the scene, callbacks print
    bool Arguments(ParameterInfo[] parameters, List<string> typed, out object[] args)
    {
        // Fills args from left to right while using up typed words. Returning false lets Call try
        // the next overload.
        args = new object[parameters.Length];
        int next = 0;
        for (int i = 0; i < parameters.Length; i++)
        {
            Type type = parameters[i].ParameterType;
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                // A callback never needs a word. An optional "print" in its place is used up, and
                // a printing callback is passed either way.
                if (next < typed.Count && typed[next] == "print") next++;
                args[i] = Printer(type, parameters[i].Name);
                continue;
            }
            // Uses no word unless the word names an existing object; otherwise the open shop or
            // the setting popup is passed.
            if (type == typeof(PopupInformation) && (next >= typed.Count || Find(typed[next]) == null)) { args[i] = OpenPopup(); continue; }
            // Always Global.userData, and uses no word.
            if (type == typeof(UserData)) { args[i] = Global.userData; continue; }
            // Out of words: a default value fills in, a UIButton gets a new dummy button, and any
            // other parameter rejects the overload.
            if (next >= typed.Count)
            {
                if (parameters[i].HasDefaultValue) { args[i] = parameters[i].DefaultValue; continue; }
                if (type == typeof(UIButton)) { args[i] = new GameObject("button").AddComponent<UIButton>(); continue; }
                return false;
            }
            string word = typed[next++];
            if (type == typeof(string)) args[i] = word;
            else if (type == typeof(List<string>)) { if (!word.Contains(',')) return false; args[i] = word.Split(',', StringSplitOptions.RemoveEmptyEntries).ToList(); }
            else if (type.IsEnum) { if (!Enum.GetNames(type).Contains(word)) return false; args[i] = Enum.Parse(type, word); }
            else if (type == typeof(GameObject)) args[i] = Find(word) ?? new GameObject(word);
            else if (type == typeof(Transform)) args[i] = Find(word)?.transform;
            else if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Find(word);
                if (go == null) return false;
                // The component type is known only at run time, so GetComponent<T> is built and
                // called through reflection.
                args[i] = typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(type).Invoke(go, null);
            }
            else
            {
                // Parses with the invariant culture, so "1.5" uses a decimal point in any locale;
                // a word that fails to parse rejects the overload.
                try { args[i] = Convert.ChangeType(word, type, System.Globalization.CultureInfo.InvariantCulture); }
                catch (FormatException) { return false; }
            }
        }
        // Leftover words reject the overload: "Shop 1 2" does not fit a method that takes one int.
        return next == typed.Count;
    }

    // The popup a handler works on: the open shop, or else the setting popup
    PopupInformation OpenPopup()
    {
        PopupInformation info;
        // Main-scene popups are searched before game-scene ones, and the last whose name starts
        // with ShopPopup wins, so a clone named "ShopPopup(Clone)" matches too.
        GameObject shop = Global.loadedObjects.Concat(GameEngine.loadedObjects).LastOrDefault(g => g.name.StartsWith("ShopPopup"));
        return shop != null && shop.TryGetComponent(out info) ? info : setting;
    }

    Delegate Printer(Type type, string name)
    {
        // Builds a delegate of the exact callback type as an expression tree. Its parameters are
        // boxed into an object array and passed to Print along with the parameter's name, so any
        // signature prints as name(values).
        ParameterExpression[] ps = type.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        Expression call = Expression.Call(Expression.Constant(this), typeof(Start).GetMethod("Print", BindingFlags.NonPublic | BindingFlags.Instance),
            Expression.Constant(name), Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
        return Expression.Lambda(type, call, ps).Compile();
    }

    void Print(string name, object[] values)
    {
        // Locked on the writer so that callbacks running at the same time each write whole lines.
        lock (output) output.WriteLine("  " + name + "(" + string.Join(", ", values.Select(Describe)) + ")");
    }

    static string Describe(object value)
    {
        System.Collections.IEnumerable list = value as System.Collections.IEnumerable;
        // A string prints as itself even though it is enumerable. UserData and MapData print as
        // JSON, anything else through ToString, and null as an empty string.
        if (value is string || list == null) return value is UserData || value is MapData ? JsonUtility.ToJson(value) : value + "";
        // Other lists print item by item in brackets, each item described the same way.
        return "[" + string.Join(", ", list.Cast<object>().Select(Describe)) + "]";
    }

    // What a player would see: open popups, scene, labels, sprites, buttons, sound and what the
    // device was asked to do
    static Dictionary<string, string> Screen()
    {
        Dictionary<string, string> shown = new Dictionary<string, string>();
        shown["scene"] = SceneManager.GetActiveScene().name;
        shown["popups"] = string.Join(", ", Global.loadedObjects.Select(g => g.name));
        shown["game popups"] = string.Join(", ", GameEngine.loadedObjects.Select(g => g.name));
        // Only the last opened URL and the last share are kept, so repeating the same action shows
        // no change.
        shown["url opened"] = Application.openedURLs.LastOrDefault();
        shown["shared"] = SA.Common.Pattern.Shared.results.Select(r => r.network + ": " + r.text + (r.image != null ? " +image" : "")).LastOrDefault();
        shown["quality level"] = QualitySettings.GetQualityLevel().ToString();
        shown["gems, hints, stamina"] = Data.pData.GetCash() + ", " + Data.pData.GetItemCount(Global.ITEM_HINT) + ", " + Data.pData.GetStamina();
        shown["account"] = Data.pData.GetID() + " uuid " + Data.pData.GetUUID() + " data version " + Data.pData.GetDataVersion();
        // Null until a sound has played.
        shown["sound"] = Global.SFX != null && Global.SFX.lastPlayed != null ? Global.SFX.lastPlayed.name : null;
        foreach (GameObject go in GameObject.All())
        {
            string path = Name(go.transform);
            // Names are joined from the root down, as in UI Camera/SettingPopup/Option.
            for (Transform t = go.transform.parent; t != null; t = t.parent) path = Name(t) + "/" + path;
            while (shown.ContainsKey(path + ".active")) path += "'";
            shown[path + ".active"] = go.activeSelf.ToString();
            UILabel label; UISprite sprite; UIButton button; UIInput input;
            // Only values that are present and not empty are recorded, so an object showing
            // nothing has just its .active key.
            if (go.TryGetComponent(out label) && label.text != null) shown[path + ".text"] = label.text;
            if (go.TryGetComponent(out sprite) && sprite.spriteName != null) shown[path + ".sprite"] = sprite.spriteName;
            // A button is listed when it is disabled or has a normal sprite.
            if (go.TryGetComponent(out button) && (!button.enabled || button.normalSprite != null)) shown[path + ".button"] = (button.enabled ? "enabled " : "disabled ") + button.normalSprite;
            if (go.TryGetComponent(out input) && input.value != string.Empty) shown[path + ".input"] = input.value;
        }
        return shown;
    }

    // An object's name, numbered where its siblings share it
    static string Name(Transform t)
    {
        // Siblings that share a name are numbered by their position among those namesakes: three
        // children named Item become Item[0], Item[1] and Item[2]. A unique name, or a root, stays
        // bare.
        if (t.parent == null) return t.gameObject.name;
        int same = 0, index = 0;
        for (int i = 0; i < t.parent.childCount; i++)
        {
            if (t.parent.GetChild(i) == t) index = same;
            if (t.parent.GetChild(i).gameObject.name == t.gameObject.name) same++;
        }
        return same > 1 ? t.gameObject.name + "[" + index + "]" : t.gameObject.name;
    }

    public static void Main(string[] args)
    {
        string server = args.Length > 1 && args[0] == "--server" ? args[1] : GameServerStandIn.GameServer.Start();
        // GOOGLE_ID chooses the Google player that sign-in reports.
        PlayGamesPlatform.SignInUserId = Environment.GetEnvironmentVariable("GOOGLE_ID") ?? "google-player-1";
        FirebaseStorage.BucketFolder = Path.Combine(Path.GetTempPath(), "game-bucket");
        Console.WriteLine("server stand-in at " + server + "; Google sign-in as " + PlayGamesPlatform.SignInUserId);
        Start start = new Start(server, Console.Out);
        Console.WriteLine("Type a handler and its arguments (e.g. Options, LOGIN, Shop 1, click ShopTab2), or an empty line to quit.");
        string line;
        // Stops at the end of input or at a blank line.
        while ((line = Console.ReadLine()) != null && line.Trim().Length > 0)
        {
            start.Execute(line);
        }
        GameServerStandIn.GameServer.Stop();
    }
}
