using System.IO;
using UnityEngine;

/// <summary>
/// Keeps User.user in a JSON file under Application.persistentDataPath.
/// </summary>
public class SaveLoad : MonoBehaviour
{
    static string path
    {
        get { return Path.Combine(Application.persistentDataPath, "user.json"); }
    }

    // Loaded in Awake, so every Start finds User.user set.
    void Awake()
    {
        Load();
    }

    public static void Save()
    {
        File.WriteAllText(path, JsonUtility.ToJson(User.user));
        Debug.Log("Saved " + path);
    }

    public static void Load()
    {
        User.user = File.Exists(path) ? JsonUtility.FromJson<User>(File.ReadAllText(path)) : new User();
    }
}
