// Stand-in for UnityEngine's Resources, AssetBundle, AssetBundleManifest and TextAsset (the engine is not rebuilt): files under dataPath/Resources load as text or blank images; a script name loads as a prefab carrying that script; bundle files are placeholders that hold one such prefab and the text assets written in them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] data = new byte[0];

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text);
        }

        internal static TextAsset FromBytes(byte[] bytes) => new TextAsset { data = bytes };

        public string text => new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd();

        public byte[] bytes => data;
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] images = { ".png", ".jpg", ".jpeg" };
        private static readonly string[] sounds = { ".mp3", ".wav", ".ogg" };

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// Unity returns null when nothing under a Resources folder matches. This stub, after
        /// finding no file, falls back to a prefab made for a script type named by the path's last
        /// segment, so a bare script name still loads.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            string key = path.ToLowerInvariant() + "|" + type.FullName;
            if (!cache.TryGetValue(key, out Object found) || !found)
            {
                string file = FindFile(path);
                found = file != null ? LoadFile(file, type) : null;
                if (found == null)
                {
                    string last = Path.GetFileName(path);
                    if (!prefabs.TryGetValue(last, out GameObject prefab))
                    {
                        Type script = Prefabs.ScriptType(last);
                        prefab = script == null ? null : Prefabs.Template(last, script);
                        prefabs[last] = prefab;
                    }
                    found = prefab == null ? null : Cast(prefab, type);
                }
                cache[key] = found;
            }
            return found;
        }

        public static T[] LoadAll<T>(string path) where T : Object => Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> found = new List<Object>();
            string dir = Path.Combine(Application.dataPath, "Resources", path);
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    if (!file.EndsWith(".meta"))
                    {
                        Object o = Load(Path.Combine(path, Path.GetFileNameWithoutExtension(file)), type);
                        if (o != null)
                        {
                            found.Add(o);
                        }
                    }
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Unity frees assets that are no longer referenced. Here nothing is freed, and the
        /// operation is already done when it is returned.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        internal static Object Cast(GameObject prefab, Type type)
        {
            if (type.IsInstanceOfType(prefab))
            {
                return prefab;
            }
            return typeof(Component).IsAssignableFrom(type) ? prefab.Find(type) : null;
        }

        private static string FindFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Application.dataPath, "Resources", path));
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir))
            {
                if (!file.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
            }
            return null;
        }

        private static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            if (Array.IndexOf(images, ext) >= 0)
            {
                Texture2D tex = new Texture2D();
                tex.LoadImage(File.ReadAllBytes(file));
                asset = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : (Object)tex;
            }
            else if (Array.IndexOf(sounds, ext) >= 0)
            {
                asset = Prefabs.Blank(typeof(AudioClip));
            }
            else
            {
                asset = TextAsset.FromBytes(File.ReadAllBytes(file));
            }
            if (!type.IsInstanceOfType(asset))
            {
                return null;
            }
            asset.name = Path.GetFileNameWithoutExtension(file);
            return asset;
        }

        internal static void Reset()
        {
            cache.Clear();
            prefabs.Clear();
        }
    }

    public class AssetBundle : Object
    {
        private string file;
        private readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Unity gives null for a file that is not a valid bundle. Here any existing file opens as
        /// a placeholder bundle.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle { file = path, name = Path.GetFileName(path) } : null;
        }

        /// <summary>
        /// Unity lists every asset the bundle holds. This stub gives only the bundle file's own
        /// name.
        /// </summary>
        public string[] GetAllAssetNames() => new[] { Path.GetFileName(file) };

        // A placeholder keeps no asset types, so an untyped load answers with the type that the calling code casts it to
        // (`LoadAsset(n) as Texture` gets a blank texture), else with a prefab.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Object LoadAsset(string name) => LoadAsset(name, CallerCast() ?? typeof(GameObject));

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Type CallerCast()
        {
            // The frame's offset is its statement's start: find the call to this method from there, then the cast after it.
            System.Diagnostics.StackFrame frame = new System.Diagnostics.StackFrame(2, false);
            System.Reflection.MethodBase m = frame.GetMethod();
            byte[] il = m?.GetMethodBody()?.GetILAsByteArray();
            int at = Math.Max(0, frame.GetILOffset());
            System.Reflection.MethodBase self = typeof(AssetBundle).GetMethod("LoadAsset", 0, new[] { typeof(string) });
            for (int p = at; il != null && p + 10 <= il.Length && p < at + 96; p++)
            {
                if ((il[p] == 0x6F || il[p] == 0x28) && (il[p + 5] == 0x75 || il[p + 5] == 0x74))
                {
                    try
                    {
                        Type[] ta = m.DeclaringType?.GetGenericArguments(), ma = m.IsGenericMethod ? m.GetGenericArguments() : null;
                        if (m.Module.ResolveMethod(BitConverter.ToInt32(il, p + 1), ta, ma) != self)
                        {
                            continue;
                        }
                        Type t = m.Module.ResolveType(BitConverter.ToInt32(il, p + 6), ta, ma);
                        return t == typeof(Texture) ? typeof(Texture2D) : typeof(Object).IsAssignableFrom(t) && t != typeof(Object) ? t : null;
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        public Object LoadAsset(string name, Type type)
        {
            if (type == typeof(AssetBundleManifest))
            {
                return new AssetBundleManifest();
            }
            string asked = Path.GetFileNameWithoutExtension(name);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (!prefabs.TryGetValue(asked, out GameObject prefab))
                {
                    prefab = Prefabs.Template(asked, Prefabs.ScriptType(asked) ?? Prefabs.ScriptType(Path.GetFileName(file)));
                    prefab.facts = File.ReadLines(file).Skip(1).ToArray();
                    PrefabFacts.Apply(prefab, null);
                    prefabs[asked] = prefab;
                }
                return Resources.Cast(prefab, type);
            }
            // A placeholder's further lines "NAME TEXT" are the text assets that the bundle holds.
            string line = type == typeof(TextAsset) ? File.ReadLines(file).Skip(1).FirstOrDefault(l => l.StartsWith(asked + " ")) : null;
            Object asset = line != null ? new TextAsset(line.Substring(asked.Length + 1)) : type.IsAbstract ? null : Prefabs.Blank(type);
            if (asset != null)
            {
                asset.name = asked;
            }
            return asset;
        }

        /// <summary>
        /// Unity frees the bundle and, when asked, the assets loaded from it. Here nothing is
        /// released, and the prefabs the bundle made stay in its dictionary.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }

    public class AssetBundleManifest : Object
    {
        /// <summary>
        /// Unity lists the dependencies recorded for the named bundle. This stub always returns an
        /// empty array, and LoadAsset hands out a new manifest on each request.
        /// </summary>
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
    }
}
