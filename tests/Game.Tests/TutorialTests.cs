/*
 * Tests for the tutorial scene. Build assembles the floor, the TutorialGameManager with its spawn
 * point, arrows and five bots, and the MenuInTutorial canvas, then returns the local player. Each
 * test then drives the steps through the menu methods or the Next button. The joysticks are
 * pressed with Hold, and the loop runs until a text or object shows. The fields keep what Build
 * made so that the assertions can reach it, and mainMenuLoaded records whether the "MainMenu"
 * scene was requested.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : SceneTest
{
    MenuInTutorial menu;
    TutorialGameManager manager;
    bool mainMenuLoaded;

    /// <summary>The tutorial scene: floor, five bots, the manager with its spawn point and arrows, and the menu.</summary>
    UserPlayer Build()
    {
        // Loading "MainMenu" only sets the flag, so the final test can check when the tutorial
        // leaves without leaving the scene.
        SceneManager.RegisterBuilder("MainMenu", () => mainMenuLoaded = true);
        MatchScene.Managers(ModeGame.DeathMatch, 5);
        MatchScene.Root("PlayerManager").AddComponent<PlayerManager>();
        MatchScene.Prefabs();
        MatchScene.Ground(-12, 12, 0);
        Ragdoll ragdoll = Resources.Load<GameObject>("UserPlayer").GetComponent<BasePlayer>().prefabRagdoll;

        GameObject managerGo = MatchScene.Root("TutorialGameManager");
        managerGo.AddComponent<AudioSource>();
        manager = managerGo.AddComponent<TutorialGameManager>();
        manager.spawnPoint = MatchScene.Child(managerGo, "spawnPoint", -8, 0.1f).transform;
        manager.arrows1 = MatchScene.Child(managerGo, "arrows1");
        manager.targetArrows1 = MatchScene.Child(manager.arrows1, "target", -2, 0).transform;
        manager.bots = MatchScene.Child(managerGo, "bots");
        BotTutorial prefabBot = MatchScene.PrefabPlayer<BotTutorial>("BotTutorial", ragdoll);
        // The five bots stand at x = 2 to 6, to the right of the spawn point at -8, and each gets
        // its own view id from 100 to 104.
        for (int i = 0; i < 5; i++)
        {
            BotTutorial bot = Object.Instantiate(prefabBot, manager.bots.transform);
            bot.transform.position = new Vector3(2 + i, 0, 0);
            bot.photonView.viewID = 100 + i;
        }

        GameObject canvas = MatchScene.Root("MenuInTutorial");
        menu = canvas.AddComponent<MenuInTutorial>();
        menu.panelPreGame = MatchScene.Child(canvas, "panelPreGame", 0, 0, true);
        menu.playerBulletsUI = MatchScene.Add<PlayerBulletsUI>(canvas, "playerBulletsUI");
        menu.playerBulletsUI.imageMiniIcon = MatchScene.Add<Image>(menu.playerBulletsUI.gameObject, "imageMiniIcon");
        menu.playerBulletsUI.textCountBullets = MatchScene.Add<Text>(menu.playerBulletsUI.gameObject, "textCountBullets");
        menu.playerBulletsUI.rtBulletIcon = MatchScene.Child(menu.playerBulletsUI.gameObject, "bulletIcon", 0, 0, true).GetComponent<RectTransform>();
        menu.joystickMove = MatchScene.Joystick<MoveJoystick>(canvas, "joystickMove", 300);
        menu.joystickAim = MatchScene.Joystick<AimingJoystick>(canvas, "joystickAim", 1600);
        menu.buttonReload = MatchScene.Add<Button>(canvas, "buttonReload").gameObject;
        menu.textStep0 = MatchScene.Child(canvas, "textStep0");
        menu.textStep1 = MatchScene.Child(canvas, "textStep1");
        menu.textStep1_1 = MatchScene.Child(canvas, "textStep1_1");
        menu.textStep1_2 = MatchScene.Child(canvas, "textStep1_2");
        menu.textStep2 = MatchScene.Child(canvas, "textStep2");
        menu.textStep2_1 = MatchScene.Add<Text>(canvas, "textStep2_1");
        menu.textStep3 = MatchScene.Child(canvas, "textStep3");
        menu.buttonNextStep = MatchScene.Add<Button>(canvas, "buttonNextStep").gameObject;
        // The button is wired to StartStep1 here, so clicking it is the same as calling that
        // method.
        menu.buttonNextStep.GetComponent<Button>().onClick.AddListener(menu.StartStep1);
        MatchScene.Activate();
        Frames(2);
        return UserPlayer.LocalPlayerInstance;
    }

    /// <summary>
    /// The press lands at the stick's centre plus (dx, dy). A dx of 100 pushes fully right, while
    /// (0, 0) only touches the stick.
    /// </summary>
    static void Hold(GameObject stick, float dx, float dy)
    {
        Vector3 c = stick.transform.position;
        stick.GetComponent<EventTrigger>().OnPointerDown(Touch(c.x + dx, c.y + dy));
    }

    [Fact]
    public void IntroShowsOnlyItsTextAndTheNextButtonStartsTheMoveStep()
    {
        Build();
        Assert.True(menu.textStep0.activeSelf && menu.buttonNextStep.activeSelf);
        Assert.False(menu.joystickMove.activeSelf || menu.joystickAim.activeSelf || menu.buttonReload.activeSelf);

        menu.buttonNextStep.GetComponent<Button>().onClick.Invoke();
        Frames(1);
        Assert.True(manager.arrows1.activeSelf && menu.joystickMove.activeSelf && menu.textStep1_1.activeSelf);
        Assert.False(menu.textStep0.activeSelf || menu.buttonNextStep.activeSelf);
        Hold(menu.joystickMove, 0, 0);
        // Any touch on the move stick hides the hint text, even one that does not push.
        Assert.False(menu.textStep1_1.activeSelf);
    }

    [Fact]
    public void ReachingTheArrowsStartsTheShootingStepWithItsOwnAmmoCounter()
    {
        UserPlayer user = Build();
        menu.StartStep1();
        Frames(1);
        // The bots stay hidden until the shooting step.
        Assert.False(manager.bots.activeSelf);
        Hold(menu.joystickMove, 100, 0);
        Assert.True(EngineLoop.Run(5f, () => menu.joystickAim.activeSelf));
        // Walking right from the spawn at -8, the player must stop near the arrow target at -2
        // when the step changes.
        Assert.InRange(user.transform.position.x, -3f, -1f);
        Assert.True(menu.buttonReload.activeSelf && manager.bots.activeSelf && menu.textStep1_2.activeSelf);
        Assert.False(manager.arrows1.activeSelf);
        Frames(1);
        // The tutorial's ammo reads 7 with an infinite reserve.
        Assert.Equal("7/∞", menu.playerBulletsUI.textCountBullets.text);

        Hold(menu.joystickAim, 100, 0);
        Assert.False(menu.textStep1_2.activeSelf);
        Seconds(1f);
        // One second of aiming at the bots spends two shots, from 7 down to 5.
        Assert.Equal("5/∞", menu.playerBulletsUI.textCountBullets.text);
    }

    [Fact]
    public void FiveBotsShotDeadEndTheTutorialAndReturnToTheMainMenu()
    {
        UserPlayer user = Build();
        Assert.Equal(manager.spawnPoint.position.x, user.transform.position.x, 2);
        menu.StartStep1();
        menu.StartStep2();
        Frames(2);

        Hold(menu.joystickAim, 100, 0);
        Assert.True(EngineLoop.Run(60f, () => menu.textStep2_1.text == "1/5"));
        // The kill shot plays shot_Pistol1 at near-full volume, between 0.9 and 1.
        Assert.Equal("shot_Pistol1", manager.audioSource.lastPlayedClip.name);
        Assert.InRange(manager.audioSource.lastPlayedVolume, 0.9f, 1f);
        Assert.True(EngineLoop.Run(60f, () => menu.textStep2_1.text == "5/5"));
        Assert.False(menu.textStep3.activeSelf);
        Seconds(1.05f);
        // The closing text appears about one second after the fifth kill, and the aim stick and
        // reload button are then hidden.
        Assert.True(menu.textStep3.activeSelf);
        Assert.False(menu.joystickAim.activeSelf || menu.buttonReload.activeSelf);
        Assert.True(PlayerManager.instance.data.isTutorialCompleted);
        Seconds(1.9f);
        Assert.False(mainMenuLoaded);
        Seconds(0.2f);
        // The main menu loads between 2.95 s and 3.15 s after the fifth kill.
        Assert.True(mainMenuLoaded);
    }
}
