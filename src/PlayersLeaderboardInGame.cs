/*
 * Base for an in-game scoreboard that folds and unfolds. Start caches the background, calls
 * PostRefreshLeaderboard if a game manager exists, and schedules a first Refresh one second later.
 * Subclasses supply the rows through AddedPlayer, Refresh, SetVisibleCells and ResetPlayer, and
 * keep heightShow in step with their content. Folding hides the rows before shrinking; unfolding
 * shows them only after growing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayersLeaderboardInGame : MonoBehaviour
{
    public TextPlayerScore prefabPlayerScore;
    protected Image imageBkg;
    protected RectTransform rtBkg;
    protected bool isShow = true;
    /// <summary>
    /// Both heights start at 50; subclasses raise heightShow as rows are added.
    /// </summary>
    protected float heightShow = 50;
    protected float heightHide = 50;
    private Coroutine coroutineResize;

    // Start is called before the first frame update
    public virtual void Start()
    {
        imageBkg = GetComponent<Image>();
        rtBkg = imageBkg.GetComponent<RectTransform>();
        if (MultiplayerGameManager.instance)
        {
            MultiplayerGameManager.instance.PostRefreshLeaderboard();
        }
        Invoke("RefreshFirst", 1);
    }
    void RefreshFirst()
    {
        Refresh();
    }
    public virtual void Refresh()
    {
    }
    public Vector2 GetPositionFromIndex(int index)
    {
        // Rows sit 33 units apart from y -67, so index 3 is at -166.
        return new Vector2(97, -67 - 33 * index);
    }

    
    public void ClickShowHide()
    {
        SetAnimatedShowHide(!isShow);
    }
    public void SetAnimatedShowHide(bool value, bool needAnimated = true)
    {
        isShow = value;
        // A resize still running is stopped so that two coroutines don't fight over the size.
        if (coroutineResize != null)
        {
            StopCoroutine(coroutineResize);
        }
        if (needAnimated)
        {
            if (isShow)
            {
                coroutineResize = StartCoroutine(RectTransformTo(0.2f, new Vector2(rtBkg.sizeDelta.x, heightShow)));
            }
            else
            {
                SetVisibleCells(false);
                coroutineResize = StartCoroutine(RectTransformTo(0.2f, new Vector2(rtBkg.sizeDelta.x, heightHide)));
            }
        }
        else
        {
            SetVisibleCells(isShow);
            rtBkg.sizeDelta = new Vector2(rtBkg.sizeDelta.x, isShow ? heightShow : heightHide);
        }
    }
    IEnumerator RectTransformTo(float time, Vector2 toSize)
    {
        float currentTime = 0;
        Vector2 fromSize = rtBkg.sizeDelta;

        do
        {
            // Lerps over the given time, then snaps to the target because the last step may stop
            // short of it.
            rtBkg.sizeDelta = Vector2.Lerp(fromSize, toSize, currentTime / time);
            currentTime += Time.deltaTime;

            yield return null;
        } while (currentTime <= time);
        rtBkg.sizeDelta = toSize;

        if (isShow)
        {
            SetVisibleCells(true);
        }

        yield return null;
    }
    public virtual void SetVisibleCells(bool value)
    {
    }


    public virtual void ResetPlayer(int userId)
    {
    }
    public virtual void AddedPlayer(BasePlayer player)
    {
     
    }
}
