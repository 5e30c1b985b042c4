// Stand-in for the Unity player loop: frames, messages, coroutines, deferred destroy, Time and async operations.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> sRoots = new List<GameObject>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<Object> sDestroyQueue = new List<Object>();
        static readonly List<(int step, Action done)> sPending = new List<(int, Action)>();
        static readonly Dictionary<(Type, string, Type, bool), MethodInfo> sMessages = new Dictionary<(Type, string, Type, bool), MethodInfo>();
        static string sPersistentDataPath;
        /// <summary>Counts Step calls; a coroutine never resumes in the step it yielded in.</summary>
        internal static int sStep;

        public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string persistentDataPath
        {
            get
            {
                if (sPersistentDataPath == null)
                {
                    // Taken from an environment variable when it is set, else from a
                    // PersistentData folder beside the program, unlike Unity's read-only
                    // per-platform folder; here the setter also creates the folder.
                    string env = Environment.GetEnvironmentVariable("RALDADOR_DATA");
                    persistentDataPath = string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "PersistentData") : env;
                }
                return sPersistentDataPath;
            }
            set
            {
                sPersistentDataPath = value;
                Directory.CreateDirectory(value);
                PlayerPrefs.Drop();
            }
        }
        public static event Action<float> onTweenStep;
        public static event Action onReset;
        public static bool quitRequested;

        /// <summary>One frame: time, Start, Update, coroutines, tweens, LateUpdate, destroys, frameCount++.</summary>
        public static void Step(float deltaTime)
        {
            // Unlike Unity's player loop, a step here sends no FixedUpdate and runs no physics.
            Time.Advance(deltaTime);
            sStep++;
            foreach (var p in sPending.Where(p => p.step < sStep).ToList())
            {
                sPending.Remove(p);
                Guard(p.done);
            }
            var all = Behaviours();
            foreach (var b in all)
            {
                if (b.mRunning && !b.mStarted && !b.mDestroyed)
                {
                    b.mStarted = true;
                    if (Send(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                }
            }
            foreach (var b in all) if (b.mRunning && b.mStarted && !b.mDestroyed) Send(b, "Update");
            foreach (var co in sCoroutines.ToArray())
            {
                if (co.mDone) continue;
                var owner = co.mOwner;
                if (owner == null || !owner.mGameObject.activeInHierarchy) co.mDone = true;
                else if (co.mFrame != sStep && co.Ready) Advance(co);
            }
            sCoroutines.RemoveAll(c => c.mDone);
            Guard(() => onTweenStep?.Invoke(Time.deltaTime));
            foreach (var b in Behaviours()) if (b.mRunning && b.mStarted && !b.mDestroyed) Send(b, "LateUpdate");
            while (sDestroyQueue.Count > 0)
            {
                var due = sDestroyQueue.ToArray();
                sDestroyQueue.Clear();
                foreach (var o in due) DestroyNow(o);
            }
            Time.frameCount++;
        }

        public static void SendApplicationPause(bool pause)
        {
            foreach (var b in Behaviours()) if (b.mAwoken) Send(b, "OnApplicationPause", pause);
        }

        public static void SendApplicationQuit()
        {
            foreach (var b in Behaviours()) if (b.mAwoken) Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Destroys the whole scene at once and puts the engine's static state back to its start.</summary>
        public static void Reset()
        {
            foreach (var go in sRoots.ToArray()) DestroyNow(go);
            sRoots.Clear();
            sCoroutines.Clear();
            sDestroyQueue.Clear();
            sPending.Clear();
            Time.Reset();
            PlayerPrefs.Drop();
            Resources.Drop();
            quitRequested = false;
            onReset?.Invoke();
        }

        public static List<GameObject> GetRootObjects() => sRoots.ToList();

        /// <summary>Every object of the scene, depth first in sibling order, inactive ones included.</summary>
        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                list.Add(t.mGameObject);
                foreach (var c in t.mChildren) Walk(c);
            }
            foreach (var go in sRoots) Walk(go.mTransform);
            return list;
        }

        static List<MonoBehaviour> Behaviours() => SceneObjects().SelectMany(go => go.mComponents.OfType<MonoBehaviour>()).ToList();

        /// <summary>The first method of that name from the most-derived type up that takes nothing or one parameter the
        /// argument fits. A lifecycle message without argument takes only a parameterless method; SendMessage with
        /// null also takes one with a reference-type parameter.</summary>
        internal static MethodInfo FindMessage(Type type, string name, object arg, bool sendMessage = false)
        {
            Type argType = arg?.GetType();
            var key = (type, name, argType, sendMessage);
            if (sMessages.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && (argType == null ? sendMessage && !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsAssignableFrom(argType)))
                    {
                        found = m;
                        break;
                    }
                    if (ps.Length == 0) found ??= m;
                }
            }
            return sMessages[key] = found;
        }

        /// <summary>Sends a message by name; an exception inside it is logged and the caller goes on.</summary>
        internal static object Send(MonoBehaviour b, string name, object arg = null)
        {
            var m = FindMessage(b.GetType(), name, arg);
            return m == null ? null : Invoke(b, m, m.GetParameters().Length == 0 ? null : new[] { arg });
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Runs a coroutine up to its next yield and notes what it waits for.</summary>
        internal static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.mRoutine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.mDone)
            {
                co.mDone = true;
                foreach (var parent in sCoroutines.Where(p => p.mWait == co && !p.mDone).ToList()) Advance(parent);
                return;
            }
            object y = co.mRoutine.Current;
            if (y is IEnumerator sub) y = co.mOwner.StartCoroutine(sub);
            co.mWait = y;
            co.mFrame = sStep;
            if (!sCoroutines.Contains(co)) sCoroutines.Add(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in sCoroutines)
                if (co.mOwner == owner) co.mDone = true;
        }

        internal static void CompleteNextFrame(Action done) => sPending.Add((sStep, done));

        internal static void QueueDestroy(Object obj)
        {
            if (obj != null) sDestroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.mDestroyed) return;
            if (obj is GameObject go)
            {
                if (go.mDying) return;
                var parent = go.mTransform.mParent;
                Teardown(go);
                if (parent != null) parent.mChildren.Remove(go.mTransform);
                else sRoots.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.mGameObject.mComponents.Remove(c);
            }
            else if (!(obj is Transform))
            {
                obj.mDestroyed = true;
            }
        }

        static void Teardown(GameObject go)
        {
            go.mDying = true;
            foreach (var c in go.mComponents.ToArray()) DestroyComponent(c);
            foreach (var t in go.mTransform.mChildren.ToArray()) Teardown(t.mGameObject);
            go.mDestroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b && !b.mDestroyed)
            {
                if (b.mRunning)
                {
                    b.mRunning = false;
                    Send(b, "OnDisable");
                }
                StopCoroutines(b);
                if (b.mAwoken) Send(b, "OnDestroy");
            }
            c.mDestroyed = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;

        internal static void Advance(float dt)
        {
            // deltaTime is dt times timeScale with no upper cap, unlike Unity, which clamps it by
            // Time.maximumDeltaTime; realtimeSinceStartup only sums the unscaled step lengths,
            // where Unity's follows the wall clock.
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            deltaTime = time = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal object mWait;
        internal int mFrame;
        internal bool mDone;

        internal Coroutine() { }

        internal bool Ready => mWait switch
        {
            Coroutine c => c.mDone,
            AsyncOperation op => op.isDone,
            _ => true,
        };
    }

    public class AsyncOperation
    {
        Action<AsyncOperation> mCompleted;

        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        /// <summary>Raised when the operation ends; a handler added after that runs at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else mCompleted += value; }
            remove { mCompleted -= value; }
        }

        internal void Complete()
        {
            progress = 1;
            isDone = true;
            mCompleted?.Invoke(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object mAsset;
        public Object asset => mAsset;
    }
}
