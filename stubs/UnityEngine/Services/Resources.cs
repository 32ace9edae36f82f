// Stands in for the engine's Resources and ScriptableObject: assets read from <dataPath>/Resources/NAME.json.
using System;
using System.IO;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public static class Resources
    {
        // Only ScriptableObject assets exist here: filled from the JSON file by JsonUtility's rules.
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(Application.dataPath, "Resources", path + ".json");
            if (!typeof(ScriptableObject).IsAssignableFrom(typeof(T)) || !File.Exists(file)) return null;
            var asset = ScriptableObject.CreateInstance(typeof(T));
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            asset.name = Path.GetFileName(path);
            return (T)(Object)asset;
        }

        public static Object GetBuiltinResource(Type type, string path) => type == typeof(Font) ? new Font { name = path } : null;
    }
}
