using UnityEngine;

/// <summary>
/// The character's skins for each part and which of them the user has opened.
/// </summary>
public class SkinsCharacterManager : MonoBehaviour
{
    public static SkinsCharacterManager instance;

    public SkinCharacterInfo[] skins;

    void Awake()
    {
        instance = this;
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
