/*
 * Animates an XP bar after a match. After a delay it fills from the player's stored XP toward that
 * XP plus the earned amount, at a rate that spans the counter's duration. It rolls over to the
 * next level each time the fill reaches that level's requirement. GoWithDelay sets up the state
 * that Update then drives, and each level-up pauses the fill for one second while the animator
 * plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedLevelBar : MonoBehaviour
{
    public Text textLevel;
    public RectTransform rtXp;
    public Text textXp;
	public AnimatedCounter counterEarnedXP;

    float currentValue;
    float needValue;
    float step;

    int currentLevel;
    int xpForNextLevel;

    Animator animator;

    bool isStart;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        SetValue(0);
    }

    void Update()
    {
        if (isStart == true)
        {            
            if (needValue != currentValue)
            {
                if (step > 0)
                    SetValue(Mathf.Min(needValue, currentValue + step * Time.deltaTime));
            }
        }
    }

    public void GoWithDelay(float durationHide, float durationCounter, float value, string format, string prefix, string postfix)
    {
		counterEarnedXP.GoWithDelay(durationHide, durationCounter, value, format, prefix, postfix);

        currentLevel = PlayerManager.instance.data.level;
        xpForNextLevel = PlayerManager.instance.data.GetCountXpOnLevel(currentLevel);

        currentValue = PlayerManager.instance.data.xp;
        needValue = currentValue + value;

        // Rate in XP per second: earning 50 over a 2-second counter gives a step of 25.
        step = Mathf.Abs(needValue - currentValue) / durationCounter;
        
        textLevel.text = "" + currentLevel;
        textXp.text = "" + (int)currentValue + "/" + xpForNextLevel;

        // The bar offset grows linearly with progress: empty sits at x -467 and full at -157.
        rtXp.anchoredPosition = new Vector2(-467 + (currentValue / xpForNextLevel) * 310, 0);

        // The fill stays idle until Go runs, durationHide seconds from now, even when an earlier
        // level-up left the bar running or about to resume.
        isStart = false;
        CancelInvoke("StartStart");
        Invoke("Go", durationHide);
    }

    void Go()
    {
        gameObject.SetActive(true);
        isStart = true;        
    }

    void SetValue(float value)
    {
        currentValue = value;

        textXp.text = "" + (int)currentValue + "/" + xpForNextLevel;

        // Rollover example: at 80/100 earning 50, needValue is 130. Once a frame pushes
        // currentValue to 100.3, both drop by 100, to 0.3 and 30, so after the pause the fill
        // resumes toward 30 on the new level.
        if (value >= xpForNextLevel)
        {
            needValue -= xpForNextLevel;
            currentValue -= xpForNextLevel;
            currentLevel++;
            xpForNextLevel = PlayerManager.instance.data.GetCountXpOnLevel(currentLevel);
            textLevel.text = "" + currentLevel;
            
            isStart = false;
            Invoke("StartStart", 1);
            animator.SetTrigger("newLevel");
        }

        rtXp.anchoredPosition = new Vector2(-467 + (currentValue / xpForNextLevel) * 310, 0);
    }

    void StartStart()
    {
        isStart = true;
    }
}
