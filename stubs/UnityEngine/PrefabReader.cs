// Stand-in for Unity's prefab and asset serialization: reads the plain text format of the Resources folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>Builds prefab hierarchies (kept out of the scene) and ScriptableObjects from text: object lines indented
    /// two spaces a level, "+ Type field=value ..." component lines at the depth of the object's children.</summary>
    static class PrefabReader
    {
        static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

        internal static GameObject ReadPrefab(string text, string file)
        {
            var stack = new List<GameObject>();
            var pending = new List<(Object target, List<(string, string)> values, int line)>();
            GameObject root = null;
            bool was = GameObject.sBuildingAsset;
            GameObject.sBuildingAsset = true;
            try
            {
                foreach (var (line, depth, content) in Lines(text))
                {
                    if (content.StartsWith("+ "))
                    {
                        if (depth < 1 || depth > stack.Count) throw Error(file, line, "component line without its object");
                        var tokens = Tokens(content.Substring(2));
                        var type = FindType(tokens[0], typeof(Component)) ?? throw Error(file, line, "unknown component " + tokens[0]);
                        var go = stack[depth - 1];
                        // A component added already (the Transform, or one a RequireComponent brought) is used for its line.
                        var c = go.mComponents.FirstOrDefault(x => x.GetType() == type && !pending.Any(p => p.target == x)) ?? go.AddComponent(type);
                        pending.Add((c, Pairs(tokens, file, line), line));
                        continue;
                    }
                    if (depth > stack.Count || (depth == 0 && root != null)) throw Error(file, line, "bad indentation");
                    bool inactive = content.EndsWith(" [inactive]");
                    var obj = new GameObject(inactive ? content.Substring(0, content.Length - 11) : content) { mActiveSelf = !inactive };
                    if (depth > 0) obj.transform.SetParent(stack[depth - 1].transform, false);
                    else root = obj;
                    stack.RemoveRange(depth, stack.Count - depth);
                    stack.Add(obj);
                }
            }
            finally
            {
                GameObject.sBuildingAsset = was;
            }
            foreach (var (target, values, line) in pending) Apply(target, values, root, file, line);
            return root;
        }

        /// <summary>One object (a ScriptableObject, or another asset type such as AnimationClip) from its "+ Type ..." line.</summary>
        internal static Object ReadAsset(string text, string file)
        {
            Object asset = null;
            foreach (var (line, depth, content) in Lines(text))
            {
                var tokens = Tokens(content.TrimStart('+', ' '));
                var type = FindType(tokens[0], typeof(ScriptableObject)) ?? throw Error(file, line, "unknown asset type " + tokens[0]);
                asset = (Object)Activator.CreateInstance(type, true);
                Apply(asset, Pairs(tokens, file, line), null, file, line);
            }
            return asset;
        }

        static Exception Error(string file, int line, string what) => new FormatException($"{file}:{line}: {what}");

        static IEnumerable<(int line, int depth, string content)> Lines(string text)
        {
            var lines = text.Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string t = lines[i].Trim();
                if (t.Length == 0 || t.StartsWith("#")) continue;
                yield return (i + 1, (lines[i].Length - lines[i].TrimStart(' ').Length) / 2, t);
            }
        }

        /// <summary>Splits on spaces outside quotes and brackets; quotes are kept for the value parser.</summary>
        static List<string> Tokens(string s)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            int brackets = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '\\' && quoted && i + 1 < s.Length) { sb.Append(ch).Append(s[++i]); continue; }
                if (ch == '"') quoted = !quoted;
                else if (!quoted && ch == '[') brackets++;
                else if (!quoted && ch == ']') brackets--;
                if (ch == ' ' && !quoted && brackets == 0)
                {
                    if (sb.Length > 0) list.Add(sb.ToString());
                    sb.Clear();
                }
                else sb.Append(ch);
            }
            if (sb.Length > 0) list.Add(sb.ToString());
            return list;
        }

        static List<(string, string)> Pairs(List<string> tokens, string file, int line)
        {
            var pairs = new List<(string, string)>();
            foreach (var t in tokens.Skip(1))
            {
                int eq = t.IndexOf('=');
                if (eq <= 0) throw Error(file, line, "expected field=value: " + t);
                pairs.Add((t.Substring(0, eq), t.Substring(eq + 1)));
            }
            return pairs;
        }

        static void Apply(object target, List<(string name, string value)> values, GameObject root, string file, int line)
        {
            foreach (var (name, raw) in values)
            {
                try
                {
                    // A name that matches no member makes the whole read fail here, whereas Unity
                    // skips serialized data for a field the class no longer has.
                    var (type, set) = Member(target.GetType(), name) ?? throw new MissingMemberException(target.GetType().Name, name);
                    set(target, Parse(raw, type, root));
                }
                catch (Exception e) when (!(e is FormatException f && f.Message.StartsWith(file)))
                {
                    throw Error(file, line, $"{name}={raw}: {e.Message}");
                }
            }
        }

        /// <summary>A public field or writable property, or a [SerializeField] private field, up the base classes.</summary>
        static (Type, Action<object, object>)? Member(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, flags);
                if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                    return (f.FieldType, f.SetValue);
                var p = t.GetProperty(name, flags);
                // Unlike Unity, whose serializer writes fields only, a writable property with a
                // public setter is also set from the text.
                if (p != null && p.CanWrite && p.SetMethod.IsPublic) return (p.PropertyType, p.SetValue);
            }
            return null;
        }

        static object Parse(string raw, Type type, GameObject root)
        {
            if (raw.Length >= 2 && raw[0] == '"' && raw[^1] == '"')
                raw = raw.Substring(1, raw.Length - 2).Replace("\\n", "\n").Replace("\\\"", "\"");
            if (raw.StartsWith("res:")) return Resources.Load(raw.Substring(4), type);
            if (raw.StartsWith("@") && root != null)
            {
                var t = raw == "@." ? root.transform : root.transform.Find(raw.Substring(1)) ?? throw new ArgumentException("no object at " + raw);
                return type == typeof(GameObject) ? t.gameObject : t.GetComponent(type) ?? throw new ArgumentException($"no {type.Name} at {raw}");
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type elem = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = Tokens(raw.Trim('[', ']').Replace(';', ' ')).Select(v => Parse(v, elem, root)).ToList();
                if (type.IsArray)
                {
                    var arr = Array.CreateInstance(elem, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var v in items) list.Add(v);
                return list;
            }
            if (type == typeof(string)) return raw;
            if (type.IsEnum) return Enum.Parse(type, raw, true);
            if (type.IsPrimitive) return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                // A reference to an asset that is neither a component nor a GameObject gets a new
                // blank object named after the text, where Unity would load the asset the prefab
                // points to.
                var blank = type == typeof(Sprite) ? Sprite.Blank(raw)
                    : type == typeof(Texture2D) ? new Texture2D(0, 0) : (Object)Activator.CreateInstance(type, true);
                blank.name = raw;
                return blank;
            }
            var n = raw.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            float At(int i, float d = 0) => i < n.Length ? n[i] : d;
            if (type == typeof(Vector2)) return new Vector2(At(0), At(1));
            if (type == typeof(Vector3)) return new Vector3(At(0), At(1), At(2));
            if (type == typeof(Vector4)) return new Vector4(At(0), At(1), At(2), At(3));
            if (type == typeof(Quaternion)) return new Quaternion(At(0), At(1), At(2), At(3, 1));
            if (type == typeof(Color)) return new Color(At(0), At(1), At(2), At(3, 1));
            if (type == typeof(Rect)) return new Rect(At(0), At(1), At(2), At(3));
            throw new NotSupportedException("no text form for " + type.Name);
        }

        /// <summary>A type by short (or full) name among the loaded assemblies, deriving from the wanted base if any does.</summary>
        static Type FindType(string name, Type wanted)
        {
            if (sTypes.TryGetValue(name, out var found)) return found;
            for (int attempt = 0; attempt < 2 && found == null; attempt++)
            {
                if (attempt == 1) LoadReferences();
                var matches = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                    .Where(t => t.Name == name || t.FullName == name).ToList();
                found = matches.FirstOrDefault(t => wanted.IsAssignableFrom(t)) ?? matches.FirstOrDefault();
            }
            return found == null ? null : sTypes[name] = found;
        }

        /// <summary>The game's assembly may not be loaded when the first prefab is read: load what the loaded ones reference.</summary>
        static void LoadReferences()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            while (queue.Count > 0)
            {
                foreach (var r in queue.Dequeue().GetReferencedAssemblies())
                {
                    if (r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft") || !seen.Add(r.Name)) continue;
                    try
                    {
                        queue.Enqueue(Assembly.Load(r));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
