/*
 * Keeps one persistent WeaponsManager that owns the weapon list and the nested weapon, part and
 * skin catalogue. It stores each skin's open and selected flags as JSON in the persistent data
 * folder. Awake registers the first instance, keeps it across scene loads and loads the saved
 * flags. Every public method that changes a flag writes the whole catalogue back through Save.
 * Lookups walk the nested arrays and match by name, or by object reference when mapping a skin
 * back to its weapon and part.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Wrapper type, because JsonUtility needs an object at the top level and cannot serialise a bare
/// list.
/// </summary>
[Serializable]
public class WeaponSkinDataList
{
    public List<WeaponSkinData> items;
}

public class WeaponsManager : MonoBehaviour {

    public WeaponInfo[] weapons;
    public WeaponSkinsInfo[] skins;

    /// <summary>
    /// Singleton slot filled by the first instance's Awake; any later copy destroys its own
    /// GameObject.
    /// </summary>
    public static WeaponsManager instance = null;


    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Load();
        } else
        {
            Destroy(gameObject);
        }
    }

	// Use this for initialization
	void Start () {

	}
	
	/// <summary>
	/// Restores catalogue defaults, where default-open skins become open and selected and the rest
	/// become closed and unselected, then overwrites the save file.
	/// </summary>
	public void ResetData ()
    {
        foreach (WeaponSkinsInfo skinWeapon in skins)
        {
            foreach (WeaponPartInfo partInfo in skinWeapon.parts)
            {
                foreach (WeaponSkinInfo info in partInfo.skins)
                {
                    info.isOpen = info.isDefaultOpen;
                    info.isSelected = info.isDefaultOpen;
                }
            }
        }
        Save();
    }

    void Load()
    {
        // Defaults are applied first, so a skin that has no saved record keeps its default state.
        foreach (WeaponSkinsInfo skinWeapon in skins)
        {
            foreach (WeaponPartInfo partInfo in skinWeapon.parts)
            {
                foreach (WeaponSkinInfo info in partInfo.skins)
                {
                    info.isOpen = info.isDefaultOpen;
                    info.isSelected = info.isDefaultOpen;
                }
            }
        }

        if (File.Exists(GetSavedFilenameWeapons()))
        {
            List<WeaponSkinData> items = null;
            try
            {
                WeaponSkinDataList data = JsonUtility.FromJson<WeaponSkinDataList>(File.ReadAllText(GetSavedFilenameWeapons()));
                if (data != null)
                {
                    items = data.items;
                }
            }
            catch (Exception)
            {
                items = null;
            }
            if (items != null)
            {
                foreach (WeaponSkinsInfo ws in skins)
                {
                    foreach (WeaponPartInfo part in ws.parts)
                    {
                        foreach (WeaponSkinInfo info in part.skins)
                        {
                            // Records match on the weapon, part and skin name triple; unmatched
                            // records are ignored, and when several records match the same skin,
                            // the last one wins.
                            foreach (WeaponSkinData item in items)
                            {
                                if (ws.nameWeapon == item.weaponName && part.namePart == item.partName && info.name == item.skinName)
                                {
                                    info.isSelected = item.isSelected;
                                    info.isOpen = item.isOpen;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                ResetData();
            }

        }
        else
        {
            ResetData();
        }
    }

    /// <summary>
    /// Writes one record per skin in catalogue order and replaces the whole file on each call.
    /// </summary>
    void Save()
    {
        List<WeaponSkinData> items = new List<WeaponSkinData>();
        foreach (WeaponSkinsInfo ws in skins)
        {
            foreach (WeaponPartInfo part in ws.parts)
            {
                foreach (WeaponSkinInfo info in part.skins)
                {
                        WeaponSkinData item = new WeaponSkinData();
                        item.weaponName = ws.nameWeapon;
                        item.partName = part.namePart;
                        item.skinName = info.name;
                        item.isOpen = info.isOpen;
                        item.isSelected = info.isSelected;
                        items.Add(item);
                }
            }
        }
        WeaponSkinDataList data = new WeaponSkinDataList();
        data.items = items;
        File.WriteAllText(GetSavedFilenameWeapons(), JsonUtility.ToJson(data));
    }

    string GetSavedFilenameWeapons()
    {
        // Logs the path on every call, so each Load and Save prints it.
        Debug.Log(Application.persistentDataPath + "/WeaponsData.gd");
        return Application.persistentDataPath + "/WeaponsData.gd";
    }

    /// <summary>
    /// Returns the first weapon with that upgrade type, or null when none matches.
    /// </summary>
    public WeaponInfo GetWeaponInfo (UpgradeType upgradeType)
    {
        foreach (WeaponInfo info in weapons)
        {
            if (info.upgradeType == upgradeType)
            {
                return info;
            }
        }
        return null;
    }

    public WeaponInfo GetWeaponInfo(string name)
    {
        foreach (WeaponInfo info in weapons)
        {
            if (info.name == name)
            {
                return info;
            }
        }
        return null;
    }


    public WeaponInfo GetDefaultWeaponInfo()
    {
        return GetWeaponInfo("Pistol1");
    }

    public WeaponInfo GetRandomWeaponInfo()
    {
        // The integer Range excludes its upper bound and starts at 1, so index 0 is never picked;
        // with 4 weapons the result is index 1, 2 or 3.
        int index = UnityEngine.Random.Range(1, weapons.Length);
        return weapons[index];
    }

    public WeaponSkinInfo GetWeaponSkinInfo(string nameWeapon, string namePart, string nameSkin)
    {
        // An empty weapon name returns null without searching.
        if (nameWeapon.Length > 0)
        {
            foreach (WeaponSkinsInfo ws in skins)
            {
                if (ws.nameWeapon == nameWeapon)
                {
                    foreach (WeaponPartInfo part in ws.parts)
                    {
                        if (part.namePart == namePart)
                        {
                            foreach (WeaponSkinInfo info in part.skins)
                            {
                                if (info.name == nameSkin)
                                {
                                    return info;
                                }
                            }
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Collects every skin whether open or not, shuffles them, then removes random entries until
    /// count remain. A count at or above the total returns all skins shuffled, and a count of 0
    /// returns an empty list.
    /// </summary>
    public List<WeaponSkinInfo> GetRandomSkins(int count)
    {
        List<WeaponSkinInfo> list = new List<WeaponSkinInfo>();
        foreach (WeaponSkinsInfo ws in skins)
        {
            foreach (WeaponPartInfo part in ws.parts)
            {
                foreach (WeaponSkinInfo info in part.skins)
                {
                    list.Add(info);
                }
            }
        }
        // Each skin draws one random key, so the shuffle's order stays consistent while it sorts.
        list = list.OrderBy((WeaponSkinInfo a) => UnityEngine.Random.Range(0f, 1f)).ToList();
        while (list.Count > count)
        {
            list.RemoveAt(UnityEngine.Random.Range(0, list.Count));
        }
        return list;
    }

    /// <summary>
    /// Within the first part of the named weapon whose name matches, selects the skin whose name
    /// equals info's and deselects the others. The file is saved even when nothing matched.
    /// </summary>
    public void SetSelectedSkin(string nameWeapon, string namePart, WeaponSkinInfo info)
    {
        foreach (WeaponSkinsInfo ws in skins)
        {
            if (ws.nameWeapon == nameWeapon)
            {
                foreach (WeaponPartInfo part in ws.parts)
                {
                    if (part.namePart == namePart)
                    {
                        foreach (WeaponSkinInfo skin in part.skins)
                        {
                            // Matching is by name, so info does not have to be the same object as
                            // the catalogue entry.
                            skin.isSelected = skin.name == info.name;
                        }
                        break;
                    }
                }
            }
        }
        Save();
    }

    /// <summary>
    /// Changes only this skin's flag; its siblings keep their current selection.
    /// </summary>
    public void SetSelectedSkin(WeaponSkinInfo info, bool value)
    {
        info.isSelected = value;
        Save();
    }

    /// <summary>
    /// Compares by reference, so a skin object that is not in the catalogue, such as a copy, yields
    /// null; GetPartName works the same way.
    /// </summary>
    public string GetWeaponName(WeaponSkinInfo skinInfo)
    {
        foreach (WeaponSkinsInfo ws in skins)
        {
            foreach (WeaponPartInfo part in ws.parts)
            {
                foreach (WeaponSkinInfo info in part.skins)
                {
                    if (info == skinInfo)
                    {
                        return ws.nameWeapon;
                    }
                }
            }
        }
        return null;
    }

    public string GetPartName(WeaponSkinInfo skinInfo)
    {
        foreach (WeaponSkinsInfo ws in skins)
        {
            foreach (WeaponPartInfo part in ws.parts)
            {
                foreach (WeaponSkinInfo info in part.skins)
                {
                    if (info == skinInfo)
                    {
                        return part.namePart;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first selected skin in catalogue order, or null when none is selected or the
    /// names do not match.
    /// </summary>
    public WeaponSkinInfo GetSelectedWeaponSkinInfo(string nameWeapon, string namePart)
    {
        if (nameWeapon.Length > 0)
        {
            foreach (WeaponSkinsInfo ws in skins)
            {
                if (ws.nameWeapon == nameWeapon)
                {
                    foreach (WeaponPartInfo part in ws.parts)
                    {
                        if (part.namePart == namePart)
                        {
                            foreach (WeaponSkinInfo info in part.skins)
                            {
                                if (info.isSelected == true)
                                {
                                    return info;
                                }
                            }
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true only when the skin was closed before, so a repeat unlock returns false; the
    /// file is saved in both cases.
    /// </summary>
    public bool UnlockSkin (string nameWeapon, string namePart, WeaponSkinInfo info)
    {
        bool result = info.isOpen;
        info.isOpen = true;
        Save();
        return !result;
    }

    /// <summary>
    /// Picks uniformly among all of the part's skins, open or not; a matching part with no skins is
    /// skipped, and null results when no other part matches.
    /// </summary>
    public WeaponSkinInfo GetRandomWeaponSkinInfo(string nameWeapon, string namePart)
    {
        if (nameWeapon.Length > 0)
        {
            foreach (WeaponSkinsInfo ws in skins)
            {
                if (ws.nameWeapon == nameWeapon)
                {
                    foreach (WeaponPartInfo part in ws.parts)
                    {
                        if (part.namePart == namePart && part.skins.Length > 0)
                        {
                            int index = UnityEngine.Random.Range(0, part.skins.Length);
                            return part.skins[index];
                        }
                    }
                }
            }
        }
        return null;
    }

}
