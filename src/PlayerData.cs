/// <summary>
/// The user's saved profile (PlayerData.gd under persistentDataPath).
/// </summary>
[System.Serializable]
public class PlayerData {
    public int level = 1;
    public int xp;
    public int coins;
    public int stars;
    public bool isTutorialCompleted;

    /// <summary>
    /// The xp that fills the bar of a level: 100 on level 1, 200 on level 2 and so on.
    /// </summary>
    public int GetCountXpOnLevel(int level) {
        return level * 100;
    }
}
