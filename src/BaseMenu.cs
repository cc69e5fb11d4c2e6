/*
 * Each Awake overwrites the static instance; StateMainMenu calls Deactivate on every listed menu,
 * then shows mainMenu.
 */
using UnityEngine;

/// <summary>
/// Switches the main menu's screens.
/// </summary>
public class BaseMenu : MonoBehaviour
{
    public static BaseMenu instance;

    public GameObject mainMenu;
    public MenusMonoBehaviour[] menus;

    void Awake()
    {
        instance = this;
    }

    public void StateMainMenu()
    {
        foreach (MenusMonoBehaviour menu in menus)
            menu.Deactivate();
        mainMenu.SetActive(true);
    }
}
