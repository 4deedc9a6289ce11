/*
 * Saves and loads objects as JSON files in Application.persistentDataPath using Newtonsoft.Json.
 * LoadData returns default(T), which is null for reference types, when the file is missing.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Saves
{
    public static class Save
    {
        public static void SaveData(object data, string fileName) {
            var json = JsonConvert.SerializeObject(data);

            File.WriteAllText(Application.persistentDataPath + "/" + fileName, json);
        }

        public static T LoadData<T>(string fileName) {
            var path = Application.persistentDataPath + "/" + fileName;

            if (!File.Exists(path))
                return default;

            var json = File.ReadAllText(path);
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
