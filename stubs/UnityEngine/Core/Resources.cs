// Stand-in for UnityEngine.Resources (Unity engine): loads the repo's Resources/ folder; JSON files become prefabs (with "m_Components") or ScriptableObjects, text files TextAssets, media files blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExt = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        static readonly string[] imageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp", ".exr", ".tif", ".tiff" };
        static readonly string[] audioExt = { ".ogg", ".wav", ".mp3", ".aif", ".aiff" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Type> typeByName = new Dictionary<(string, Type), Type>();

        internal static void ClearCache() => cache.Clear();

        static string Root()
        {
            // Assets come from a single folder on disk: the path in NWP_RESOURCES if it is set,
            // else the first directory named Resources found by walking up from the app's base
            // directory and then from the working directory. Unity instead merges every Resources
            // folder in the project.
            var env = Environment.GetEnvironmentVariable("NWP_RESOURCES");
            if (!string.IsNullOrEmpty(env)) return env;
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    var candidate = Path.Combine(d.FullName, "Resources");
                    if (Directory.Exists(candidate)) return candidate;
                }
            return null;
        }

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        // Files whose path without extension equals the asked path (case-insensitive), best first.
        static List<string> Candidates(string path)
        {
            var root = Root();
            var result = new List<string>();
            if (root == null) return result;
            path = Normalize(path);
            int slash = path.LastIndexOf('/');
            string dir = root, baseName = path;
            if (slash >= 0)
            {
                foreach (var part in path.Substring(0, slash).Split('/'))
                {
                    var next = Directory.Exists(dir) ? Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) : null;
                    if (next == null) return result;
                    dir = next;
                }
                baseName = path.Substring(slash + 1);
            }
            if (!Directory.Exists(dir)) return result;
            result.AddRange(Directory.GetFiles(dir)
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) && string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal));
            return result;
        }

        static bool HasExt(string file, string[] exts) => exts.Contains(Path.GetExtension(file).ToLowerInvariant());

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            foreach (var file in Candidates(path))
            {
                var asset = LoadFile(file, type, false);
                if (asset != null) return asset;
            }
            // A second pass returns a blank object of the asked type from a file of any extension.
            // So Load<Texture2D> gets a placeholder from a .txt of that name here, where Unity
            // returns null for an asset of the wrong type.
            if (type != typeof(Object) && !typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(TextAsset))
                foreach (var file in Candidates(path))
                {
                    var asset = LoadFile(file, type, true);
                    if (asset != null) return asset;
                }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type type)
        {
            var root = Root();
            if (root == null) return new Object[0];
            var dir = Path.Combine(root, Normalize(path));
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f.Replace('\\', '/'), StringComparer.OrdinalIgnoreCase)
                .Select(f => LoadFile(f, type, false)).Where(a => a != null).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => EngineHost.FindLive(typeof(T), true).Cast<T>().ToArray();

        // One file as the asked type, or null when it cannot be that type. anyFile: a placeholder type accepts any extension.
        static Object LoadFile(string file, Type type, bool anyFile)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            bool prefabType = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            // A .json file whose root has "m_Components", or an "m_Script" naming a loadable asset
            // class, loads as a prefab or as that asset; only otherwise does it become a
            // TextAsset. In Unity, a .json under Resources is always a TextAsset.
            if (ext == ".json" && type != typeof(TextAsset))
            {
                var asset = LoadJson(file, type, name);
                if (asset != null || prefabType || typeof(ScriptableObject).IsAssignableFrom(type)) return asset;
            }
            if (prefabType) return null;
            if (HasExt(file, textExt) && type.IsAssignableFrom(typeof(TextAsset)))
                return Cached(file, typeof(TextAsset), () => new TextAsset(File.ReadAllBytes(file)) { name = name });
            if (type == typeof(Object))
            {
                if (HasExt(file, imageExt)) return Placeholder(file, typeof(Texture2D), name);
                if (HasExt(file, audioExt)) return Placeholder(file, typeof(AudioClip), name);
                return null;
            }
            if (HasExt(file, textExt) && !anyFile) return null;
            bool isImageType = typeof(Texture).IsAssignableFrom(type) || typeof(Sprite).IsAssignableFrom(type);
            if (!anyFile)
            {
                if (isImageType && !HasExt(file, imageExt)) return null;
                if (typeof(AudioClip).IsAssignableFrom(type) && !HasExt(file, audioExt)) return null;
            }
            return Placeholder(file, type == typeof(Texture) ? typeof(Texture2D) : type, name);
        }

        static Object Cached(string file, Type type, Func<Object> make)
        {
            var key = file + "|" + type.FullName;
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            var made = make();
            if (made != null) cache[key] = made;
            return made;
        }

        /// <summary>
        /// Images and audio become empty objects with no pixels or samples. Only a Sprite gets a
        /// size, in its rect, and only from a PNG, whereas Unity imports the real data.
        /// </summary>
        static Object Placeholder(string file, Type type, string name)
        {
            if (type.IsAbstract) return null;
            return Cached(file, type, () =>
            {
                var (w, h) = PngSize(file);
                Object o;
                if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateRaw(type);
                else o = (Object)Activator.CreateInstance(type, true);
                o.name = name;
                if (o is Sprite sp) sp.m_Rect = new Rect(0f, 0f, w, h);
                return o;
            });
        }

        static (int, int) PngSize(string file)
        {
            // Width and height are the big-endian IHDR values at bytes 16 and 20 of a PNG; any
            // other format, a file shorter than 24 bytes, or an IO error gives 0×0.
            if (!file.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) return (0, 0);
            try
            {
                var b = new byte[24];
                using (var s = File.OpenRead(file)) if (s.Read(b, 0, 24) < 24) return (0, 0);
                int Be(int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
                return (Be(16), Be(20));
            }
            catch (IOException) { return (0, 0); }
        }

        // A prefab ("m_Components" present), or the object "m_Script" names (ScriptableObject or any other asset class), or a ScriptableObject of the asked type.
        static Object LoadJson(string file, Type asked, string name)
        {
            JObject json;
            try { json = JObject.Parse(File.ReadAllText(file)); }
            catch (Exception e) { Debug.LogError($"Resources: cannot parse {file}: {e.Message}"); return null; }
            bool prefabType = asked == typeof(GameObject) || typeof(Component).IsAssignableFrom(asked);
            if (json["m_Components"] is JArray)
            {
                if (!prefabType && asked != typeof(Object)) return null;
                var root = LoadPrefab(file, json, name);
                return asked == typeof(Object) || asked == typeof(GameObject) ? root : root.GetComponent(asked);
            }
            if (prefabType) return null;
            Type type = asked;
            if (json.TryGetValue("m_Script", out var script) && script.Type == JTokenType.String)
            {
                type = FindType((string)script, typeof(Object));
                if (type == null) { Debug.LogError($"Resources: {file}: no asset class named '{script}'"); return null; }
            }
            else if (!typeof(ScriptableObject).IsAssignableFrom(asked)) return null;
            if (type == typeof(Object) || type.IsAbstract || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || !asked.IsAssignableFrom(type)) return null;
            var key = file + "|" + type.FullName;
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            Object o;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateRaw(type);
            else
            {
                try { o = (Object)Activator.CreateInstance(type, true); }
                catch (MissingMethodException) { Debug.LogError($"Resources: {file}: '{type.Name}' has no parameterless constructor"); return null; }
            }
            o.name = name;
            cache[key] = o;
            Serializer.ReadInto(o, json, (path, t) => Resolve(null, path, t));
            if (o is ScriptableObject) EngineHost.Call(o, "OnEnable");
            return o;
        }

        // A prefab asset: a hierarchy outside the scene (no lifecycle calls); Instantiate copies it into the scene.
        static GameObject LoadPrefab(string file, JObject json, string name)
        {
            var key = file + "|" + typeof(GameObject).FullName;
            if (cache.TryGetValue(key, out var hit) && hit) return (GameObject)hit;
            var fields = new List<(Component, JObject)>();
            var root = BuildPrefabObject(file, json, name, null, fields);
            cache[key] = root;
            foreach (var (c, data) in fields)
            {
                Func<string, Type, Object> resolve = (path, t) => Resolve(root, path, t);
                Serializer.ReadInto(c, data, resolve);
                Serializer.ReadStubProperties(c, data, resolve);
                if (c is Behaviour b && data["m_Enabled"] is JValue en && en.Type == JTokenType.Boolean) b.m_Enabled = (bool)en;
            }
            return root;
        }

        static GameObject BuildPrefabObject(string file, JObject json, string name, Transform parent, List<(Component, JObject)> fields)
        {
            var go = new GameObject(json["m_Name"] is JValue n && n.Type == JTokenType.String ? (string)n : name, true);
            if (json["m_IsActive"] is JValue active && active.Type == JTokenType.Boolean) go.m_Active = (bool)active;
            if (parent != null) { go.m_Transform.m_Parent = parent; parent.children.Add(go.m_Transform); }
            var claimed = new HashSet<Component>();
            foreach (var token in json["m_Components"] as JArray ?? new JArray())
            {
                var script = token is JObject d && d["m_Script"] is JValue s && s.Type == JTokenType.String ? (string)s : null;
                var type = script == null ? null : FindType(script, typeof(Component));
                if (type == null) { Debug.LogError($"Resources: {file}: '{go.name}' has a component with no known \"m_Script\" ({script})"); continue; }
                var c = go.components.FirstOrDefault(x => x.GetType() == type && !claimed.Contains(x)) ?? go.AddComponent(type);
                if (c == null) continue;
                claimed.Add(c);
                fields.Add((c, (JObject)token));
            }
            foreach (var child in (json["m_Children"] as JArray ?? new JArray()).OfType<JObject>())
                BuildPrefabObject(file, child, "GameObject", go.m_Transform, fields);
            return go;
        }

        // A field's value: an asset path, or {"m_Ref": "Child/Path:TypeName"} for an object inside the prefab being loaded.
        static Object Resolve(GameObject root, string path, Type t)
        {
            if (!path.StartsWith(Serializer.RefPrefix)) return Load(path, t);
            if (root == null) return null;
            var r = path.Substring(Serializer.RefPrefix.Length);
            int colon = r.LastIndexOf(':');
            string goPath = colon >= 0 ? r.Substring(0, colon) : r, typeName = colon >= 0 ? r.Substring(colon + 1) : null;
            var tr = root.m_Transform.Find(goPath);
            if (tr == null) { Debug.LogWarning($"Resources: prefab '{root.name}' has no object at '{goPath}'"); return null; }
            var go = tr.m_GameObject;
            if (typeName == null && !typeof(Component).IsAssignableFrom(t)) return t.IsInstanceOfType(go) ? go : null;
            var c = typeName == null ? go.GetComponent(t) : go.components.FirstOrDefault(x => !x.destroyed && (x.GetType().Name == typeName || x.GetType().FullName == typeName));
            return t.IsInstanceOfType(c) ? c : null;
        }

        static Type FindType(string name, Type baseType)
        {
            if (typeByName.TryGetValue((name, baseType), out var t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
            }).Where(x => baseType.IsAssignableFrom(x) && !x.IsAbstract);
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name);
            if (t != null) typeByName[(name, baseType)] = t;
            return t;
        }
    }
}
