using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stacks feed entries in a column. Each entry slides toward its slot just below the entries listed
/// before it.
/// </summary>
public class PanelKilledInfo : MonoBehaviour
{
    public TextKilledInfo prefabTextKilledInfo;
    public TextMiddleInformation prefabTextMiddleInformation;

    private List<RectTransform> list = new List<RectTransform>();

    /// <summary>
    /// Bottom of the stack as of the last Update, so a new entry appears at the end of the column
    /// and not at the top.
    /// </summary>
    private float lastY = 0;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void AddedTextKilled(string killerName, string killedName, Sprite iconGun)
    {
        TextKilledInfo tki = Instantiate(prefabTextKilledInfo, transform);
        tki.SetText(killerName, killedName, iconGun);
        RectTransform rt = tki.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(0, lastY);
        list.Add(rt);
    }
    public void AddedTextFlag(BasePlayer player, string postStr)
    {
        // With no player given, the text uses team 1's colour and the name "Unknown".
        int playerTeam = 1;
        string playerName = "Unknown";
        if (player)
        {
            playerTeam = player.teamId;
            playerName = player.playerName;
        }
        TextMiddleInformation tmi = Instantiate(prefabTextMiddleInformation, transform);
        tmi.SetText(playerName + " " + postStr, MultiplayerGameManager.GetColorFromTeam(playerTeam));
        RectTransform rt = tmi.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(0, lastY);
        list.Add(rt);
    }

    // Update is called once per frame
    void Update()
    {
#if UNITY_EDITOR
        // Test entries for the editor only; a built game takes no such keys.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            AddedTextKilled("test test test " + UnityEngine.Random.Range(0, 1000), "awdasegh", null);
        }
        else if (Input.GetKeyDown(KeyCode.X))
        {
            AddedTextFlag(null, "CAPTURE FLAG");
        }
#endif

        // Slots are rebuilt every frame from list order, so removing an entry lets the entries
        // below slide up.
        float posY = 0;
        foreach (RectTransform rt in list)
        {
            // At 300 units per second, an entry 30 units from its slot settles in 0.1 s.
            rt.anchoredPosition = Vector2.MoveTowards(rt.anchoredPosition, new Vector2(0, posY), 300 *  Time.deltaTime);
            posY -= rt.sizeDelta.y;
        }
        lastY = posY;
    }

    /// <summary>
    /// Removes this entry from the list as well as destroying it, so Update stops positioning the
    /// destroyed transform.
    /// </summary>
    public void RemoveText(RectTransform rt)
    {
        list.Remove(rt);
        Destroy(rt.gameObject);
    }
}
