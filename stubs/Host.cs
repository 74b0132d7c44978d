// Stand-in for the Unity engine (UnityEngine): the engine's loop and the host's calls. Scenes are
// code registered under a name; a frame runs Start, physics, Update, Invoke, coroutines, animation
// events, destroys, OnGUI and a pending scene switch. The host registers scene builders, makes
// assets, steps frames, queues touches, taps and keys, reads the screen (what OnGUI drew last
// frame), sets animation events, seeds Random and sets the phone's installed packages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct ScreenItem
    {
        public string kind, style, text;
        public Rect rect;
        public override string ToString() => $"{kind} {style} \"{text}\" {rect}";
    }

    public static class Host
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double at;
            public float rate;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static double time, realtime, levelTime;
        internal static string sceneName = "";
        internal static AsyncOperation loading;
        internal static List<ScreenItem> drawing = new List<ScreenItem>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static List<(double at, Object obj)> destroys = new List<(double, Object)>();
        static List<(double at, GameObject target, string method)> animationEvents = new List<(double, GameObject, string)>();
        static string pendingScene;
        static bool holding;
        static int frame;
        const double Epsilon = 1e-5;

        /// <summary>What OnGUI drew in the last frame.</summary>
        public static List<ScreenItem> screen = new List<ScreenItem>();
        /// <summary>Set by Application.Quit; the host stops its frame loop.</summary>
        public static bool quit;
        /// <summary>The package names the phone stand-in reports as installed.</summary>
        public static List<string> installedPackages = new List<string>();

        public static void AddScene(string name, Action builder) => scenes[name] = builder;

        /// <summary>Takes a built object out of the scene as a prefab, loadable under path if given.</summary>
        public static T MakeAsset<T>(T obj, string path = null) where T : Object
        {
            GameObject root = obj as GameObject ?? (obj as Component).gameObject;
            foreach (GameObject g in root.Tree().ToList())
            {
                g.asset = true;
                objects.Remove(g);
            }
            if (path != null) assets[path] = obj;
            return obj;
        }

        internal static Object Asset(string path) => assets.TryGetValue(path, out Object o) ? o : null;

        /// <summary>Loads a scene at once, as the engine does when the game starts.</summary>
        public static void Load(string name)
        {
            if (!Exists(name)) return;
            ClearScene();
            sceneName = name;
            levelTime = 0;
            holding = true;
            try { scenes[name](); } finally { holding = false; }
            foreach (GameObject g in objects.ToList())
                if (g.activeInHierarchy)
                    foreach (Component c in g.components.ToList()) Wake(c);
        }

        internal static bool Exists(string name)
        {
            if (scenes.ContainsKey(name)) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered.");
            return false;
        }

        static void ClearScene()
        {
            foreach (GameObject g in objects.ToList()) Kill(g);
            invokes.Clear(); coroutines.Clear(); destroys.Clear(); animationEvents.Clear(); Physics.touching.Clear();
        }

        internal static void RequestScene(string name) { if (Exists(name)) pendingScene = name; }

        /// <summary>Clears the world, time, input and saved settings; registered scenes stay.</summary>
        public static void Reset()
        {
            ClearScene();
            time = realtime = levelTime = 0;
            sceneName = "";
            pendingScene = null;
            loading = null;
            quit = false;
            Time.timeScale = 1;
            AudioListener.volume = 1;
            QualitySettings.level = 0;
            PlayerPrefs.values.Clear();
            installedPackages.Clear();
            Input.Clear();
            screen = new List<ScreenItem>();
            Random.InitState(0);
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !quit; i++) Frame();
        }

        public static void Run(float seconds) => Step((int)Math.Round(seconds / 0.02f));

        public static void Touch(Vector2 position, TouchPhase phase, int finger = 0) => Input.Queue(new Touch { position = position, phase = phase, fingerId = finger }, 0);

        public static void Key(KeyCode key) => Input.keysQueued.Add(key);

        /// <summary>A touch that begins in the next frame and ends in the one after.</summary>
        public static void Tap(Vector2 position)
        {
            Input.Queue(new Touch { position = position, phase = TouchPhase.Began, fingerId = 9 }, 0);
            Input.Queue(new Touch { position = position, phase = TouchPhase.Ended, fingerId = 9 }, 1);
        }

        /// <summary>Taps the centre of the item last drawn with the style; false when none was drawn.</summary>
        public static bool Tap(string style)
        {
            if (!screen.Exists(i => i.style == style)) return false;
            Vector2 c = screen.Last(i => i.style == style).rect.center;
            Tap(new Vector2(c.x, Screen.height - c.y));
            return true;
        }

        /// <summary>
        /// An animation event: when param turns true or is triggered (or, for a null param, when the
        /// Animator is enabled), method is sent to the Animator's object after delay seconds.
        /// </summary>
        public static void OnAnimation(Animator animator, string param, string method, float delay) => animator.events.Add((param, method, delay));

        internal static void AnimationEvent(Animator animator, string param)
        {
            foreach (var e in animator.events.Where(e => e.param == param))
                animationEvents.Add((time + e.delay, animator.gameObject, e.method));
        }

        static void Frame()
        {
            frame++;
            // Each frame is a fixed 0.02 seconds of scaled game time and 0.02 seconds of real
            // time, unlike Unity, where both follow the real length of the frame.
            Time.deltaTime = 0.02f * Time.timeScale;
            time += Time.deltaTime;
            levelTime += Time.deltaTime;
            realtime += 0.02f;
            Input.BeginFrame();

            foreach (MonoBehaviour b in Live().Where(b => !b.started))
                if (Alive(b)) { b.started = true; Send(b, "Start"); }
            // Physics moves once a frame by deltaTime, unlike Unity, which runs fixed steps of
            // their own length, none or several in a frame.
            Physics.Step(Time.deltaTime);
            foreach (MonoBehaviour b in Live().Where(b => b.started))
                if (Alive(b)) Send(b, "Update");

            foreach (Invocation i in invokes.Where(i => i.at <= time + Epsilon).OrderBy(i => i.at).ToList())
            {
                if (!invokes.Contains(i)) continue;
                if (i.rate >= 0) i.at += i.rate; else invokes.Remove(i);
                if (!i.owner.destroyed) Send(i.owner, i.method);
            }
            foreach (Coroutine co in coroutines.ToList())
                if (co.frame < frame && (co.realtime ? realtime : time) + Epsilon >= co.resumeAt) Advance(co);
            foreach (var e in animationEvents.Where(e => e.at <= time + Epsilon).ToList())
            {
                animationEvents.Remove(e);
                // These events come from OnAnimation delays counted from when the parameter was
                // set, not from events placed in animation clips as in Unity.
                if (e.target && e.target.activeInHierarchy) e.target.SendMessage(e.method);
            }

            foreach (var d in destroys.Where(d => d.at <= time + Epsilon).ToList())
            {
                destroys.Remove(d);
                Kill(d.obj);
            }

            drawing = new List<ScreenItem>();
            foreach (MonoBehaviour b in Live())
                if (Alive(b)) { GUILayout.BeginFrame(); Send(b, "OnGUI"); }
            screen = drawing;

            if (loading != null)
            {
                // Progress climbs to 0.3, 0.6 and then 0.9 over three frames whatever the scene,
                // whereas Unity's follows the actual load.
                if (loading.progress < 0.9f) loading.progress = loading.progress < 0.5f ? loading.progress + 0.3f : 0.9f;
                else if (loading.allowSceneActivation)
                {
                    AsyncOperation op = loading;
                    loading = null;
                    Load(op.scene);
                    op.progress = 1;
                    op.isDone = true;
                }
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Load(name);
            }
            Input.EndFrame();
        }

        static List<MonoBehaviour> Live() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.on).ToList();
        static bool Alive(MonoBehaviour b) => !b.destroyed && b.on && b.gameObject.activeInHierarchy;

        /// <summary>Sends a message: a method found by name on the type or its base types, any access.</summary>
        internal static void Send(MonoBehaviour b, string method, object arg = null)
        {
            for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                if (m == null) continue;
                try { m.Invoke(b, arg == null ? null : new[] { arg }); }
                catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
                return;
            }
        }

        internal static void Wake(Component c)
        {
            if (c is Behaviour b && b.on) Enable(b, true);
            else if (c is MonoBehaviour m && !holding && !c.gameObject.asset && !m.awoken) { m.awoken = true; Send(m, "Awake"); }
        }

        internal static void Enable(Behaviour b, bool on)
        {
            if (holding || b.gameObject.asset) return;
            if (b is MonoBehaviour m)
            {
                if (on && !m.awoken) { m.awoken = true; Send(m, "Awake"); }
                if (!m.destroyed) Send(m, on ? "OnEnable" : "OnDisable");
            }
            else if (on && b is Animator a) AnimationEvent(a, null);
        }

        internal static void Activate(GameObject g, bool on)
        {
            foreach (GameObject d in g.Tree().ToList())
            {
                if (on && d.activeInHierarchy) foreach (Component c in d.components.ToList()) Wake(c);
                if (on) continue;
                StopCoroutines(b => b.gameObject == d);
                foreach (Behaviour b in d.components.OfType<MonoBehaviour>().Where(b => b.on).ToList()) Enable(b, false);
            }
        }

        /// <summary>Unity's default for serialized fields: no null string, array or list.</summary>
        internal static void Serialized(Component c)
        {
            // Only public fields get these defaults; Unity also fills private fields marked
            // SerializeField.
            if (!(c is MonoBehaviour) || c.GetType().Assembly == typeof(Host).Assembly) return;
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Func<MonoBehaviour, bool> owner)
        {
            foreach (Coroutine co in coroutines.Where(co => owner(co.owner)).ToList()) { co.stopped = true; coroutines.Remove(co); }
        }

        static void Advance(Coroutine co)
        {
            bool more;
            if (co.stopped || co.owner.destroyed) more = false;
            else try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more || co.stopped)
            {
                co.stopped = true;
                coroutines.Remove(co);
                return;
            }
            co.frame = frame;
            co.realtime = co.routine.Current is WaitForSecondsRealtime;
            // Any other yielded value resumes next frame, so yielding a nested routine or
            // Coroutine does not wait for it to finish as Unity does.
            co.resumeAt = co.routine.Current is WaitForSeconds w ? time + w.seconds
                : co.routine.Current is WaitForSecondsRealtime r ? realtime + r.seconds : 0;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) destroys.Add((time + t, obj));
        }

        /// <summary>
        /// Objects are marked destroyed without OnDisable or OnDestroy, which Unity sends to the
        /// scripts of a destroyed object.
        /// </summary>
        static void Kill(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                g.transform.parent?.children.Remove(g.transform);
                foreach (GameObject d in g.Tree().ToList())
                {
                    foreach (Component c in d.components) c.destroyed = true;
                    d.destroyed = true;
                    objects.Remove(d);
                }
            }
            else
            {
                ((Component)obj).gameObject.components.Remove((Component)obj);
                obj.destroyed = true;
            }
            invokes.RemoveAll(i => i.owner.destroyed);
            coroutines.RemoveAll(co => co.owner.destroyed);
        }

        internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Clone(source, null, map);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            if (copy.activeInHierarchy) Activate(copy, true);
            return map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.SetParent(parent);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = go;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children.ToList()) Clone(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || t.Assembly == typeof(Host).Assembly))
                        f.SetValue(copy, Remap(f.GetValue(source), map));
            if (source is Behaviour b) ((Behaviour)copy).on = b.on;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (value is Array a)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in list) n.Add(Remap(e, map));
                return n;
            }
            return value;
        }
    }
}
