/*
 * The host's commands: the input a player gives (taps, drags, keys), the physics engine's part
 * (body), the app going to the background, and what the display shows (screen, tree).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HostCommands
{
    /// <summary>
    /// The fixed frame rate. Each engine frame advances by 1/fps seconds, and the wait and drag
    /// commands turn seconds into frame counts with it. For example, at 60 fps, "wait 0.5" runs 30
    /// frames.
    /// </summary>
    readonly int fps;

    public HostCommands(int fps)
    {
        this.fps = fps;
    }

    /// <summary>
    /// Steps the engine one frame at a time, each of 1/fps seconds. A count of zero or less runs no
    /// frame.
    /// </summary>
    public void Frames(int count)
    {
        for (int i = 0; i < count; i++) {
            EngineLoop.Frame(1f / fps);
        }
    }

    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same whatever the machine's locale is.
    /// Text that isn't a number throws a FormatException.
    /// </summary>
    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    // splits a line into words; "quoted words" stay one
    public static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        // A null word means no word has started yet. A quote starts a word, so "" still yields an
        // empty word, and quote marks themselves are never kept. For example, tap "a b" c gives
        // tap, a b and c, and ab"c d" gives the single word abc d.
        StringBuilder word = null;
        bool quoted = false;
        foreach (char c in line) {
            if (c == '"') {
                quoted = !quoted;
                word = word ?? new StringBuilder();
            } else if (char.IsWhiteSpace(c) && !quoted) {
                if (word != null) words.Add(word.ToString());
                word = null;
            } else {
                (word = word ?? new StringBuilder()).Append(c);
            }
        }
        // Flushes the last word, since no trailing whitespace ends it. An unclosed quote makes the
        // rest of the line one word.
        if (word != null) words.Add(word.ToString());
        return words;
    }

    // runs one command; returns what it shows, or null
    public string Run(string line)
    {
        // The first word picks the command and the rest become the arguments a. Missing or
        // malformed arguments throw out of Run, where Program.Main catches and logs them.
        List<string> w = Split(line);
        if (w.Count == 0) return null;
        string[] a = w.Skip(1).ToArray();
        switch (w[0]) {
            case "wait":
                // Seconds are rounded to whole frames, with at least one frame. At 60 fps, wait
                // 0.01 rounds 0.6 up to 1 frame, and wait 0 also runs 1 frame.
                Frames(Mathf.Max(1, Mathf.RoundToInt(F(a[0]) * fps)));
                return null;
            case "tap":
                return Tap(a);
            case "drag":
                // The optional fifth argument is the drag's duration in seconds, which defaults to
                // 0.3.
                Drag(new Vector2(F(a[0]), F(a[1])), new Vector2(F(a[2]), F(a[3])), a.Length > 4 ? F(a[4]) : 0.3f);
                return null;
            case "key":
                // The key name is parsed as a KeyCode member by name. The word down presses the
                // key and any other word releases it. One frame then runs so that scripts read the
                // new state.
                Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), a[0]), a[1] == "down");
                Frames(1);
                return null;
            case "slide":
                // Sets the slider's value directly and runs no frame afterwards.
                Find(a[0]).GetComponent<Slider>().value = F(a[1]);
                return null;
            case "body":
                // A velocity is set only when both of its parts are given (five arguments). With
                // four arguments, the velocity is zero.
                Body(Find(a[0]), new Vector2(F(a[1]), F(a[2])), a.Length > 4 ? new Vector2(F(a[3]), F(a[4])) : Vector2.zero);
                return null;
            case "pause":
                // Pausing drops focus before pausing, and resuming reverses that order, then runs
                // a frame so scripts can react.
                EngineLoop.Broadcast("OnApplicationFocus", false);
                EngineLoop.Broadcast("OnApplicationPause", true);
                return null;
            case "resume":
                EngineLoop.Broadcast("OnApplicationPause", false);
                EngineLoop.Broadcast("OnApplicationFocus", true);
                Frames(1);
                return null;
            case "screen":
                return Screen();
            case "tree":
                // Without a path, the tree lists every scene root.
                return Tree(a.Length > 0 ? Find(a[0]).transform : null);
            default:
                return "unknown command: " + w[0];
        }
    }

    // an object by its path; NAME#N as the last step is the Nth (from 0) of the children so named, as the balls of a level
    static GameObject Find(string path)
    {
        // Without a '#' after the last '/', this is a plain GameObject.Find. For example,
        // GameLevel/Balls/Ball#2 looks under GameLevel/Balls for the children named Ball and takes
        // the third one. ElementAt throws if fewer than that many exist.
        int hash = path.LastIndexOf('#'), slash = path.LastIndexOf('/');
        if (hash <= slash) return GameObject.Find(path);
        Transform parent = GameObject.Find(path.Substring(0, slash)).transform;
        string name = path.Substring(slash + 1, hash - slash - 1);
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(t => t.name == name)
            .ElementAt(int.Parse(path.Substring(hash + 1))).gameObject;
    }

    string Tap(string[] a)
    {
        // The forms are tap Type.Method [arg] and tap path Type.Method [arg]. A first word without
        // a dot is taken as the path.
        bool hasPath = !a[0].Contains('.');
        string[] typeMethod = a[hasPath ? 1 : 0].Split('.');
        string arg = a.Length > (hasPath ? 2 : 1) ? a[hasPath ? 2 : 1] : null;
        // The type is the first Component type with that simple name in any loaded assembly.
        Type type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(x => x.GetTypes())
            .First(t => t.Name == typeMethod[0] && typeof(Component).IsAssignableFrom(t));
        // With a path, the component comes from that object. Without one, it is any active object
        // of the type.
        Component target = hasPath ? Find(a[0]).GetComponent(type) : UnityEngine.Object.FindObjectOfType(type) as Component;
        if (target == null) return "no active " + typeMethod[0];
        // The method is chosen by name and by count of parameters (0 or 1), including non-public
        // ones. Among overloads, the first match wins.
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
            .First(m => m.Name == typeMethod[1] && m.GetParameters().Length == (arg == null ? 0 : 1));
        // a number or a string, or else the target's field of that name (tap GameManager.UploadLevel levelData)
        Type parameter = arg == null ? null : method.GetParameters()[0].ParameterType;
        object[] args = arg == null ? new object[0] : new[] { parameter == typeof(string) || parameter.IsPrimitive
            ? Convert.ChangeType(arg, parameter, CultureInfo.InvariantCulture) : type.GetField(arg).GetValue(target) };
        // Exceptions from the method arrive wrapped, which is why Program.Main logs the
        // InnerException.
        method.Invoke(target, args);
        Frames(1);
        return null;
    }

    void Drag(Vector2 from, Vector2 to, float seconds)
    {
        // With the default 0.3 s at 60 fps, this gives 18 steps.
        int steps = Mathf.Max(1, Mathf.RoundToInt(seconds * fps));
        Touch touch = new Touch { fingerId = 0, position = from, deltaPosition = Vector2.zero, phase = TouchPhase.Began };
        // The handlers are chosen once, at the pressed point, and keep receiving events even after
        // the finger leaves their rect.
        List<MonoBehaviour> handlers = DragHandlers(from);
        PointerEventData data = new PointerEventData(EventSystem.current);
        // This runs steps + 2 frames. Frame 0 is Began at the start point, frames 1 to steps are
        // Moved along the line, and the last frame is Ended at the end point with a zero delta,
        // because Min clamps the position.
        for (int i = 0; i <= steps + 1; i++) {
            if (i > 0) {
                Vector2 position = Vector2.Lerp(from, to, Mathf.Min(i, steps) / (float)steps);
                touch.deltaPosition = data.delta = position - touch.position;
                touch.position = data.position = position;
                touch.phase = i > steps ? TouchPhase.Ended : TouchPhase.Moved;
                // OnBeginDrag fires on the first move, before that frame's OnDrag.
                if (i == 1) foreach (IBeginDragHandler h in handlers.OfType<IBeginDragHandler>()) h.OnBeginDrag(data);
                if (i <= steps) foreach (IDragHandler h in handlers.OfType<IDragHandler>()) h.OnDrag(data);
                else foreach (IEndDragHandler h in handlers.OfType<IEndDragHandler>()) h.OnEndDrag(data);
            }
            Input.SetMousePosition(touch.position);
            Input.SetTouches(new[] { touch });
            Frames(1);
        }
        // Clears the touches so that later frames see no finger.
        Input.SetTouches(new Touch[0]);
    }

    // the event system's drag targets: drag handlers on active objects whose rect holds the pressed
    // pixel (the canvas fills the screen around the world's origin)
    static List<MonoBehaviour> DragHandlers(Vector2 pixel)
    {
        // Converts the pixel into coordinates centred on the screen. For example, pixel (540, 960)
        // on a 1080 × 1920 screen becomes (0, 0).
        Vector2 p = pixel - new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height) / 2;
        return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => (b is IBeginDragHandler || b is IDragHandler || b is IEndDragHandler)
            && b.transform is RectTransform rt && p.x >= rt.position.x + rt.rect.x && p.x <= rt.position.x + rt.rect.x + rt.rect.width
            && p.y >= rt.position.y + rt.rect.y && p.y <= rt.position.y + rt.rect.y + rt.rect.height).ToList();
    }

    void Body(GameObject go, Vector2 position, Vector2 velocity)
    {
        // Takes the first Rigidbody2D on the object or its children, keeps its z, and runs one
        // fixed step after the move.
        Rigidbody2D body = go.GetComponentInChildren<Rigidbody2D>();
        body.transform.position = new Vector3(position.x, position.y, body.transform.position.z);
        body.velocity = velocity;
        Physics2D.ReportHits(body);
        EngineLoop.FixedStep();
    }

    public static string PathOf(Transform t)
    {
        // Joins names from the root with '/', the same form that Find accepts.
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    string Screen()
    {
        // The first line lists the views whose container is active. Each Text then follows on its
        // own line, with its path and its text, in the order that FindObjectsOfType returns them.
        StringBuilder sb = new StringBuilder("views:");
        foreach (ViewScript view in UnityEngine.Object.FindObjectsOfType<ViewScript>()) {
            if (view.container.activeInHierarchy) sb.Append(' ').Append(view.name);
        }
        sb.AppendLine();
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>()) {
            sb.Append(PathOf(text.transform)).Append(": ").AppendLine(text.text);
        }
        return sb.ToString();
    }

    string Tree(Transform root)
    {
        StringBuilder sb = new StringBuilder();
        void Add(Transform t, int depth)
        {
            // An inactive object is skipped together with its whole subtree.
            if (!t.gameObject.activeInHierarchy) return;
            Vector3 p = t.position;
            // Indents two spaces per depth and prints the world position with up to two decimals,
            // as in Ball (1.5, 2, 0).
            sb.Append(new string(' ', 2 * depth)).Append(t.name)
              .AppendLine(string.Format(CultureInfo.InvariantCulture, " ({0:0.##}, {1:0.##}, {2:0.##})", p.x, p.y, p.z));
            for (int i = 0; i < t.childCount; i++) Add(t.GetChild(i), depth + 1);
        }
        if (root != null) Add(root, 0);
        else foreach (GameObject go in EngineLoop.Roots) Add(go.transform, 0);
        return sb.ToString();
    }
}
