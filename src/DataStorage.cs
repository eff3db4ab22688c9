using System.IO;
using UnityEngine;

public class DataStorage
{
    /// <summary>
    /// Save the T data in filename
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="data"></param>
    /// <param name="filename"></param>
    public static void SaveToFile<T>(T data, string filename)
    {
        try
        {
            // Serialize to JSON
            string jsonData = JsonUtility.ToJson(data, true);
            File.WriteAllText(filename, jsonData);
        }
        catch (System.Exception e)
        {
            Debug.LogErrorFormat("Exception writting file {0}: {1}", filename, e.Message);
        }
    }

    public static T LoadFromFile<T>(string filename)
    {
        try
        {
            // Read from file
            string jsonData = File.ReadAllText(filename);

            // Deserialize from Json
            T deserializedData = JsonUtility.FromJson<T>(jsonData);

            return deserializedData;
        }
        catch (System.Exception e)
        {
            Debug.LogErrorFormat("Exception reading file: {0}: {1}", filename, e.Message);
        }

        return default(T);
    }
}
