// Stand-in for the Unity engine's services: Time, Debug, Application, Resources, PlayerPrefs,
// JsonUtility (handed on to Newtonsoft.Json), Input (set by the host program), one Physics query,
// renderers, materials, particles and the editor attributes. Only the members that the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine {

    public static class Time {
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup { get { return (float) clock.Elapsed.TotalSeconds; } }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
    }

    public static class Application {
        static string persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Program");
        static string cache = Path.Combine(Path.GetTempPath(), "Program");

        public static string persistentDataPath {
            get { return persistent; }
            // Settable here, unlike Unity, where persistentDataPath is read-only.
            set { persistent = value; }
        }

        public static string temporaryCachePath {
            get { Directory.CreateDirectory(cache); return cache; }
            set { cache = value; }
        }
    }

    public class TextAsset : Object {
        public string text;
    }

    public class ScriptableObject : Object { }

    public static class Resources {
        /// <summary>
        /// Reads Resources/path.* beside the program: a TextAsset gets the file's text, a
        /// ScriptableObject is created and filled from its JSON. Null when there is no such file.
        /// </summary>
        public static T Load<T>(string path) where T : Object {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            // Directory.GetFiles throws when the folder is missing, so a path under an absent
            // folder throws instead of giving null as Unity's Resources.Load does.
            var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault();
            if (file == null) return null;
            var text = File.ReadAllText(file);
            if (typeof(T) == typeof(TextAsset)) return (T) (Object) new TextAsset { name = path, text = text };
            var asset = (T) Activator.CreateInstance(typeof(T), true);
            JsonUtility.FromJsonOverwrite(text, asset);
            return asset;
        }
    }

    /// <summary>Integer preferences kept in prefs.json under persistentDataPath.</summary>
    public static class PlayerPrefs {
        static string File { get { return Path.Combine(Application.persistentDataPath, "prefs.json"); } }

        static Dictionary<string, int> Read() {
            return System.IO.File.Exists(File) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, int>();
        }

        public static int GetInt(string key, int defaultValue = 0) {
            return Read().TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// Each call reads and rewrites prefs.json at once, whereas Unity keeps changes in memory
        /// until PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) {
            var prefs = Read();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(prefs));
        }
    }

    /// <summary>
    /// The engine's JSON rule: fields that are public or [SerializeField], never [NonSerialized],
    /// static or properties.
    /// </summary>
    public static class JsonUtility {
        class FieldsOnly : DefaultContractResolver {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) {
                var list = new List<JsonProperty>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType) {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (!IsSerialized(f)) continue;
                        var p = CreateProperty(f, memberSerialization);
                        p.Readable = p.Writable = true;
                        list.Add(p);
                    }
                }
                return list;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        internal static bool IsSerialized(FieldInfo f) {
            return !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
        }

        /// <summary>
        /// Newtonsoft also writes dictionaries, which Unity's JsonUtility does not support.
        /// </summary>
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, settings); }
    }

    /// <summary>The mouse (or finger): the host program sets the button and position.</summary>
    public static class Input {
        public static bool mouseButton;
        public static Vector3 mousePosition;
        /// <summary>
        /// Only button 0 can read true, while Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseButton; }
    }

    public class Collider : Component {
        public bool enabled = true;
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public static class Physics {
        /// <summary>
        /// The enabled box colliders on active objects whose world boxes (axis-aligned, scaled by
        /// their transforms) overlap the given box.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) {
            return Engine.colliders.Where(box => {
                if (!box.enabled || !box.gameObject.activeInHierarchy) return false;
                var c = box.transform.TransformPoint(box.center);
                var h = Vector3.Scale(box.transform.lossyScale, box.size) * 0.5f;
                return Mathf.Abs(c.x - center.x) < Mathf.Abs(h.x) + halfExtents.x
                    && Mathf.Abs(c.y - center.y) < Mathf.Abs(h.y) + halfExtents.y
                    && Mathf.Abs(c.z - center.z) < Mathf.Abs(h.z) + halfExtents.z;
            }).ToArray();
        }
    }

    public class Material : Object {
        public Color color = new Color(1, 1, 1);
        Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }
        public Material(Material source) {
            name = source.name;
            color = source.color;
            colors = new Dictionary<string, Color>(source.colors);
        }

        public void SetColor(string property, Color value) { colors[property] = value; }
    }

    public class Renderer : Component {
        public Material sharedMaterial;
        public Material material {
            // Returns the shared material itself, whereas Unity's material getter first replaces
            // it with a copy owned by this renderer.
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }
    }

    /// <summary>Nothing is drawn.</summary>
    public class ParticleSystem : Component {
        public void Play(bool withChildren = true) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ContextMenu : Attribute {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute {
        public string fileName, menuName;
    }
}
