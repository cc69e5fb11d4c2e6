/*
 * Keeps one profile across scenes. The first instance survives scene loads and reads the saved
 * JSON, and later copies destroy themselves. IncCoins and EndTutorial each write the whole profile
 * back to disk at once.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Singleton holding the user's profile, saved as JSON in PlayerData.gd under persistentDataPath.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    public static PlayerManager instance = null;

    public PlayerData data = new PlayerData();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            // Only the surviving instance loads, so a duplicate never reads the file or replaces
            // the profile.
            Load();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A missing or broken file leaves the new profile.
    /// </summary>
    void Load()
    {
        if (File.Exists(GetSavedFilename()))
        {
            try
            {
                PlayerData loaded = JsonUtility.FromJson<PlayerData>(File.ReadAllText(GetSavedFilename()));
                // A null result keeps the default profile in the same way a missing file does.
                if (loaded != null)
                    data = loaded;
            }
            catch (Exception)
            {
            }
        }
    }

    void Save()
    {
        // Overwrites the whole file with the current profile on every call.
        File.WriteAllText(GetSavedFilename(), JsonUtility.ToJson(data));
    }

    string GetSavedFilename()
    {
        return Application.persistentDataPath + "/PlayerData.gd";
    }

    public int GetCountStars()
    {
        return data.stars;
    }

    public void IncCoins(int value)
    {
        data.coins += value;
        Save();
    }

    public void EndTutorial()
    {
        data.isTutorialCompleted = true;
        Save();
    }
}
