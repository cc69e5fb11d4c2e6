/*
 * Runs the tutorial's on-screen flow through a static instance. Step 0 shows an intro with a next
 * button, step 1 enables the move joystick and arrows, and step 2 adds aiming, reload and bots.
 * Five kills lead to step 3, which closes out the tutorial and returns to the main menu. The
 * joysticks call the Hide methods on their first touch to remove the matching hint.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuInTutorial : MonoBehaviour
{
    public static MenuInTutorial instance;

    public GameObject panelPreGame;
    public PlayerBulletsUI playerBulletsUI;

    [Header("Controls:")]
    public GameObject joystickMove;
    public GameObject joystickAim;
    public GameObject buttonReload;

    [Header("Texts tutorial")]
    public GameObject textStep0;
    public GameObject textStep1;
    public GameObject textStep1_1;
	public GameObject textStep1_2;
    public GameObject textStep2;
    public Text textStep2_1;
    public GameObject textStep3;
    public GameObject buttonNextStep;

    int countKills = 0;
    int currentStep = 1;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        panelPreGame.gameObject.SetActive(true);

        StartStep0();
    }

    /// <summary>
    /// Hides every control and every step text except the intro and the next button.
    /// </summary>
    public void StartStep0()
    {
        joystickMove.SetActive(false);
        joystickAim.SetActive(false);
        buttonReload.SetActive(false);

        textStep0.SetActive(true);
        textStep1.SetActive(false);
        textStep1_1.SetActive(false);
		textStep1_2.SetActive(false);
        textStep2.SetActive(false);
        textStep3.SetActive(false);
        buttonNextStep.SetActive(true);
    }

    public void StartStep1()
    {
        // Looks up the tutorial manager on each call; the arrows are skipped when none is in the
        // scene.
        TutorialGameManager tm = FindObjectOfType<TutorialGameManager>();
        if (tm)
            tm.ShowArrows1();

        joystickMove.SetActive(true);

        textStep1_1.SetActive(true);
        textStep0.SetActive(false);
        buttonNextStep.SetActive(false);
    }

    public void EndStep1()
    {
    }

    public void StartStep2()
    {
        joystickAim.SetActive(true);
        buttonReload.SetActive(true);

		textStep1_2.SetActive(true);
        textStep2.SetActive(true);

        TutorialGameManager tm = FindObjectOfType<TutorialGameManager>();
        if (tm)
            tm.ShowBots();
    }

    public void EndStep2()
    {
    }

    public void StartStep3()
    {
        joystickAim.SetActive(false);
        buttonReload.SetActive(false);

		textStep1_2.SetActive(false);
        textStep2.SetActive(false);
        textStep3.SetActive(true);

        // The final text stays up for 2 seconds before the main menu loads, while PlayerManager is
        // told straight away.
        Invoke("EndTutorial", 2);

        if(PlayerManager.instance)
            PlayerManager.instance.EndTutorial();
    }

    public void EndTutorial()
    {
        LoadingScreenManager.LoadScene("MainMenu");
    }

    public void IncCountKills()
    {
        countKills++;
        // Progress text such as 3/5; the fifth kill schedules step 3 one second later.
        textStep2_1.text = countKills + "/5";

        if(countKills >= 5)
            Invoke("StartStep3", 1);
    }

    public void HideTutorialText1()
    {
        textStep1_1.SetActive(false);
    }

    public void HideTutorialText2()
    {
        textStep1_2.SetActive(false);
    }
}
