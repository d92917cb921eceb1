/*
 * Stand-in for the Unity engine: the frame loop that a Unity player runs, in Unity's order. A frame
 * loads a scene that was asked for, advances time, starts new scripts, sends mouse events to what
 * the camera's ray hits, updates scripts, resumes coroutines, draws GUI labels, resumes
 * end-of-frame coroutines and destroys what was marked. A script's exception is logged and the
 * frame goes on. The host (stubs/UnityPlayer) builds scenes, registers prefabs and feeds input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool done;
    }

    public static class Engine
    {
        /// <summary>
        /// Every frame advances game time by this fixed sixtieth of a second times Time.timeScale,
        /// and real time by the sixtieth alone, unlike Unity, where both follow the wall clock.
        /// </summary>
        public const float FrameStep = 1f / 60f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<string> guiLabels = new List<string>();
        internal static string activeScene = "", pendingScene;
        internal static bool quitRequested;
        static bool loading;
        static int frameCount;
        static GameObject mouseTarget;

        /// <summary>Where Debug.Log and logged exceptions go.</summary>
        public static Action<string> LogHandler = Console.WriteLine;

        public static IReadOnlyList<GameObject> LiveObjects { get { return objects; } }
        public static IReadOnlyList<string> GuiLabels { get { return guiLabels; } }
        public static string ActiveScene { get { return activeScene; } }
        public static bool QuitRequested { get { return quitRequested; } }

        /// <summary>Drops every object and starts afresh: screen size, PlayerPrefs file, random seed.</summary>
        public static void Reset(string prefsFile, int screenWidth, int screenHeight, int seed)
        {
            foreach (GameObject go in objects.ToList())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            toStart.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            scenes.Clear();
            Resources.assets.Clear();
            guiLabels.Clear();
            activeScene = "";
            pendingScene = null;
            quitRequested = false;
            frameCount = 0;
            mouseTarget = null;
            Time.timeScale = 1f;
            Time.time = Time.realtimeSinceStartup = Time.deltaTime = 0f;
            Input.keysDown.Clear();
            Input.mouseHeld = Input.mouseDown = Input.mouseUp = false;
            Input.deviceOrientation = DeviceOrientation.Portrait;
            Screen.Reset(screenWidth, screenHeight);
            PlayerPrefs.Use(prefsFile);
            Random.InitState(seed);
        }

        public static void AddScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Takes the object out of the scene as an asset that Resources.Load hands out.</summary>
        public static void AddPrefab(string path, GameObject prefab)
        {
            foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.isAsset = true;
                objects.Remove(t.gameObject);
            }
            prefab.activeSelfValue = true;
            Resources.assets[path] = prefab;
        }

        public static void LoadScene(string name) { pendingScene = name; }

        public static void SetMouse(Vector3 screenPosition, bool pressed)
        {
            Input.mousePosition = screenPosition;
            if (pressed && !Input.mouseHeld) Input.mouseDown = true;
            if (!pressed && Input.mouseHeld) Input.mouseUp = true;
            Input.mouseHeld = pressed;
        }

        public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }

        public static void SetDeviceOrientation(DeviceOrientation orientation) { Input.deviceOrientation = orientation; }

        public static void Frame()
        {
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }
            frameCount++;
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameStep;

            for (MonoBehaviour mb; (mb = toStart.FirstOrDefault(Ready)) != null; )
            {
                toStart.Remove(mb);
                mb.started = true;
                Call(mb, "Start");
            }
            SendMouseEvents();
            // Only Start, Update and OnGUI run in a frame; LateUpdate and FixedUpdate are never
            // called here, unlike Unity.
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Ready(mb)) Call(mb, "Update");
            ResumeCoroutines(false);
            guiLabels.Clear();
            // OnGUI is called once per frame in this stub, while Unity calls it once for each GUI
            // event, at least a layout pass and a repaint pass.
            foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Ready(mb)) Call(mb, "OnGUI");
            ResumeCoroutines(true);
            while (toDestroy.Count > 0)
            {
                Object obj = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (obj is GameObject go) DestroyNow(go);
                else if (obj is Component c && !c.destroyed) DestroyComponent(c);
            }
            Input.keysDown.Clear();
            Input.mouseDown = Input.mouseUp = false;
        }

        public static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            MethodBase site = e.TargetSite;
            Log(e.GetType().Name + ": " + e.Message + (site == null ? "" : " (in " + site.DeclaringType?.Name + "." + site.Name + ")"));
        }

        internal static void Log(string message) { LogHandler?.Invoke(message); }

        static bool Ready(MonoBehaviour mb) { return !mb.IsGone && mb.enabled && mb.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        static void LoadNow(string name)
        {
            foreach (GameObject go in objects.ToList())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            mouseTarget = null;
            activeScene = name;
            loading = true;
            try { scenes[name](); }
            finally { loading = false; }
            foreach (MonoBehaviour mb in Behaviours()) TryAwake(mb);
        }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) TryAwake(mb);
        }

        internal static void ActivationChanged(GameObject go)
        {
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (mb.gameObject.activeInHierarchy) TryAwake(mb);
                else StopCoroutines(mb, null);
            }
        }

        static void TryAwake(MonoBehaviour mb)
        {
            if (mb.awoken || loading || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) return;
            mb.awoken = true;
            toStart.Add(mb);
            // OnEnable and OnDisable are never called by this stub, unlike Unity, which calls
            // OnEnable right after Awake.
            Call(mb, "Awake");
        }

        static MethodInfo Find(Type type, string name)
        {
            var key = (type, name);
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = method;
            }
            return method;
        }

        static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo method = Find(mb.GetType(), name);
            if (method == null) return;
            // A Start written as an IEnumerator is invoked here but its enumerator is dropped, so
            // its body never runs, unlike Unity, which runs such a Start as a coroutine.
            try { method.Invoke(mb, null); }
            catch (Exception e) { LogException(e); }
        }

        static void SendMouseEvents()
        {
            // Only OnMouseDown, OnMouseDrag and OnMouseUp are sent; Unity also sends OnMouseEnter,
            // OnMouseOver, OnMouseExit and OnMouseUpAsButton.
            if (Input.mouseDown)
            {
                RaycastHit hit;
                Camera cam = Camera.main;
                mouseTarget = cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity)
                    ? hit.collider.gameObject : null;
                Send(mouseTarget, "OnMouseDown");
            }
            else if (Input.mouseHeld)
                Send(mouseTarget, "OnMouseDrag");
            if (Input.mouseUp && mouseTarget != null)
            {
                GameObject target = mouseTarget;
                mouseTarget = null;
                Send(target, "OnMouseUp");
            }
        }

        static void Send(GameObject go, string message)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) Call(mb, message);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && (methodName == null || c.methodName == methodName)).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        /// <summary>Runs the coroutine to its next yield; a yielded IEnumerator runs nested to its end first.</summary>
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    LogException(e);
                    co.stack.Clear();
                    more = false;
                }
                if (co.done) return;
                if (!more)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    coroutines.Remove(co);
                    return;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = top.Current;
                co.yieldFrame = frameCount;
                var seconds = co.wait as WaitForSeconds;
                co.resumeAt = seconds == null ? 0f : Time.time + seconds.seconds;
                return;
            }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || (co.wait is WaitForEndOfFrame) != endOfFrame) continue;
                // A yielded Coroutine, like any value other than WaitForSeconds and
                // WaitForEndOfFrame, only delays the resume to the next frame, unlike Unity, which
                // waits for that coroutine to finish.
                if (!endOfFrame && (co.yieldFrame == frameCount || (co.wait is WaitForSeconds && Time.time < co.resumeAt)))
                    continue;
                Step(co);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null && !toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb, null);
                toStart.Remove(mb);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            // Scripts go first, so their OnDestroy still finds the object's renderer and the like.
            foreach (Component c in go.components.OrderBy(c => c is MonoBehaviour ? 0 : 1).ToList()) DestroyComponent(c);
            go.destroyed = true;
            objects.Remove(go);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
        }

        internal static Object Instantiate(Object original)
        {
            var map = new Dictionary<Object, Object>();
            // The original is cast to GameObject, so passing a component throws here, unlike
            // Unity, whose Instantiate also clones a component with its object and returns the
            // clone's component.
            GameObject copy = CloneTree((GameObject)original, null, map);
            copy.name = original.name + "(Clone)";
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
            ActivationChanged(copy);
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeSelfValue = source.activeSelfValue;
            if (parent != null) go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)c.CloneMembers();
                copy.gameObject = go;
                if (copy is MonoBehaviour mb) mb.awoken = mb.started = false;
                if (copy is Renderer r) r.CopyMaterial();
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }
    }
}
