/// <summary>
/// One skin of a character part and whether the user has opened it.
/// </summary>
[System.Serializable]
public class SkinCharacterInfo {
    public string name;
    public SkinCharacterPartType type;
    public bool isOpen;
}
