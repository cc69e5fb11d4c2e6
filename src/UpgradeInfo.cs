/// <summary>
/// One upgrade: its values in percent by level, and the level the user has bought.
/// </summary>
[System.Serializable]
public class UpgradeInfo {
    public UpgradeType upgradeType;
    public UpgradeParamType paramType;
    public float[] values;
    public int currentLevel;
}
