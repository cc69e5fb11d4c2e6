using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads scenes for the menus and the match.
/// </summary>
public class LoadingScreenManager : MonoBehaviour
{
    public static void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
