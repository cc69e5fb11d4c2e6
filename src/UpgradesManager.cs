using UnityEngine;

/// <summary>
/// Singleton holding the upgrades. Values are percentages.
/// </summary>
public class UpgradesManager : MonoBehaviour
{
    public static UpgradesManager instance = null;

    public UpgradeInfo[] upgrades;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    UpgradeInfo GetUpgrade(UpgradeType type, UpgradeParamType paramType)
    {
        foreach (UpgradeInfo info in upgrades)
        {
            if (info.upgradeType == type && info.paramType == paramType && info.values.Length > 0)
            {
                return info;
            }
        }
        return null;
    }

    /// <summary>
    /// The value of the level the user has; 0 for an upgrade that isn't in the catalogue.
    /// </summary>
    public float GetValueForUpgrade(UpgradeType type, UpgradeParamType paramType)
    {
        UpgradeInfo info = GetUpgrade(type, paramType);
        if (info == null)
        {
            return 0f;
        }
        return info.values[Mathf.Clamp(info.currentLevel, 0, info.values.Length - 1)];
    }

    /// <summary>
    /// The value of a random level, for players other than the user.
    /// </summary>
    public float GetRandomValueForUpgrade(UpgradeType type, UpgradeParamType paramType)
    {
        UpgradeInfo info = GetUpgrade(type, paramType);
        if (info == null)
        {
            return 0f;
        }
        return info.values[Random.Range(0, info.values.Length)];
    }
}
