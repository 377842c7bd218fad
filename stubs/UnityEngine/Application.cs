// Stand-in for the Unity engine's Application, Debug, Input, Resources and SceneManager. The host
// sets what a device would give: the save folder, the system language, keys and the pointer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        ChineseSimplified,
        ChineseTraditional,
        English
    }

    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "persistent");

        /// <summary>
        /// The folder for saves; it exists whenever it is read.
        /// </summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }

        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum KeyCode
    {
        M
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static readonly HashSet<int> buttonsDown = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }

        /// <summary>
        /// Host: the key goes down, or up, in the next frame.
        /// </summary>
        public static void SetKey(KeyCode key, bool down) { (down ? keysDown : keysUp).Add(key); }

        /// <summary>
        /// Host: the mouse button is clicked in the next frame.
        /// </summary>
        public static void Click(int button) { buttonsDown.Add(button); }

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            buttonsDown.Clear();
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>
        /// A prefab the host registered, or a ScriptableObject read once from the data file
        /// Resources/path.json beside the program.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (!assets.TryGetValue(path, out asset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || !File.Exists(file))
                {
                    return null;
                }
                asset = assets[path] = Read(typeof(T), Path.GetFileName(path), File.ReadAllText(file));
            }
            var go = asset as GameObject;
            return go != null ? go.GetComponent<T>() : asset as T;
        }

        /// <summary>
        /// Host: registers a prefab under its path.
        /// </summary>
        public static void Add(string path, GameObject prefab) { assets[path] = Engine.Prefab(prefab); }

        public static void UnloadUnusedAssets()
        {
        }

        /// <summary>
        /// Fields by name; an art field the file leaves out gets a blank placeholder.
        /// </summary>
        static Object Read(Type type, string name, string json)
        {
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            JsonElement data = JsonDocument.Parse(json).RootElement;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                JsonElement value;
                if (data.TryGetProperty(f.Name, out value))
                {
                    f.SetValue(asset, value.Deserialize(f.FieldType));
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(asset, Engine.Prefab(new GameObject(f.Name)).AddComponent(f.FieldType));
                }
                else if (typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(asset, Activator.CreateInstance(f.FieldType));
                }
            }
            return asset;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();

        /// <summary>
        /// The scene replaces the current one at the end of a frame in which its activation is
        /// allowed.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var load = new AsyncOperation { sceneName = sceneName };
            loads.Add(load);
            return load;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;

        public bool allowSceneActivation { get; set; } = true;
    }
}
