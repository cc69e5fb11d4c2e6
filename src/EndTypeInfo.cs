/// <summary>
/// A way a match ends: the first player or team to reach limit (kills, or flags in CaptureFlags) wins.
/// </summary>
[System.Serializable]
public class EndTypeInfo {
    public string name;
    public int limit;
}
