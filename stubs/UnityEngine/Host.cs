// Stand-in for the Unity engine's player loop: runs frames (Start, Update, coroutines, Invoke,
// LateUpdate, end of frame, Destroy), creates objects and clones, fills a component's empty
// serialized engine fields with blank placeholders as a scene would, and delivers a person's input
// (click, drag, key, window size) and prints what the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Drives a whole scene from static state shared by every method: the root objects, the
    /// awakened behaviours, and the queues of invokes, coroutines and pending destroys. Activating
    /// or cloning an object awakens its behaviours, which fills empty serialized fields, then calls
    /// Awake and then OnEnable. Each RunFrame advances time and then runs, in order: Start, Update,
    /// the FrameUpdate hook, due invokes, ready coroutines, LateUpdate, OnGUI, end-of-frame
    /// coroutines, queued destroys, the end of input, and any requested scene reload. Clone first
    /// copies the object tree and then its fields, so references into the copy point at the copy.
    /// The input helpers find objects by path or text, bubble up to a handler, and send pointer
    /// events with frames run between the drag steps. Reset clears all of this shared state before
    /// a fresh scene.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// Every frame advances time by exactly this amount. Unity's frame time instead varies with
        /// the real frame rate.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>How far the pointer moves sideways when a drag starts.</summary>
        public const float DragStep = 100f;

        /// <summary>How long a finger's drag rests between its steps, while frames run.</summary>
        public const float DragStepTime = 0.1f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        internal static bool reloadRequested;

        /// <summary>Builds the scene; the start program sets it, and a scene load calls it.</summary>
        public static System.Action SceneLoader;

        /// <summary>Plugins that tick once a frame (GoKit's tweens) hook in here.</summary>
        public static event Action FrameUpdate;

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public Action action;
            public float due, repeat;
        }

        /// <summary>Empties the scene and resets time, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var g in roots.ToList()) DestroyNow(g);
            roots.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            coroutines.Clear();
            behaviours.Clear();
            global::Go.Reset();
            Time.Reset();
            Input.Reset();
            Application.isQuitting = false;
            Screen.SetSize(1920, 1080);
        }

        public static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                if (g.destroyed) continue;
                yield return g;
                for (int i = g.transform.children.Count - 1; i >= 0; i--) stack.Push(g.transform.children[i].gameObject);
            }
        }

        // ---------- lifecycle ----------

        private static void Call(Component c, string method, object[] args = null)
        {
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null,
                    args == null ? Type.EmptyTypes : args.Select(a => a == null ? typeof(object) : a.GetType()).ToArray(), null);
                if (m == null && args != null)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                if (m == null) continue;
                try
                {
                    var r = m.Invoke(c, args);
                    if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
                }
                catch (TargetInvocationException ex)
                {
                    Debug.LogException(ex.InnerException);
                }
                return;
            }
        }

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || b.awoken || c.destroyed) return;
            b.awoken = true;
            FillPlaceholders(c);
            if (b is MonoBehaviour mb) behaviours.Add(mb);
            Call(c, "Awake");
            if (b.enabledValue && c.gameObject.activeInHierarchy && !c.destroyed) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            if (b.onEnabledCalled) return;
            b.onEnabledCalled = true;
            Call(b, "OnEnable");
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.onEnabledCalled) return;
            b.onEnabledCalled = false;
            coroutines.RemoveAll(c => c.owner == b);
            Call(b, "OnDisable");
        }

        internal static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToList())
            {
                if (c is Behaviour b && !b.awoken) Awaken(b);
                else if (c is Behaviour e && e.enabledValue) Enable(e);
            }
            foreach (var child in g.transform.children.ToList()) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.OfType<Behaviour>().ToList()) Disable(c);
            foreach (var child in g.transform.children.ToList()) Deactivate(child.gameObject);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in g.components.ToList()) DestroyNow(c);
                if (g.transform.parentValue != null) g.transform.parentValue.children.Remove(g.transform);
                else roots.Remove(g);
                g.destroyed = true;
            }
            else if (obj is Component c)
            {
                // A Transform whose object still exists is left as it is, with no message. Unity
                // also refuses to destroy a Transform on its own, but it logs an error.
                if (c is Transform && !c.gameObject.destroyed) return;
                if (c is Behaviour b)
                {
                    if (b.onEnabledCalled) Disable(b);
                    if (b.awoken) Call(c, "OnDestroy");
                    behaviours.Remove(b as MonoBehaviour);
                }
                invokes.RemoveAll(i => i.owner == c);
                coroutines.RemoveAll(r => r.owner == c);
                c.destroyed = true;
                if (!(c is Transform)) c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        /// <summary>
        /// A scene holds an object for every engine-typed serialized field; a field the scene code
        /// left empty gets a blank one, made a child of the component's object.
        /// </summary>
        internal static void FillPlaceholders(Component c)
        {
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Host).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsInitOnly || f.GetValue(c) != null || f.FieldType.Assembly != typeof(Host).Assembly) continue;
                    if (f.FieldType == typeof(AnimationCurve) || f.FieldType == typeof(Gradient))
                    {
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
                        continue;
                    }
                    var placeholder = Placeholder(f.FieldType, f.Name, c.transform);
                    if (placeholder != null) f.SetValue(c, placeholder);
                }
            }
        }

        private static object Placeholder(Type type, string name, Transform parent)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                var g = new GameObject(name) { placeholder = true };
                g.transform.SetParent(parent, false);
                if (type == typeof(GameObject)) return g;
                if (typeof(Transform).IsAssignableFrom(type)) return g.transform;
                return g.AddComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var o = (Object)Activator.CreateInstance(type);
                o.name = name;
                return o;
            }
            return null;
        }

        // ---------- Instantiate ----------

        /// <summary>A prefab: an object outside the scene that stays asleep and is only cloned.</summary>
        public static GameObject Prefab(string name)
        {
            var g = new GameObject(name) { prefab = true };
            roots.Remove(g);
            return g;
        }

        internal static Object Clone(Object original, Transform parent)
        {
            var source = original is Component oc ? oc.gameObject : original as GameObject;
            // Anything that is neither a GameObject nor a Component is returned as the same
            // object. Unity's Instantiate makes a new copy of such an object, for example a
            // ScriptableObject.
            if (source == null) return original;
            var map = new Dictionary<object, object>();
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            clone.transform.SetParent(parent, false);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
            }
            if (clone.activeInHierarchy) Activate(clone);
            return original is Component c ? (Object)map[c] : clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var g = new GameObject(source.name) { placeholder = source.placeholder, tag = source.tag, layer = source.layer };
            g.activeSelfValue = false;
            map[source] = g;
            map[source.transform] = g.transform;
            var st = (RectTransform)source.transform;
            var gt = (RectTransform)g.transform;
            gt.localPosition = st.localPosition; gt.localRotation = st.localRotation; gt.localScale = st.localScale;
            gt.anchorMin = st.anchorMin; gt.anchorMax = st.anchorMax; gt.sizeDelta = st.sizeDelta; gt.pivot = st.pivot;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectValue = g;
                if (c is Behaviour b) ((Behaviour)copy).enabledValue = b.enabledValue;
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children.ToList())
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.SetParent(g.transform, false);
            }
            g.activeSelfValue = source.activeSelfValue;
            return g;
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic || f.GetCustomAttribute<SerializeField>() != null || t.Assembly == typeof(Host).Assembly;
                    if (!serialized || f.IsInitOnly || f.IsNotSerialized || f.Name.EndsWith("k__BackingField") && t.Assembly != typeof(Host).Assembly) continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
            }
        }

        private static object CloneValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            // As the engine does with a prefab's listeners, one whose target is inside the copy calls the copy's.
            if (v is Delegate d) return d.Target is Object target && map.TryGetValue(target, out var t) ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : v;
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CloneValue(item, map));
                return copy;
            }
            if ((type.GetCustomAttribute<SerializableAttribute>() != null || v is Events.UnityEventBase) && !(v is IEnumerable))
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }

        // ---------- coroutines and Invoke ----------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var c in coroutines.Where(c => c.owner == owner && (routine == null || c.stack.Contains(routine)))) c.stopped = true;
        }

        private static void Step(Coroutine c)
        {
            while (c.stack.Count > 0 && !c.stopped)
            {
                var top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    c.stopped = true;
                    break;
                }
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waiting = y;
                if (y is WaitForSeconds w) c.wakeAt = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime wr) c.wakeAt = Time.realtimeSinceStartup + wr.seconds;
                return;
            }
            c.done = true;
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            var w = c.waiting;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= c.wakeAt - 1e-5f;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup >= c.wakeAt - 1e-5f;
            if (w is Coroutine other) return other.done || other.stopped;
            if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.stopped || c.owner == null) { c.done = true; continue; }
                // A coroutine whose owner is disabled is skipped here, not ended. Unity keeps
                // running a coroutine when its behaviour is disabled but its object is still
                // active.
                if (!c.owner.isActiveAndEnabled) continue;
                if (Ready(c, endOfFrame)) Step(c);
            }
            coroutines.RemoveAll(c => c.done || c.stopped);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + delay, repeat = repeat });
        }

        /// <summary>Runs an action after some seconds of game time, on the main loop.</summary>
        public static void After(float seconds, Action action)
        {
            invokes.Add(new Invocation { action = action, due = Time.time + seconds, repeat = -1f });
        }

        private static void RunInvokes()
        {
            foreach (var i in invokes.Where(i => Time.time >= i.due - 1e-5f).ToList())
            {
                if (i.owner != null && !i.owner.isActiveAndEnabled && i.action == null) continue;
                if (i.repeat > 0) i.due += i.repeat;
                else invokes.Remove(i);
                if (i.action != null)
                {
                    try { i.action(); }
                    catch (Exception ex) { Debug.LogException(ex); }
                }
                else if (i.owner != null) Call(i.owner, i.method);
            }
        }

        internal static void SendToAll(string method)
        {
            foreach (var b in behaviours.ToList()) Call(b, method);
        }

        internal static void SendMessage(GameObject g, string method, object value)
        {
            // An object with no component that defines the method is passed over silently. Unity's
            // SendMessage, by default, logs an error when nothing receives the message.
            foreach (var c in g.components.OfType<MonoBehaviour>().ToList())
                Call(c, method, value == null ? null : new[] { value });
        }

        // ---------- frames ----------

        /// <summary>Runs one frame of the player loop.</summary>
        public static void RunFrame()
        {
            Time.Advance(FrameTime);
            foreach (var b in behaviours.ToList())
            {
                if (!b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (var b in behaviours.ToList())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "Update");
            // As in the engine, an exception in an update is logged and the frame goes on.
            try { FrameUpdate?.Invoke(); }
            catch (Exception ex) { Debug.LogException(ex); }
            RunInvokes();
            RunCoroutines(false);
            foreach (var b in behaviours.ToList())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "LateUpdate");
            GUI.labels.Clear();
            // OnGUI runs once per frame here. Unity calls it several times a frame, once for each
            // GUI event, such as layout and repaint.
            foreach (var b in behaviours.ToList())
                if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "OnGUI");
            RunCoroutines(true);
            foreach (var o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();
            Input.EndFrame();
            if (reloadRequested && SceneLoader != null)
            {
                reloadRequested = false;
                SceneLoader();
            }
        }

        /// <summary>Runs frames for the given seconds of real time.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < frames; i++) RunFrame();
        }

        // ---------- input ----------

        /// <summary>Finds an object by name or by a path of names from a root, active ones first.</summary>
        public static GameObject FindByPath(string path, bool includeInactive)
        {
            // "Name#3" is the third of the objects so named, in the order the screen lists them.
            var hash = path.LastIndexOf('#');
            int nth;
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out nth))
                return AllObjects().Where(g => (includeInactive || g.activeInHierarchy) && Matches(g, path.Substring(0, hash).Trim('/').Split('/'))).Skip(nth - 1).FirstOrDefault();
            var parts = path.Trim('/').Split('/');
            var all = AllObjects().Where(g => includeInactive || g.activeInHierarchy).ToList();
            // A text is looked for first where the screen shows it, then anywhere.
            var texts = all.Where(g => g.components.OfType<Text>().Any(t => t.text == path)).ToList();
            return all.FirstOrDefault(g => Matches(g, parts))
                ?? texts.FirstOrDefault(g => { for (var t = g.transform; t != null; t = t.parent) if (!Shows(t.gameObject)) return false; return true; }) ?? texts.FirstOrDefault()
                ?? (includeInactive ? null : AllObjects().FirstOrDefault(g => Matches(g, parts)));
        }

        /// <summary>The object itself or the nearest one above it with a handler of the kind, as events bubble up.</summary>
        private static GameObject Handler<T>(GameObject g)
        {
            for (var t = g.transform; t != null; t = t.parent)
                if (t.GetComponent<T>() != null) return t.gameObject;
            return g;
        }

        /// <summary>Each part is a name, "*" for any, or a name@x,y at that place, as the screen print shows it.</summary>
        private static bool Matches(GameObject g, string[] parts)
        {
            var t = g.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || parts[i] != "*" && t.gameObject.name + Place(t.gameObject) != parts[i] && t.gameObject.name != parts[i]) return false;
                t = t.parent;
            }
            return true;
        }

        private static string Place(GameObject g)
        {
            var p = ((RectTransform)g.transform).anchoredPosition;
            return p == Vector2.zero ? "" : "@" + Math.Round(p.x) + "," + Math.Round(p.y);
        }

        /// <summary>The button whose click handler is Class.Method, as the scene wired it.</summary>
        public static Button FindButtonFor(string classAndMethod)
        {
            var parts = classAndMethod.Split('.');
            return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Button>()
                .FirstOrDefault(b => b.onClick.Handles(parts[0], parts.Length > 1 ? parts[1] : null));
        }

        /// <summary>True where no CanvasGroup above the object blocks raycasts.</summary>
        public static bool Clickable(GameObject g)
        {
            if (!g.activeInHierarchy) return false;
            for (var t = g.transform; t != null; t = t.parent)
            {
                var cg = t.GetComponent<CanvasGroup>();
                if (cg != null && (!cg.blocksRaycasts || !cg.interactable)) return false;
            }
            return true;
        }

        /// <summary>A tap on an object: its Button, Toggle or pointer handlers. False when it takes no clicks.</summary>
        public static bool Click(GameObject g)
        {
            if (g == null || !Clickable(g)) return false;
            if (g.GetComponent<Selectable>() == null && g.GetComponent<IPointerClickHandler>() == null)
                g = Handler<Selectable>(g) is GameObject s && s.GetComponent<Selectable>() != null ? s : Handler<IPointerClickHandler>(g);
            var data = new PointerEventData(EventSystem.current) { position = ScreenPoint(g), pointerPress = g, pointerEnter = g };
            data.pointerCurrentRaycast = new RaycastResult { gameObject = g };
            foreach (var h in g.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in g.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            var button = g.GetComponent<Button>();
            if (button != null && button.interactable) button.onClick.Invoke();
            var toggle = g.GetComponent<Toggle>();
            if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn;
            foreach (var h in g.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
            return true;
        }

        private static GameObject pointerOver;

        /// <summary>A drag from one object onto another: begin, drag, drop, end, as the event system sends them, with frames between.</summary>
        public static bool Drag(GameObject from, GameObject to)
        {
            if (from == null || !Clickable(from)) return false;
            from = Handler<IBeginDragHandler>(from);
            var start = ScreenPoint(from);
            Input.mousePosition = start;
            var data = new PointerEventData(EventSystem.current) { position = start, pointerDrag = from, pointerPress = from };
            data.pointerCurrentRaycast = new RaycastResult { gameObject = from };
            Send<IBeginDragHandler>(from, h => h.OnBeginDrag(data));
            // The pointer first moves a step toward the target (sideways where the target is on the
            // same spot, as a finger pulls a card out of a list), then onto the target.
            var end = to == null ? start : ScreenPoint(to);
            var step = (end - start).magnitude < 1f ? new Vector2(DragStep, 0) : (end - start) * (DragStep / (end - start).magnitude);
            foreach (var point in new[] { start + step, end })
            {
                Run(DragStepTime);
                Input.mousePosition = point;
                data.delta = point - data.position;
                data.position = point;
                data.pointerEnter = to;
                data.pointerCurrentRaycast = new RaycastResult { gameObject = to };
                Send<IDragHandler>(from, h => h.OnDrag(data));
                // The pointer leaves what it rested on since the last drop.
                var left = pointerOver == null || pointerOver == to ? null : Handler<IPointerExitHandler>(pointerOver);
                if (left != null) Send<IPointerExitHandler>(left, h => h.OnPointerExit(data));
                pointerOver = to;
            }
            Run(DragStepTime);
            if (to != null)
            {
                for (var t = to.transform; t != null; t = t.parent)
                {
                    var handlers = t.GetComponents<IDropHandler>();
                    if (handlers.Length == 0) continue;
                    Send<IDropHandler>(t.gameObject, h => h.OnDrop(data));
                    break;
                }
            }
            Send<IEndDragHandler>(from, h => h.OnEndDrag(data));
            return true;
        }

        /// <summary>As the engine's event system, a handler that throws is logged and the event goes on.</summary>
        private static void Send<T>(GameObject g, Action<T> call)
        {
            foreach (var h in g.GetComponents<T>())
            {
                try { call(h); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        public static Vector2 ScreenPoint(GameObject g)
        {
            var p = g.transform.position;
            return new Vector2(p.x, p.y);
        }

        public static void PressKey(KeyCode key) { Input.Press(key); }

        /// <summary>The app gains or loses focus, as when a person switches away from it.</summary>
        public static void Focus(bool focused)
        {
            foreach (var b in behaviours.ToList()) Call(b, "OnApplicationFocus", new object[] { focused });
        }

        public static void Resize(int width, int height) { Screen.SetSize(width, height); }

        // ---------- screen ----------

        /// <summary>What a person sees: the active, visible objects with their texts.</summary>
        public static string Screenshot()
        {
            var sb = new StringBuilder();
            foreach (var g in roots.ToList()) Print(g, 0, sb);
            foreach (var label in GUI.labels) sb.Append(label).Append('\n');
            return sb.ToString();
        }

        /// <summary>A layout inset from its parent's edges (smaller than the parent) shows its offsets.</summary>
        private static string Inset(GameObject g)
        {
            var r = (RectTransform)g.transform;
            if (r.sizeDelta.x >= 0 && r.sizeDelta.y >= 0) return "";
            return " offsets " + Math.Round(r.offsetMin.x) + "," + Math.Round(r.offsetMin.y) + " " + Math.Round(r.offsetMax.x) + "," + Math.Round(r.offsetMax.y);
        }

        private static bool Shows(GameObject g)
        {
            if (!g.activeInHierarchy) return false;
            var cg = g.GetComponent<CanvasGroup>();
            return cg == null || cg.alpha > 0.01f;
        }

        private static string Label(GameObject g)
        {
            var texts = g.components.OfType<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).Select(t => "\"" + t.text.Replace("\n", " ") + "\"");
            var inputs = g.components.OfType<InputField>().Select(i => "[" + i.text + "]");
            var toggles = g.components.OfType<Toggle>().Select(t => t.isOn ? "(on)" : "(off)");
            return string.Join(" ", texts.Concat(inputs).Concat(toggles));
        }

        private static bool HasContent(GameObject g)
        {
            if (!Shows(g)) return false;
            if (!g.placeholder || Label(g).Length > 0) return true;
            return g.transform.children.Any(c => HasContent(c.gameObject));
        }

        private static void Print(GameObject g, int depth, StringBuilder sb)
        {
            if (!HasContent(g)) return;
            var label = Label(g);
            var turn = Math.Round(g.transform.localEulerAngles.z) % 360;
            sb.Append(new string(' ', depth * 2)).Append(g.name).Append(Place(g)).Append(turn == 0 ? "" : " turned " + turn).Append(label.Length > 0 ? " " + label : "").Append(Inset(g)).Append('\n');
            foreach (var c in g.transform.children.ToList()) Print(c.gameObject, depth + 1, sb);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waiting;
        internal float wakeAt;
        internal bool done, stopped;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// This class derives from YieldInstruction here. Unity's version derives from
    /// CustomYieldInstruction, so there it is also an IEnumerator.
    /// </summary>
    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
