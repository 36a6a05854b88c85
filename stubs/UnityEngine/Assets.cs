// Stand-in for Unity asset bundles and Addressables: a placeholder asset list is a plain text file
// naming each asset and, for prefabs, its child tree and components (see stubs/GameAssets.txt).
// Prefabs are built outside the scene; sprites, textures and materials are blank.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal class AssetList
    {
        readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, Type> componentTypes;
        static AssetList game;

        /// <summary>The game's own placeholder assets, shipped inside this assembly.</summary>
        internal static AssetList Game
        {
            get
            {
                if (game != null) return game;
                using var stream = typeof(AssetList).Assembly.GetManifestResourceStream("GameAssets.txt");
                using var reader = new StreamReader(stream);
                return game = new AssetList(reader.ReadToEnd());
            }
        }

        internal AssetList(string text)
        {
            GameObject current = null;
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                if (!char.IsWhiteSpace(line[0]))
                {
                    int space = line.IndexOf(' ');
                    string kind = line.Substring(0, space), key = line.Substring(space + 1).Trim();
                    Object asset = kind switch
                    {
                        "GameObject" => current = Engine.CreatePrefab(Path.GetFileNameWithoutExtension(key)),
                        "Sprite" => new Sprite(),
                        "Texture" => new Texture(),
                        "Texture2D" => new Texture2D(),
                        "Material" => new Material(),
                        _ => throw new FormatException("Unknown asset kind: " + kind)
                    };
                    if (!(asset is GameObject)) asset.name = Path.GetFileNameWithoutExtension(key);
                    if (!assets.TryGetValue(key, out var list)) assets[key] = list = new List<Object>();
                    list.Add(asset);
                    continue;
                }
                string body = line.Trim();
                int plus = body.IndexOf(" + ", StringComparison.Ordinal);
                string path = plus < 0 ? body : body.Substring(0, plus).Trim();
                GameObject target = path == "." ? current : Child(current, path);
                if (plus >= 0) AddComponent(current, target, body.Substring(plus + 3).Trim());
            }
        }

        static GameObject Child(GameObject root, string path)
        {
            Transform parent = root.transform;
            foreach (string part in path.Split('/'))
            {
                Transform next = parent.Find(part);
                if (next == null)
                {
                    next = Engine.CreatePrefab(part).transform;
                    next.SetParent(parent, false);
                }
                parent = next;
            }
            return parent.gameObject;
        }

        static void AddComponent(GameObject root, GameObject target, string spec)
        {
            componentTypes ??= typeof(AssetList).Assembly.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
            int space = spec.IndexOf(' ');
            string typeName = space < 0 ? spec : spec.Substring(0, space);
            Component component = typeName == "Transform" ? target.transform : target.AddComponent(componentTypes[typeName]);
            if (space < 0) return;
            foreach (string assignment in spec.Substring(space + 1).Split(';'))
            {
                int eq = assignment.IndexOf('=');
                string field = assignment.Substring(0, eq).Trim(), value = assignment.Substring(eq + 1).Trim();
                var f = component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                f.SetValue(component, Parse(root, f.FieldType, value));
            }
        }

        static object Parse(GameObject root, Type type, string value)
        {
            if (type.IsArray)
            {
                var parts = value.Split('|');
                var array = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++) array.SetValue(Parse(root, type.GetElementType(), parts[i]), i);
                return array;
            }
            if (value.StartsWith("@"))
            {
                GameObject g = Child(root, value.Substring(1));
                return type == typeof(GameObject) ? (object)g : type == typeof(Transform) ? g.transform : g.GetComponent(type);
            }
            if (type.IsEnum) return Enum.Parse(type, value);
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal T Load<T>(string key) where T : Object =>
            assets.TryGetValue(key, out var list) ? list.OfType<T>().FirstOrDefault() : null;
    }

    public class AssetBundle : Object
    {
        AssetList contents;

        /// <summary>Reads a placeholder asset list; null when the file is missing, as in Unity.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            return new AssetBundle { name = Path.GetFileName(path), contents = new AssetList(File.ReadAllText(path)) };
        }

        public T LoadAsset<T>(string name) where T : Object => contents.Load<T>(name);
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>
        /// Unlike Addressables, which loads in the background, this looks the key up at once and
        /// only in the game's built-in list. A key that is not there gives a handle whose result is
        /// null.
        /// </summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object =>
            new AsyncOperationHandle<T>(AssetList.Game.Load<T>(key.ToString()));
    }

    public struct AsyncOperationHandle<T>
    {
        readonly T result;
        public AsyncOperationHandle(T result) { this.result = result; }
        /// <summary>
        /// Only returns the result stored at construction; this handle has no status, no completion
        /// event and no release.
        /// </summary>
        public T WaitForCompletion() => result;
    }
}
