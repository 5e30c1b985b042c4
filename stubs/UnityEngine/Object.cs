// Stand-in for Unity's Object, GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject: the scene and its lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int sNextId;
        internal int mId = ++sNextId;
        internal bool mDestroyed;
        string mName = "";

        public virtual string name { get => mName; set => mName = value; }
        public int GetInstanceID() => mId;
        public override string ToString() => $"{name} ({GetType().FullName})";
        static bool IsNull(Object o) => o is null || o.mDestroyed;
        /// <summary>A destroyed object equals null, and otherwise only itself.</summary>
        public static bool operator ==(Object a, Object b) => a is null || b is null ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o is null && IsNull(this);
        public override int GetHashCode() => mId;

        public static Object Instantiate(Object original) => Cloner.Clone(original, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj);
        public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);
        /// <summary>
        /// Does nothing in this stub, while Unity keeps the target alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
        /// <summary>The first object or component of that type on an active object of the scene.</summary>
        public static Object FindObjectOfType(Type type) => EngineLoop.SceneObjects().Where(go => go.activeInHierarchy)
            .SelectMany(go => ((IEnumerable<Object>)go.mComponents).Prepend(go)).FirstOrDefault(o => type.IsInstanceOfType(o) && !o.mDestroyed);
        internal Object MemberwiseCopy() { var o = (Object)MemberwiseClone(); o.mId = ++sNextId; return o; }
    }

    public sealed class GameObject : Object
    {
        /// <summary>Set while the prefab reader or Instantiate builds objects that must stay out of the scene.</summary>
        [ThreadStatic] internal static bool sBuildingAsset;
        internal bool mAsset, mDying;
        internal bool mActiveSelf = true;
        internal readonly List<Component> mComponents = new List<Component>();
        internal Transform mTransform;

        public GameObject(string name)
        {
            this.name = name;
            mAsset = sBuildingAsset;
            mTransform = new Transform { mGameObject = this };
            mComponents.Add(mTransform);
            if (!mAsset) EngineLoop.sRoots.Add(this);
        }

        public Transform transform => mTransform;
        /// <summary>
        /// Any value is kept here, while Unity accepts only layers 0 to 31 and reports an error for
        /// others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => mActiveSelf;
        public bool activeInHierarchy => mActiveSelf && (mTransform.mParent == null || mTransform.mParent.mGameObject.activeInHierarchy);
        /// <summary>True for objects that take part in the frame loop (in the scene and not destroyed).</summary>
        internal bool IsLive => !mAsset && !mDestroyed;

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            mActiveSelf = value;
            RefreshState();
        }

        /// <summary>Brings every behaviour below this object in line with its active state (Awake, OnEnable, OnDisable).</summary>
        internal void RefreshState()
        {
            foreach (var c in mComponents.ToArray())
                c.Refresh();
            foreach (var t in mTransform.mChildren.ToArray()) t.mGameObject.RefreshState();
        }

        public static GameObject Find(string path)
        {
            bool rootOnly = path.StartsWith("/");
            path = path.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (var go in rootOnly ? EngineLoop.GetRootObjects() : EngineLoop.SceneObjects())
            {
                if (go.name != first || !go.activeInHierarchy) continue;
                if (slash < 0) return go;
                var t = go.mTransform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(mTransform)) mTransform = mTransform.ReplaceWith((Transform)Activator.CreateInstance(type, true));
                return mTransform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            c.Refresh();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => mComponents.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.mDestroyed);
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        Component[] GetComponents(Type type) => mComponents.Where(c => type.IsInstanceOfType(c) && !c.mDestroyed).ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => ComponentsBelow(typeof(T), includeInactive).Cast<T>().ToArray();
        IEnumerable<Component> ComponentsBelow(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in GetComponents(type)) yield return c;
            foreach (var t in mTransform.mChildren.ToArray())
                foreach (var c in t.mGameObject.ComponentsBelow(type, includeInactive)) yield return c;
        }
        /// <summary>Calls the named method on every MonoBehaviour of this object: the first declaration found from the
        /// most-derived type up that takes no parameter or one the value fits.</summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (var b in mComponents.OfType<MonoBehaviour>().ToArray())
            {
                var m = EngineLoop.FindMessage(b.GetType(), methodName, value, true);
                if (m == null) continue;
                received = true;
                EngineLoop.Invoke(b, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject?.mTransform;
        /// <summary>
        /// Only the getter is overridden, so in this stub setting a component's name stores it on
        /// the component and leaves the game object's name unchanged, while reading still gives the
        /// game object's name; in Unity setting a component's name renames its game object.
        /// </summary>
        public override string name { get => mGameObject?.name; }
        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public Component GetComponent(Type type) => mGameObject.GetComponent(type);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => mGameObject.GetComponentsInChildren<T>(includeInactive);
        /// <summary>Follows the object's activation (MonoBehaviour messages, particle systems playing on awake).</summary>
        internal virtual void Refresh() { }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;
        public bool enabled
        {
            get => mEnabled;
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                Refresh();
            }
        }
        public bool isActiveAndEnabled => mEnabled && mGameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken, mRunning, mStarted;

        /// <summary>Awake on the first activation, then OnEnable/OnDisable as enabled-and-active changes.</summary>
        internal override void Refresh()
        {
            var go = mGameObject;
            if (mDestroyed || go == null || !go.IsLive) return;
            if (!mAwoken)
            {
                if (!go.activeInHierarchy) return;
                mAwoken = true;
                EngineLoop.Send(this, "Awake");
                if (mDestroyed || !go.IsLive) return;
            }
            bool run = mEnabled && go.activeInHierarchy;
            if (run == mRunning) return;
            mRunning = run;
            if (!run && !go.activeInHierarchy) StopAllCoroutines();
            EngineLoop.Send(this, run ? "OnEnable" : "OnDisable");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (mGameObject == null || !mGameObject.activeInHierarchy || !mGameObject.IsLive)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine { mOwner = this, mRoutine = routine };
            EngineLoop.Advance(co);
            return co;
        }
        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);
    }

    public class ScriptableObject : Object { }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// The menu name is ignored here; in Unity it only places the component in the editor's Add
        /// Component menu.
        /// </summary>
        public AddComponentMenu(string menuName) { }
    }
    /// <summary>AddComponent adds the named component first when the object lacks it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public RequireComponent(Type type) { m_Type0 = type; }
    }

    /// <summary>Instantiate's copy of a hierarchy (or of a plain asset).</summary>
    static class Cloner
    {
        /// <summary>Copies with the local placement kept under the new parent; Awake and OnEnable run once all is copied.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = (original as GameObject) ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // A plain asset is copied field by field with MemberwiseClone, so arrays, lists
                // and serializable class instances stay shared with the original, unlike Unity,
                // which gives the clone its own copy of that serialized data.
                var o = original.MemberwiseCopy();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root;
            bool was = GameObject.sBuildingAsset;
            GameObject.sBuildingAsset = true;
            try
            {
                root = CopyTree(srcGo, map);
            }
            finally
            {
                GameObject.sBuildingAsset = was;
            }
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            root.name = srcGo.name + "(Clone)";
            if (!was)
            {
                MarkLive(root);
                EngineLoop.sRoots.Add(root);
            }
            if (parent != null) root.mTransform.SetParent(parent, false);
            root.RefreshState();
            return map[original];
        }

        static void MarkLive(GameObject go)
        {
            go.mAsset = false;
            foreach (var t in go.mTransform.mChildren) MarkLive(t.mGameObject);
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { mActiveSelf = src.mActiveSelf, layer = src.layer };
            map[src] = go;
            go.AddComponent(src.mTransform.GetType());
            go.mTransform.CopyFrom(src.mTransform);
            map[src.mTransform] = go.mTransform;
            foreach (var c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.mGameObject = go;
                go.mComponents.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.mTransform.mChildren)
                CopyTree(child.mGameObject, map).mTransform.SetParent(go.mTransform, false);
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity would serialize: public or [SerializeField] ones up the base classes (every field
        /// of the stand-in's own components), of a type Unity can serialize.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (sFields.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool own = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((own || f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Copyable(f.FieldType))
                        list.Add(f);
            }
            if (typeof(Behaviour).IsAssignableFrom(type)) list.Add(typeof(Behaviour).GetField(nameof(Behaviour.mEnabled), BindingFlags.Instance | BindingFlags.NonPublic));
            return sFields[type] = list.ToArray();
        }

        static bool Copyable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
                && t.Assembly != typeof(object).Assembly && !t.IsGenericType;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) list.Add(CopyValue(e, map, depth));
                    return list;
            }
            if (v.GetType().IsValueType || depth > 7) return v;
            object copy = v.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(v.GetType(), true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
