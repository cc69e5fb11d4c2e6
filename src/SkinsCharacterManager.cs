using System;
using System.IO;
using UnityEngine;

/// <summary>
/// JsonUtility cannot serialize a bare array as the top-level value, so the saved skins are wrapped
/// in this object.
/// </summary>
[Serializable]
public class SkinCharacterInfoList
{
    public SkinCharacterInfo[] items;
}

/// <summary>
/// The character's skins for each part and which of them the user has opened. That state is saved
/// as JSON in SkinsCharacterData.gd under persistentDataPath.
/// </summary>
public class SkinsCharacterManager : MonoBehaviour
{
    public static SkinsCharacterManager instance;

    public SkinCharacterInfo[] skins;

    void Awake()
    {
        instance = this;
        Load();
    }

    /// <summary>
    /// Skins are matched on their name and part. A missing or broken file leaves the catalogue as
    /// the scene gives it.
    /// </summary>
    void Load()
    {
        if (File.Exists(GetSavedFilename()))
        {
            try
            {
                SkinCharacterInfoList data = JsonUtility.FromJson<SkinCharacterInfoList>(File.ReadAllText(GetSavedFilename()));
                foreach (SkinCharacterInfo info in skins)
                {
                    foreach (SkinCharacterInfo item in data.items)
                    {
                        if (info.name == item.name && info.type == item.type)
                            info.isOpen = item.isOpen;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public void Save()
    {
        SkinCharacterInfoList data = new SkinCharacterInfoList();
        data.items = skins;
        File.WriteAllText(GetSavedFilename(), JsonUtility.ToJson(data));
    }

    string GetSavedFilename()
    {
        return Application.persistentDataPath + "/SkinsCharacterData.gd";
    }

    public int GetCountParts(SkinCharacterPartType type)
    {
        int count = 0;
        foreach (SkinCharacterInfo info in skins)
        {
            if (info.type == type)
                count++;
        }
        return count;
    }

    public int GetCountPartsOpened(SkinCharacterPartType type)
    {
        int count = 0;
        foreach (SkinCharacterInfo info in skins)
        {
            if (info.type == type && info.isOpen)
                count++;
        }
        return count;
    }
}
