// Stand-in for the Unity engine (not Unity's code): Resources, TextAsset and JsonUtility, written from Unity's documented behaviour.
// Text assets and ScriptableObject assets are files under src/Resources (copied beside the program); a ScriptableObject asset is
// a JSON of its serialized fields. Prefabs are registered in code (EngineLoop.RegisterResource), the editor's asset database being the host's part.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Registered.TryGetValue(path, out var asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (loaded.TryGetValue((path, systemTypeInstance), out asset) && asset) return asset;
            string directory = Path.GetDirectoryName(Path.Combine(Folder, path));
            string file = Directory.Exists(directory)
                ? Directory.GetFiles(directory, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta")) : null;
            if (file == null) return null;
            string text = File.ReadAllText(file);
            // Files are turned into assets only for a concrete ScriptableObject type or for text.
            // Any other requested type gives null here even when a matching file exists, whereas
            // Unity also loads textures, audio and other imported assets.
            if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
            {
                var instance = ScriptableObject.CreateInstance(systemTypeInstance);
                JsonUtility.FromJsonOverwrite(text, instance);
                asset = instance;
            }
            else if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(text);
            else return null;
            asset.name = Path.GetFileName(path);
            return loaded[(path, systemTypeInstance)] = asset;
        }

        internal static void Reset() { Registered.Clear(); loaded.Clear(); }
    }

    public static class JsonUtility
    {
        // Unity's rules: public and [SerializeField] fields, no properties; references to engine objects are not read.
        sealed class FieldRules : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization) =>
                Serialization.Fields(type).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Select(f =>
                {
                    var property = CreateProperty(f, memberSerialization);
                    property.Readable = property.Writable = true;
                    return property;
                }).ToList();
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldRules(), ObjectCreationHandling = ObjectCreationHandling.Replace };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);
    }
}
