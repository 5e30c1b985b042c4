// Stand-in for Unity's Resources, its asset types (TextAsset, Texture2D, Sprite) and AssetBundle (none exist here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>Loads from EngineLoop.resourcesPath: the file whose path less its extension matches, ignoring case.</summary>
    public static class Resources
    {
        static Dictionary<string, List<string>> sIndex;
        /// <summary>Per file and asked type; prefabs and .asset files are one object whatever type is asked.</summary>
        static readonly Dictionary<(string, Type), Object> sCache = new Dictionary<(string, Type), Object>();
        static readonly string[] sText = { ".json", ".txt", ".bytes" };
        static readonly string[] sAudio = { ".ogg", ".wav" };
        static readonly string[] sImage = { ".png" };

        internal static void Drop()
        {
            sIndex = null;
            sCache.Clear();
        }

        static List<string> Files(string path)
        {
            if (sIndex == null)
            {
                sIndex = new Dictionary<string, List<string>>();
                string root = EngineLoop.resourcesPath;
                if (Directory.Exists(root))
                {
                    foreach (var f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        string rel = Path.GetRelativePath(root, f).Replace('\\', '/');
                        string key = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length).ToLowerInvariant();
                        if (!sIndex.TryGetValue(key, out var list)) sIndex[key] = list = new List<string>();
                        list.Add(f);
                    }
                }
            }
            return sIndex.TryGetValue(path.Replace('\\', '/').Trim('/').ToLowerInvariant(), out var found) ? found : null;
        }

        static bool Is(string file, string[] exts) => exts.Contains(Path.GetExtension(file).ToLowerInvariant());

        /// <summary>The file's natural asset type, when the caller asks for any Object.</summary>
        static Type NaturalType(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".prefab" ? typeof(GameObject) : ext == ".asset" ? typeof(Object) : Is(file, sAudio) ? typeof(AudioClip)
                : Is(file, sImage) ? typeof(Texture2D) : typeof(TextAsset);
        }

        static bool Fits(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return ext == ".prefab";
            if (type == typeof(Material)) return ext == ".mat";
            if (type == typeof(TextAsset)) return Is(file, sText);
            if (type == typeof(AudioClip)) return Is(file, sAudio);
            if (type == typeof(Texture2D) || type == typeof(Sprite)) return Is(file, sImage);
            return type == typeof(Object) || ext == ".asset";
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = Files(path)?.FirstOrDefault(f => Fits(f, systemTypeInstance));
            if (file == null) return null;
            Type type = systemTypeInstance == typeof(Object) ? NaturalType(file) : systemTypeInstance;
            if (typeof(Component).IsAssignableFrom(type)) return (Load(path, typeof(GameObject)) as GameObject)?.GetComponent(type);
            bool single = type == typeof(GameObject) || file.EndsWith(".asset", StringComparison.OrdinalIgnoreCase);
            var key = (file, single ? null : type);
            if (!sCache.TryGetValue(key, out var asset) || asset == null)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (type == typeof(GameObject)) asset = PrefabReader.ReadPrefab(File.ReadAllText(file), file);
                else if (single) asset = PrefabReader.ReadAsset(File.ReadAllText(file), file);
                else if (type == typeof(TextAsset)) asset = new TextAsset(File.ReadAllBytes(file));
                else if (type == typeof(Sprite)) asset = Sprite.Blank(name);
                else asset = type == typeof(Texture2D) ? new Texture2D(0, 0) : (Object)Activator.CreateInstance(type, true);
                if (asset == null) return null;
                asset.name = name;
                sCache[key] = asset;
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        /// <summary>Done on the next frame, when the asset is loaded and completed raised.</summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var req = new ResourceRequest();
            EngineLoop.CompleteNextFrame(() =>
            {
                req.mAsset = Load(path, type);
                req.Complete();
            });
            return req;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Completes on the next frame without unloading anything, whereas Unity frees the
            // assets that nothing references before it completes.
            var op = new AsyncOperation();
            EngineLoop.CompleteNextFrame(op.Complete);
            return op;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] mBytes;
        internal TextAsset(byte[] bytes) { mBytes = bytes; }
        public string text => Encoding.UTF8.GetString(mBytes);
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// Width and height are ignored and no pixels are kept, unlike Unity, where the texture is
        /// created at that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    /// <summary>The art is blank: an image is taken as loaded when there are bytes to read.</summary>
    public static class ImageConversion
    {
        /// <summary>
        /// Returns true for any non-empty bytes without decoding them or resizing the texture,
        /// unlike Unity, which reads PNG or JPG data into the texture and returns false for data it
        /// cannot decode.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data) => data != null && data.Length > 0;
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }
        /// <summary>
        /// Only the rect is kept, and the texture's name becomes the sprite's name; the pivot and
        /// the texture itself are dropped, while Unity's sprite keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, name = texture?.name };
        /// <summary>A placeholder sprite of no size (the art is blank).</summary>
        internal static Sprite Blank(string name) => Create(new Texture2D(0, 0) { name = name }, new Rect(), Vector2.zero);
    }

    /// <summary>No bundles are built for this platform: loading one answers null.</summary>
    public class AssetBundle : Object
    {
        AssetBundle() { }
        /// <summary>
        /// Always null in this stub; Unity loads the bundle from the file and gives null only when
        /// that fails.
        /// </summary>
        public static AssetBundle LoadFromFile(string path) => null;
        public static AssetBundle LoadFromMemory(byte[] binary) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
        public Object LoadAsset(string name, Type type) => null;
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset => null;
    }

    public class AssetBundleManifest : Object
    {
        public string[] GetAllAssetBundlesWithVariant() => new string[0];
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
    }
}
