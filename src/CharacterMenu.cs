using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The character menu; each page shows the skins of one part.
/// </summary>
public class CharacterMenu : MonoBehaviour
{
    public SkinCharacterPartType currentPageType;

    public SkinCharacterPartType GetCurrentPageType()
    {
        return currentPageType;
    }

    /// <summary>
    /// Opens one random closed skin of the current page's part, and the manager saves it.
    /// </summary>
    public void UnlockRandomCell()
    {
        List<SkinCharacterInfo> closed = new List<SkinCharacterInfo>();
        foreach (SkinCharacterInfo info in SkinsCharacterManager.instance.skins)
        {
            if (info.type == currentPageType && !info.isOpen)
                closed.Add(info);
        }
        if (closed.Count > 0)
        {
            closed[Random.Range(0, closed.Count)].isOpen = true;
            SkinsCharacterManager.instance.Save();
        }
    }
}
