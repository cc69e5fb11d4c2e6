/*
 * Drives the button that buys a random unlock on the character-skin page currently open in the
 * CharacterMenu found at Start. Refresh reads the opened and total part counts from
 * SkinsCharacterManager, then sets the price, which labels show, the button colour and whether a
 * click is accepted. Click unlocks a cell, charges the coins and disables itself until Refresh
 * runs again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonRandomUnlockCharacterSkin : MonoBehaviour {

    public TextCentered textPrice;
    public Text textRandomUnlock;
    public Text textAllUnlocked;

    [Header("Colors")]
    public Color colorGreen;
    public Color colorRed;
    public Color colorGray;
    public Color colorBlue;

    CharacterMenu characterMenu;
    Button btn;

    int price;
    bool isClicked = true;

	// Use this for initialization
	void Start () {
        characterMenu = FindObjectOfType<CharacterMenu>();
        btn = GetComponent<Button>();
        Refresh();
	}

    public void Refresh ()
    {
        textAllUnlocked.gameObject.SetActive(false);
        if (characterMenu)
        {
            SkinCharacterPartType type = characterMenu.GetCurrentPageType();
            int count = SkinsCharacterManager.instance.GetCountPartsOpened(type);
            int countParts = SkinsCharacterManager.instance.GetCountParts(type);
            if (count >= countParts)
            {
                btn.image.color = colorGray;
                textAllUnlocked.gameObject.SetActive(true);
                textRandomUnlock.gameObject.SetActive(false);
                textPrice.gameObject.SetActive(false);
                isClicked = false;
            }
            else
            {
                // The price rises by 100 for every three parts already opened: 0 to 2 opened cost
                // 100 and 3 to 5 cost 200; 7 opened gives (7/3+1)*100 = 300.
                price = (count / 3 + 1) * 100;
                textPrice.SetText("" + price);
                textAllUnlocked.gameObject.SetActive(false);
                textRandomUnlock.gameObject.SetActive(true);
                textPrice.gameObject.SetActive(true);
                // With too few coins the button stays visible but turns red and refuses clicks.
                if (PlayerManager.instance.data.coins >= price)
                {
                    btn.image.color = colorGreen;
                    isClicked = true;
                }
                else
                {
                    btn.image.color = colorRed;
                    isClicked = false;
                }
            }
        }
    }

    public void Click ()
    {
        if (isClicked)
        {
            if (characterMenu)
            {
                characterMenu.UnlockRandomCell ();
                PlayerManager.instance.IncCoins(-price);
            }
            // Greys and locks the button after a purchase; only Refresh re-enables it, with a
            // recalculated price.
            btn.image.color = colorGray;
            isClicked = false;
        }
    }

    void ActiveClicked ()
    {
        isClicked = true;
    }

}
