using UnityEngine;

/// <summary>
/// Singleton holding the game modes and the one the user picked.
/// </summary>
public class ModesManager : MonoBehaviour
{
    public static ModesManager instance = null;

    public GameModeInfo[] modes;
    public int selectedIndexMode;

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

    public GameModeInfo GetCurrentMode()
    {
        return modes[selectedIndexMode];
    }
}
