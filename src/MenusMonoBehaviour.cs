/*
 * Base for menus: Escape calls the virtual Close, which is empty here, and Deactivate hides the
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenusMonoBehaviour : MonoBehaviour
{
    public virtual void Deactivate()
    {
        gameObject.SetActive(false);
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Close();
        }
    }

    public virtual void Close()
    {

    }
}
