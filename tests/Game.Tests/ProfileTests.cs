/*
 * Tests for profile and menu scripts. Each test builds a small scene from scratch, attaches a
 * fresh PlayerManager with PlayerData through Profile where it needs one, activates the scene, and
 * advances the engine loop frame by frame or second by second. Assertions then check the displayed
 * text, colours and camera values at set moments. Persisted data goes through the per-test folder
 * set up by SceneTest, so saves from one test never reach another.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProfileTests : SceneTest
{
    /// <summary>
    /// Parameters left at their defaults give a level 1 player with no xp, coins or stars; the
    /// other tests override only the field they care about.
    /// </summary>
    static PlayerManager Profile(int level = 1, int xp = 0, int coins = 0, int stars = 0)
    {
        PlayerManager pm = MatchScene.Root("PlayerManager").AddComponent<PlayerManager>();
        pm.data = new PlayerData { level = level, xp = xp, coins = coins, stars = stars };
        return pm;
    }

    [Fact]
    public void XpBarCountsUpRollsOverTheLevelAndStopsAtTheEarnedTotal()
    {
        Profile(1, 50);
        GameObject go = MatchScene.Root("LevelBar");
        go.AddComponent<Animator>();
        AnimatedLevelBar bar = go.AddComponent<AnimatedLevelBar>();
        bar.textLevel = MatchScene.Add<Text>(go, "textLevel");
        bar.textXp = MatchScene.Add<Text>(go, "textXp");
        bar.rtXp = MatchScene.Child(go, "xp", 0, 0, true).GetComponent<RectTransform>();
        bar.counterEarnedXP = MatchScene.Add<AnimatedCounter>(go, "counter");
        bar.counterEarnedXP.text = MatchScene.Add<Text>(bar.counterEarnedXP.gameObject, "text");
        MatchScene.Activate();
        // The startup run lets the bar settle before the animation under test begins.
        Seconds(1.5f);
        Animator animator = go.GetComponent<Animator>();
        // Clearing the trigger here means the check after the rollover only passes if GoWithDelay
        // sets newLevel itself.
        animator.ResetTrigger("newLevel");

        // The call waits 0.5 s, then animates for 2 s, adding 120 xp to the 50 the profile holds.
        bar.GoWithDelay(0.5f, 2f, 120, "0", "+", " XP");
        Assert.Equal(("1", "50/100"), (bar.textLevel.text, bar.textXp.text));
        Seconds(0.45f);
        // At 0.45 s the delay has not yet run out, so neither the xp text nor the counter has
        // moved.
        Assert.Equal(("50/100", "+0 XP"), (bar.textXp.text, bar.counterEarnedXP.text.text));
        Seconds(0.9f);
        Assert.Equal("2", bar.textLevel.text);
        Assert.True(animator.IsTriggerSet("newLevel"));
        // The xp text must hold still through the next 0.8 s, so the count-up pauses after the
        // level-up.
        string paused = bar.textXp.text;
        Seconds(0.8f);
        Assert.Equal(paused, bar.textXp.text);
        Seconds(2f);
        // 50 + 120 = 170 xp. The first 100 fill level 1, which leaves 70 out of the 200 that level
        // 2 needs.
        Assert.Equal(("70/200", "+120 XP"), (bar.textXp.text, bar.counterEarnedXP.text.text));
        // The bar's x runs from -467 at empty across 310 units. Here 70/200 = 0.35, and -467 +
        // 0.35 × 310 = -358.5.
        Assert.Equal(-467 + 70f / 200f * 310, bar.rtXp.anchoredPosition.x, 2);
        Seconds(1f);
        // A further second changes nothing, so the count stops at the earned total and does not
        // overshoot it.
        Assert.Equal("70/200", bar.textXp.text);
    }

    [Fact]
    public void BadgeShowsUpgradesFirstThenAGiftThenNothingAndRefreshesWhenShown()
    {
        PlayerManager pm = Profile(stars: 2);
        ChestsManager chests = MatchScene.Root("ChestsManager").AddComponent<ChestsManager>();
        GameObject go = MatchScene.Root("Badge");
        AvailableIndicator badge = go.AddComponent<AvailableIndicator>();
        badge.objAvailable = MatchScene.Child(go, "available");
        badge.objGift = MatchScene.Child(go, "gift");
        MatchScene.Activate();
        Frames(1);
        // With two stars, the upgrade marker wins and the gift marker stays hidden.
        Assert.True(badge.objAvailable.activeSelf && !badge.objGift.activeSelf);

        pm.data.stars = 0;
        // Toggling the object off and on must re-evaluate the badge without an explicit Refresh
        // call. With no stars left, the gift marker shows.
        go.SetActive(false);
        go.SetActive(true);
        Assert.True(!badge.objAvailable.activeSelf && badge.objGift.activeSelf);

        // A gift time of now counts as a gift just taken, so after Refresh neither marker shows.
        chests.ticksLastGift = System.DateTime.Now.Ticks;
        badge.Refresh();
        Assert.False(badge.objAvailable.activeSelf || badge.objGift.activeSelf);
    }

    [Fact]
    public void RandomUnlockPricesByOpenedPartsColoursByCoinsAndOpensOnePart()
    {
        // 150 coins cover the first price of 100 but not the second unlock as well.
        PlayerManager pm = Profile(coins: 150);
        // The catalogue as the scene gives it, on every start.
        SkinsCharacterManager Skins()
        {
            SkinsCharacterManager manager = MatchScene.Root("SkinsCharacterManager").AddComponent<SkinsCharacterManager>();
            manager.skins = new[]
            {
                new SkinCharacterInfo { name = "h1", type = SkinCharacterPartType.Head, isOpen = true },
                new SkinCharacterInfo { name = "h2", type = SkinCharacterPartType.Head },
                new SkinCharacterInfo { name = "h3", type = SkinCharacterPartType.Head },
                new SkinCharacterInfo { name = "b1", type = SkinCharacterPartType.Body, isOpen = true },
            };
            return manager;
        }
        SkinsCharacterManager skins = Skins();
        GameObject menuGo = MatchScene.Root("CharacterMenu");
        CharacterMenu menu = menuGo.AddComponent<CharacterMenu>();
        GameObject go = MatchScene.Child(menuGo, "button", 0, 0, true);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        ButtonRandomUnlockCharacterSkin button = go.AddComponent<ButtonRandomUnlockCharacterSkin>();
        button.textPrice = MatchScene.Add<TextCentered>(go, "price");
        button.textPrice.text = MatchScene.Add<Text>(button.textPrice.gameObject, "text");
        button.textRandomUnlock = MatchScene.Add<Text>(go, "textRandomUnlock");
        button.textAllUnlocked = MatchScene.Add<Text>(go, "textAllUnlocked");
        (button.colorGreen, button.colorRed, button.colorGray) = (Color.green, Color.red, Color.gray);
        MatchScene.Activate();
        Frames(1);
        Image image = go.GetComponent<Image>();
        // With one head of three open, the price reads 100 and the button is green because the
        // player can afford it.
        Assert.Equal(("100", Color.green), (button.textPrice.text.text, image.color));

        button.Click();
        // A click opens one of the closed heads and spends the 100 coins, leaving 50.
        Assert.Equal(2, skins.GetCountPartsOpened(SkinCharacterPartType.Head));
        Assert.Equal(50, pm.data.coins);
        // The manager is rebuilt from a catalogue where only h1 is open. A count of 2 afterwards
        // can therefore only come from the saved state.
        Object.DestroyImmediate(skins.gameObject);
        skins = Skins();
        MatchScene.Activate();
        Assert.Equal(2, skins.GetCountPartsOpened(SkinCharacterPartType.Head));
        // Right after the restart and before any Refresh, the button shows gray, and a click
        // spends nothing.
        Assert.Equal(Color.gray, image.color);
        button.Click();
        Assert.Equal(50, pm.data.coins);

        button.Refresh();
        // After Refresh the next price is beyond the 50 coins left, so the colour is red.
        Assert.Equal(Color.red, image.color);
        menu.currentPageType = SkinCharacterPartType.Body;
        // On the body page the only body part is already open, so the button turns gray, the
        // all-unlocked text shows and the price hides.
        button.Refresh();
        Assert.Equal(Color.gray, image.color);
        Assert.True(button.textAllUnlocked.gameObject.activeSelf && !button.textPrice.gameObject.activeSelf);

        // An unparsable save file must not stop loading. The rebuilt manager falls back to the
        // catalogue's own open flags, which give one open head.
        System.IO.File.WriteAllText(Application.persistentDataPath + "/SkinsCharacterData.gd", "{ broken");
        Object.DestroyImmediate(skins.gameObject);
        skins = Skins();
        MatchScene.Activate();
        Assert.Equal(1, skins.GetCountPartsOpened(SkinCharacterPartType.Head));
    }

    [Fact]
    public void CamerasFitTheWidthZoomAndFollow()
    {
        Screen.SetResolution(1600, 900, true);
        // 1600/900 ≈ 1.778, so with 16 units of width, orthographicSize = 16 / 1.778 / 2 = 4.5.
        float aspect = 1600f / 900f;
        GameObject target = MatchScene.Root("Target");

        GameObject menuGo = MatchScene.Root("MenuCamera");
        menuGo.AddComponent<Camera>();
        CameraMainMenu menuCam = menuGo.AddComponent<CameraMainMenu>();
        menuCam.leftBorder = MatchScene.Child(target, "left", -8, 0).transform;
        menuCam.rightBorder = MatchScene.Child(target, "right", 8, 0).transform;
        menuCam.bottomBorder = MatchScene.Child(target, "bottom", 0, -3).transform;
        menuCam.playerWorldPosition = MatchScene.Child(target, "player", 2, 0).transform;

        GameObject smartGo = MatchScene.Root("SmartCamera");
        smartGo.AddComponent<Camera>();
        SmartCamera smart = smartGo.AddComponent<SmartCamera>();
        smart.anchor = MatchScene.Child(target, "anchor", -4, -2).transform;
        smart.target = target.transform;

        GameObject fixedGo = MatchScene.Root("FixedCamera");
        fixedGo.AddComponent<Camera>();
        CameraFixedWidth fixedCam = fixedGo.AddComponent<CameraFixedWidth>();
        fixedCam.anchorTr = MatchScene.Child(target, "anchorFixed", 4, -1).transform;
        fixedCam.target = target.transform;
        MatchScene.Activate();
        Frames(1);

        Camera menuCamera = menuGo.GetComponent<Camera>();
        Assert.Equal(16f / aspect / 2, menuCamera.orthographicSize, 3);
        // The camera centre sits 4.5 above the bottom border at -3, giving y = 1.5 with the view's
        // bottom edge on the border.
        Assert.Equal(-3 + menuCamera.orthographicSize, menuGo.transform.position.y, 3);
        menuCam.GoCharacterMenu(new Vector2(0.25f, 0.5f));
        Seconds(0.5f);
        Assert.Equal(3f, menuCamera.orthographicSize, 3);
        // At size 3 the view is 3 × 2 × 1.778 ≈ 10.67 wide. Centring at 2 + 0.25 × 10.67 ≈ 4.67
        // puts the player at x = 2 a quarter of the way in from the left edge.
        Assert.Equal(2 + 0.25f * 3 * aspect * 2, menuGo.transform.position.x, 3);
        menuCam.GoMainMenu();
        Seconds(0.5f);
        // Back in the main menu, the camera returns to x = 0, midway between the borders at -8 and
        // 8.
        Assert.Equal(0f, menuGo.transform.position.x, 3);

        Camera smartCamera = smartGo.GetComponent<Camera>();
        // A size of 4 / aspect = 2.25 is the size whose half-width is 4 world units.
        float play = 4f / aspect;
        Assert.Equal(play, smartCamera.orthographicSize, 3);
        smart.ToShop();
        Seconds(0.5f);
        Assert.Equal(4f, smartCamera.orthographicSize, 3);
        smart.ToPlay(true);
        Seconds(0.5f);
        Assert.Equal(play, smartCamera.orthographicSize, 3);
        float smartY = smartGo.transform.position.y, fixedY = fixedGo.transform.position.y;
        Assert.Equal(4f / aspect, fixedGo.GetComponent<Camera>().orthographicSize, 3);

        target.transform.position += new Vector3(0, 2, 0);
        Frames(1);
        // After one frame, both following cameras have moved up by the full 2 units the target
        // rose, with no lag.
        Assert.Equal(smartY + 2, smartGo.transform.position.y, 3);
        Assert.Equal(fixedY + 2, fixedGo.transform.position.y, 3);
    }

    class ClosingMenu : MenusMonoBehaviour
    {
        /// <summary>
        /// The counter records how many times Close ran, so the Escape check can require exactly
        /// one call.
        /// </summary>
        public int closed;
        public override void Close() => closed++;
    }

    class FoundSingleton : Analytics.MonoSingleton<FoundSingleton> { }

    /// <summary>
    /// No MadeSingleton is placed in the scene, so reading Instance is what makes one.
    /// </summary>
    class MadeSingleton : Analytics.MonoSingleton<MadeSingleton> { }

    [Fact]
    public void SmallScriptsDrawNumbersRemoveBloodFindSingletonsAndCloseOnEscape()
    {
        GameObject numbersGo = MatchScene.Root("Number");
        numbersGo.AddComponent<RectTransform>().anchoredPosition = new Vector2(100, 0);
        NumberFromImages number = numbersGo.AddComponent<NumberFromImages>();
        number.numbers = Enumerable.Range(0, 10).Select(i => Sprite.Create("digit" + i, new Rect(0, 0, 30, 50))).ToArray();
        GameObject blood = MatchScene.Root("Blood");
        blood.AddComponent<ParticleSystem>();
        blood.AddComponent<Blood>();
        ClosingMenu menu = MatchScene.Root("Menu").AddComponent<ClosingMenu>();
        FoundSingleton found = MatchScene.Root("Found").AddComponent<FoundSingleton>();
        MatchScene.Activate();

        Frames(1);
        Image[] digits = numbersGo.GetComponentsInChildren<Image>();
        Assert.Equal("digit2", digits.Single().sprite.name);
        // One 30-wide digit moves the root from 100 to 115, an offset of half the digit's width.
        Assert.Equal(115f, numbersGo.GetComponent<RectTransform>().anchoredPosition.x, 3);
        // The run ends as soon as a second digit image appears, at most 2 s later.
        EngineLoop.Run(2f, () => numbersGo.GetComponentsInChildren<Image>().Length == 2);
        digits = numbersGo.GetComponentsInChildren<Image>();
        Assert.Equal(new[] { "digit0", "digit1" }, digits.Select(d => d.sprite.name));
        Assert.Equal(-40f, digits[1].GetComponent<RectTransform>().anchoredPosition.x, 3);
        // With two digits the second child sits at -40, and the root offset grows to 35.
        Assert.Equal(135f, numbersGo.GetComponent<RectTransform>().anchoredPosition.x, 3);

        Seconds(4.5f);
        Assert.True(blood);
        Seconds(0.6f);
        // The blood object is still there at 4.5 s and gone by 5.1 s.
        Assert.False(blood);

        Input.PressKey(KeyCode.Escape);
        Frames(1);
        Assert.Equal(1, menu.closed);

        Assert.Same(found, FoundSingleton.Instance);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        Frames(1);
        // The placed singleton survives the scene load, and Instance still returns the same
        // object.
        Assert.Same(found, FoundSingleton.Instance);
        MadeSingleton made = MadeSingleton.Instance;
        Assert.Equal("MadeSingleton", made.name);
        Object.DestroyImmediate(made.gameObject);
        // Once its object is destroyed, Instance returns null again instead of creating a new one.
        Assert.Null(MadeSingleton.Instance);
    }
}
