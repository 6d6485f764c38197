// Stand-in for Easy Save 3 (ES3): keys kept as JSON in one save file under Application.persistentDataPath.
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class ES3
{
    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "SaveFile.es3"); } }

    static JsonObject ReadFile()
    {
        return File.Exists(FilePath) ? (JsonObject)JsonNode.Parse(File.ReadAllText(FilePath)) : new JsonObject();
    }

    public static void Save<T>(string key, T value)
    {
        JsonObject data = ReadFile();
        // Stores the bare value, without the __type and value wrapper ES3 writes around each key.
        data[key] = JsonSerializer.SerializeToNode(value);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, data.ToJsonString());
    }

    public static T Load<T>(string key, T defaultValue)
    {
        JsonObject data = ReadFile();
        return data.TryGetPropertyValue(key, out JsonNode node) ? node.Deserialize<T>() : defaultValue;
    }
}
