// The host's part: builds in code the scene data that Unity would load for one offline match (ground,
// graph points with their links and move types, the managers, the HUD objects the scripts use and
// the prefabs that PhotonNetwork.Instantiate loads by name). No rule of the game lives here.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MatchScene
{
    /// <summary>
    /// Roots made by Root wait here in creation order until Activate. The list is emptied
    /// afterwards, so roots made later start a new batch and need another Activate call.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// Hud sets Menu and PlayMenu, and Build sets Manager and Camera, so Program can read the HUD
    /// texts and the match state. Each stays null until the code that sets it has run.
    /// </summary>
    public static MenuInGame Menu;
    public static MultiplayerGameManager Manager;
    public static PlayMenu PlayMenu;
    public static CameraPlatformer Camera;

    /// <summary>A root object that wakes only when Activate runs, once its fields are set.</summary>
    public static GameObject Root(string name)
    {
        var go = new GameObject(name);
        // Components added to an inactive object get no Awake or OnEnable yet. Children made with
        // Child under it are inactive in the hierarchy too, so a whole root can be filled before
        // any of its scripts start.
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    /// <summary>Wakes the roots in the order they were made, as a loaded scene does.</summary>
    public static void Activate()
    {
        // Each root's scripts wake as it is switched on, before the next root's. In Build the
        // order is the weapon, upgrade, mode and sound managers, then the level and graph, the
        // camera, the game manager, any flags, and the HUD last.
        foreach (GameObject go in roots) go.SetActive(true);
        // Emptying the list keeps a later Activate from touching these roots again.
        roots.Clear();
    }

    /// <summary>
    /// Places a new object at (x, y, 0) relative to its parent. ui gives it a RectTransform from
    /// the start, and the RectTransform cast in Joystick relies on that.
    /// </summary>
    public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Passing false keeps the local values, so the localPosition set next is measured from the
        // parent, not from the world origin.
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// Image and Text derive from Graphic, so they get a UI child with a RectTransform. Other
    /// component types get a plain child unless they too derive from Graphic.
    /// </summary>
    public static T Add<T>(GameObject parent, string name, float x = 0, float y = 0) where T : Component
        => Child(parent, name, x, y, typeof(Graphic).IsAssignableFrom(typeof(T))).AddComponent<T>();

    /// <summary>
    /// The box is centred offsetY above the pivot. For the player body, Box(go, 0.5, 1.8, 0.9,
    /// false) spans 0 to 1.8, so its bottom sits on the pivot.
    /// </summary>
    public static BoxCollider2D Box(GameObject go, float w, float h, float offsetY, bool trigger)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.offset = new Vector2(0, offsetY);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>A platform whose top is at y, from x1 to x2.</summary>
    public static GameObject Ground(float x1, float x2, float y, float thickness = 1f)
    {
        GameObject go = Root("Ground");
        // BaseBullet checks the Ground tag to stop a bullet, and maskGround and groundLayerMask
        // select the Ground layer.
        go.tag = "Ground";
        go.layer = LayerMask.NameToLayer("Ground");
        // The object is centred half the thickness below the top. Ground(-8, -4, 2.5, 0.5) is
        // centred at (-6, 2.25) and is 4 by 0.5, so its top is at 2.5.
        go.transform.position = new Vector3((x1 + x2) / 2, y - thickness / 2, 0);
        // The sprite and the solid box below both take the platform's width and thickness.
        go.AddComponent<SpriteRenderer>().size = new Vector2(x2 - x1, thickness);
        go.AddComponent<GroundPlatform>();
        Box(go, x2 - x1, thickness, 0, false);
        return go;
    }

    #region Prefabs
    public static GameObject PrefabRagdoll(AimingSegment aimingSegment)
    {
        // Prefabs builds this once and hands it to both player prefabs.
        GameObject go = GameObject.CreatePrefab("Ragdoll");
        go.AddComponent<Animator>();
        Ragdoll ragdoll = go.AddComponent<Ragdoll>();
        ragdoll.animator = go.GetComponent<Animator>();
        ragdoll.weaponSpawner = Child(go, "weaponSpawner", 0, 1.2f).transform;
        ragdoll.flagSpawner = Child(go, "flagSpawner", -0.2f, 1.0f).transform;
        ragdoll.prefabAimingSegment = aimingSegment;
        // The part boxes stack without gaps: golova spans 1.4 to 1.8, telo 0.6 to 1.4 and nogi 0
        // to 0.6. Together they match the 0 to 1.8 body box made in PrefabPlayer.
        Part(go, ragdoll, "golova", 1.6f, 0.4f);
        Part(go, ragdoll, "telo", 1.0f, 0.8f);
        Part(go, ragdoll, "nogi", 0.3f, 0.6f);
        return go;
    }

    /// <summary>
    /// Each part is a trigger tagged Player on the Player layer. BaseBullet passes the part
    /// object's name to SetDamage, so renaming a part changes what the damage code receives.
    /// </summary>
    static void Part(GameObject ragdoll, Ragdoll parent, string name, float y, float h)
    {
        GameObject part = Child(ragdoll, name, 0, y);
        part.tag = "Player";
        part.layer = LayerMask.NameToLayer("Player");
        Box(part, 0.5f, h, 0, true);
        // BaseBullet and FlagMid follow parentRagdoll from a touched part to its player.
        part.AddComponent<PartRagdoll>().parentRagdoll = parent;
    }

    /// <summary>A player prefab: the body with its feet at the pivot, the health canvas and the info UI.</summary>
    public static T PrefabPlayer<T>(string name, Ragdoll ragdoll) where T : BasePlayer
    {
        GameObject go = GameObject.CreatePrefab(name);
        go.AddComponent<Rigidbody2D>();
        // The body box is solid, unlike the ragdoll parts, which are triggers.
        Box(go, 0.5f, 1.8f, 0.9f, false);
        go.AddComponent<MoveController>();
        go.AddComponent<PhotonView>();
        T player = go.AddComponent<T>();
        player.prefabRagdoll = ragdoll;
        // groundTrigger sits on the pivot, at the feet. maskGround selects the Ground layer that
        // the platforms and the walls use.
        player.groundTrigger = Child(go, "groundTrigger").transform;
        player.maskGround = LayerMask.GetMask("Ground");
        // The health canvas is a UI child 2.2 above the feet, 0.4 above the top of the body box.
        // The info UI sits 0.3 higher, at 2.5.
        player.canvasHealth = Child(go, "canvasHealth", 0, 2.2f, true);
        player.imageHealth = Add<Image>(player.canvasHealth, "imageHealth");
        player.textPlayerName = Add<Text>(player.canvasHealth, "textPlayerName");
        player.infoUI = Add<PlayerInfoUI>(go, "infoUI", 0, 2.5f);
        player.infoUI.imageReloading = Add<Image>(player.infoUI.gameObject, "imageReloading");
        return player;
    }

    /// <summary>
    /// The body skins get four mount points at fixed UI offsets. The shared silencer skin is made
    /// with withMounts false and has none.
    /// </summary>
    static WeaponSkinElementMenu PrefabSkin(string name, bool withMounts)
    {
        GameObject go = GameObject.CreatePrefab(name);
        go.AddComponent<Image>();
        go.AddComponent<CanvasRenderer>();
        WeaponSkinElementMenu element = go.AddComponent<WeaponSkinElementMenu>();
        if (withMounts)
        {
            element.spawnerSilencer = Child(go, "spawnerSilencer", 60, 10, true).transform;
            element.spawnerLaser = Child(go, "spawnerLaser", 20, -10, true).transform;
            element.spawnerOpticalSight = Child(go, "spawnerOpticalSight", 10, 20, true).transform;
            element.spawnerUnderGranage = Child(go, "spawnerUnderGranage", 20, -20, true).transform;
        }
        return element;
    }

    /// <summary>
    /// The prefab name is also the nameWeapon given to ConvertMenuToGame. Managers uses the same
    /// names for WeaponInfo and WeaponSkinsInfo, so all of them must stay equal.
    /// </summary>
    static T PrefabWeapon<T>(string name) where T : BaseWeapon
    {
        GameObject go = GameObject.CreatePrefab(name);
        T weapon = go.AddComponent<T>();
        weapon.lineAiming = Child(go, "lineAiming");
        // spawnerBullet sits 0.5 ahead of the weapon's pivot along local x.
        weapon.spawnerBullet = Child(go, "spawnerBullet", 0.5f, 0).transform;
        go.AddComponent<ConvertMenuToGame>().nameWeapon = name;
        return weapon;
    }

    /// <summary>
    /// Every weapon gets bulletSpeed 25 and spreadAngle 2. The shot clips are 4410 samples at 44100
    /// Hz on one channel, so each lasts 0.1 seconds.
    /// </summary>
    static WeaponInfo Weapon(string name, UpgradeType type, BaseWeapon prefab, float damage, float speedShoot, int clip, int reserve, float reload)
    {
        return new WeaponInfo
        {
            name = name, upgradeType = type, prefabWeapon = prefab, damage = damage, bulletSpeed = 25f,
            speedShoot = speedShoot, spreadAngle = 2f, bulletsInOboyma = clip, bulletsReserve = reserve,
            reloadDuration = reload, iconSpriteMini = Sprite.Create("icon_" + name, new Rect(0, 0, 64, 32)),
            clipShoot1 = AudioClip.Create("shot_" + name, 4410, 1, 44100, false),
            clipShootSilencer = AudioClip.Create("silenced_" + name, 4410, 1, 44100, false),
        };
    }

    /// <summary>
    /// Each weapon has two parts: a body with one skin open from the start, and a silencer with one
    /// skin whose isDefaultOpen is left false. All three weapons share the silencer prefab.
    /// </summary>
    static WeaponSkinsInfo Skins(string weapon, WeaponSkinElementMenu body, WeaponSkinElementMenu silencer)
    {
        return new WeaponSkinsInfo
        {
            nameWeapon = weapon,
            parts = new[]
            {
                new WeaponPartInfo { namePart = "body", skins = new[] { new WeaponSkinInfo { name = "default", isDefaultOpen = true, prefabWeaponSkinElementMenu = body } } },
                new WeaponPartInfo { namePart = "silencer", skins = new[] { new WeaponSkinInfo { name = "silencer1", prefabWeaponSkinElementMenu = silencer } } },
            }
        };
    }

    /// <summary>The managers that live across scenes: weapons, upgrades, modes and sound.</summary>
    public static void Managers(ModeGame mode, int limit)
    {
        BaseWeapon pistol = PrefabWeapon<Pistol>("Pistol1");
        BaseWeapon shotgun = PrefabWeapon<Shotgun>("Shotgun1");
        // The rifle uses plain BaseWeapon, with no subclass.
        BaseWeapon rifle = PrefabWeapon<BaseWeapon>("Rifle1");
        WeaponSkinElementMenu silencer = PrefabSkin("Silencer1", false);

        GameObject weapons = Root("WeaponsManager");
        WeaponsManager wm = weapons.AddComponent<WeaponsManager>();
        // After the prefab, the arguments are damage, speedShoot, clip size, reserve and reload
        // time. The pistol's reserve is passed as -1.
        wm.weapons = new[]
        {
            Weapon("Pistol1", UpgradeType.Pistol, pistol, 20f, 0.4f, 7, -1, 1.5f),
            Weapon("Shotgun1", UpgradeType.Shotgun, shotgun, 70f, 0.8f, 4, 12, 2f),
            Weapon("Rifle1", UpgradeType.Rifle, rifle, 15f, 0.15f, 20, 40, 2f),
        };
        wm.skins = new[]
        {
            Skins("Pistol1", PrefabSkin("Pistol1Body", true), silencer),
            Skins("Shotgun1", PrefabSkin("Shotgun1Body", true), silencer),
            Skins("Rifle1", PrefabSkin("Rifle1Body", true), silencer),
        };

        // An empty array, not null, so code that reads upgrades finds zero entries.
        Root("UpgradesManager").AddComponent<UpgradesManager>().upgrades = new UpgradeInfo[0];

        GameObject modes = Root("ModesManager");
        ModesManager mm = modes.AddComponent<ModesManager>();
        // With limit 5, DeathMatch and TeamDeathMatch get "5 KILLS" and CaptureFlags gets "5
        // FLAGS".
        string endName = mode == ModeGame.CaptureFlags ? limit + " FLAGS" : limit + " KILLS";
        // Only the chosen mode is listed, and it has this one end type.
        mm.modes = new[] { new GameModeInfo { modeGame = mode, availableEndTypes = new[] { new EndTypeInfo { name = endName, limit = limit } } } };

        GameObject sound = Root("SoundManager");
        sound.AddComponent<AudioSource>();
        // The click clip is 441 samples at 44100 Hz, 0.01 seconds.
        sound.AddComponent<SoundManager>().clipButton = AudioClip.Create("click", 441, 1, 44100, false);
    }

    /// <summary>The prefabs loaded by name: the players, the bot and the bullet.</summary>
    public static void Prefabs()
    {
        GameObject segment = GameObject.CreatePrefab("AimingSegment");
        AimingSegment aimingSegment = segment.AddComponent<AimingSegment>();
        // One ragdoll prefab, carrying the aiming segment prefab, goes to both player prefabs.
        Ragdoll ragdoll = PrefabRagdoll(aimingSegment).GetComponent<Ragdoll>();

        // Each prefab is registered under the same name it was created with.
        Resources.Register("UserPlayer", PrefabPlayer<UserPlayer>("UserPlayer", ragdoll).gameObject);
        BotGraphMoveController bot = PrefabPlayer<BotGraphMoveController>("BotPlayer", ragdoll);
        // The ray child sits 1.2 up, at the same height as the ragdoll's weaponSpawner.
        // raycastBack reuses this same transform.
        bot.raycastFront = Child(bot.gameObject, "raycastFront", 0, 1.2f).transform;
        bot.raycastBack = bot.raycastFront;
        // The bot's rays see both the Ground layer and the Player layer.
        bot.raycastMask = LayerMask.GetMask("Ground", "Player");
        Resources.Register("BotPlayer", bot.gameObject);

        // The bullet has no collider; BaseBullet finds what it hits by raycasting along each step.
        GameObject bullet = GameObject.CreatePrefab("Bullet1");
        bullet.AddComponent<SpriteRenderer>();
        bullet.AddComponent<BaseBullet>();
        Resources.Register("Bullet1", bullet);
    }
    #endregion

    #region Level
    /// <summary>
    /// The floor from -12 to 12 with two platforms 2.5 above it, and the graph the bots walk: points
    /// 2 apart on the floor and on each platform, walked between neighbours, jumped up to a platform
    /// from the floor beside it and walked down off its end.
    /// </summary>
    public static void Level()
    {
        // The floor's top is at 0 and it is 1 thick, so it is centred at y -0.5.
        Ground(-12, 12, 0);
        Ground(-8, -4, 2.5f, 0.5f);
        Ground(4, 8, 2.5f, 0.5f);
        // The walls at x ±12.5 are 1 wide, so their inner faces line up with the floor's ends at
        // ±12. Each is 20 tall around y 5, spanning -5 to 15.
        foreach (float x in new[] { -12.5f, 12.5f })
        {
            GameObject wall = Root("Wall");
            // Tagged and layered as ground, so bullets stop on the walls and ground masks see
            // them. They get no GroundPlatform and no sprite.
            wall.tag = "Ground";
            wall.layer = LayerMask.NameToLayer("Ground");
            wall.transform.position = new Vector3(x, 5, 0);
            Box(wall, 1, 20, 0, false);
        }

        GameObject graph = Root("Graph");
        var points = new Dictionary<string, GraphPoint>();
        // Makes a point as a child of the graph at (x, y), gives it an empty link list before any
        // link is added, and records it by name. A repeated name replaces the earlier entry.
        GraphPoint P(string name, float x, float y)
        {
            GraphPoint p = Child(graph, name, x, y).AddComponent<GraphPoint>();
            p.linkPoints = new List<LinkInfo>();
            points[name] = p;
            return p;
        }
        // Adds one directed link from a to b through LinkPoint and marks it with the move type. A
        // name that P has not made yet throws KeyNotFoundException.
        void L(string a, string b, string move)
        {
            LinkInfo link = points[a].LinkPoint(points[b]);
            link.nameMoveType = move;
            link.isNormalLink = link.isCheck = true;
        }
        // Makes eleven floor points, F-10, F-8 and so on up to F10, all at y 0.
        for (int x = -10; x <= 10; x += 2) P("F" + x, x, 0);
        // Links ten neighbour pairs both ways with walk, twenty links in all.
        for (int x = -10; x < 10; x += 2)
        {
            L("F" + x, "F" + (x + 2), "walk");
            L("F" + (x + 2), "F" + x, "walk");
        }
        foreach (int side in new[] { -1, 1 })
        {
            // For side -1 this makes P-7 and P-5 at x -7 and -5 on the left platform. They are
            // jumped to from F-10 and F-2 and walked down back to them. Side 1 mirrors this with
            // P7, P5, F10 and F2.
            string a = "P" + (side * 7), b = "P" + (side * 5);
            P(a, side * 7, 2.5f);
            P(b, side * 5, 2.5f);
            L(a, b, "walk");
            L(b, a, "walk");
            L("F" + (side * 10), a, "jump");
            L("F" + (side * 2), b, "jump");
            L(a, "F" + (side * 10), "walk");
            L(b, "F" + (side * 2), "walk");
        }

        GameObject prefabs = Root("GraphPrefabs");
        GraphPrefabs gp = prefabs.AddComponent<GraphPrefabs>();
        gp.groundLayerMask = LayerMask.GetMask("Ground");
        // These names must match the nameMoveType strings that L sets. jump has moveY 3, 0.5 above
        // the platform tops at 2.5.
        gp.typesMoveToLinkPoint = new[]
        {
            new TypeMove { name = "walk", needJump = false },
            new TypeMove { name = "jump", moveY = 3f },
        };
        // Made after the points and GraphPrefabs, so it wakes after them on Activate.
        Root("GraphManager").AddComponent<GraphManager>();
    }
    #endregion

    #region HUD
    static Text Label(GameObject parent, string name) => Add<Text>(parent, name);

    /// <summary>
    /// Only the end-of-game row type gets the third label. Program reads textValueDeath only for
    /// rows that are TextPlayerScoreEnd.
    /// </summary>
    static TextPlayerScore PrefabScore<T>(string name) where T : TextPlayerScore
    {
        GameObject go = GameObject.CreatePrefab(name);
        go.AddComponent<RectTransform>();
        T score = go.AddComponent<T>();
        score.textName = Label(go, "textName");
        score.textValue = Label(go, "textValue");
        if (score is TextPlayerScoreEnd end) end.textValueDeath = Label(go, "textValueDeath");
        return score;
    }

    static SinglePlayersLeaderboardInGame Board(GameObject parent, string name, bool endGame)
    {
        GameObject go = Child(parent, name, 0, 0, true);
        go.AddComponent<Image>();
        // Going inactive before the leaderboard component is added holds back its Awake until the
        // fields are filled and the object is shown again at the end. Under an inactive parent,
        // such as the game-over menu or a root before Activate, it wakes only when that parent
        // does.
        go.SetActive(false);
        var board = go.AddComponent<SinglePlayersLeaderboardInGame>();
        board.isEndGameLeaderboard = endGame;
        // Each board makes its own player row prefab, and the team block below reuses it as its
        // row prefab.
        board.prefabPlayerScore = PrefabScore<TextPlayerScore>("TextPlayerScore");
        board.textTitleTopName = Label(go, "textTitleTopName");
        board.textTitleTopValue = Label(go, "textTitleTopValue");

        GameObject team = GameObject.CreatePrefab("TeamLeaderboardScore");
        team.AddComponent<RectTransform>();
        team.AddComponent<Image>();
        TeamLeaderboardScore tls = team.AddComponent<TeamLeaderboardScore>();
        tls.textTeamName = Label(team, "textTeamName");
        tls.textTeamKills = Label(team, "textTeamKills");
        tls.textTeamKillsEnd = Label(team, "textTeamKillsEnd");
        tls.textTeamDeathsEnd = Label(team, "textTeamDeathsEnd");
        tls.imageGradient = Add<Image>(team, "imageGradient");
        tls.prefabPlayerScore = board.prefabPlayerScore;
        // The cast holds because the component added was a TextPlayerScoreEnd. End rows come from
        // this separate prefab.
        tls.prefabPlayerScoreEndGame = (TextPlayerScoreEnd)PrefabScore<TextPlayerScoreEnd>("TextPlayerScoreEnd");
        board.prefabTeamLeaderboardScore = tls;
        go.SetActive(true);
        return board;
    }

    /// <summary>A stick 300 wide at height 200 with its event trigger and knob; it starts hidden.</summary>
    public static GameObject Joystick<T>(GameObject parent, string name, float x) where T : BaseJoystick
    {
        GameObject go = Child(parent, name, x, 200, true);
        ((RectTransform)go.transform).sizeDelta = new Vector2(300, 300);
        go.AddComponent<EventTrigger>();
        // The stick is hidden before the joystick component is added. That component wakes only
        // once something shows the stick, and by then centerJoystick is set.
        go.SetActive(false);
        go.AddComponent<T>().centerJoystick = Add<Image>(go, "centerJoystick");
        return go;
    }

    /// <summary>The match HUD: pre-game, play panel with sticks, respawn timer, boards, feed, ammo and pause.</summary>
    public static void Hud()
    {
        GameObject canvas = Root("MenuInGame");
        canvas.AddComponent<CanvasScaler>();
        MenuInGame menu = canvas.AddComponent<MenuInGame>();
        menu.panelPreGame = Child(canvas, "panelPreGame", 0, 0, true);
        menu.textStartTimer = Label(menu.panelPreGame, "textStartTimer");
        menu.textTypeEndGame = Label(menu.panelPreGame, "textTypeEndGame");
        menu.panelPlay = Child(canvas, "panelPlay", 0, 0, true);
        // The move stick sits at x 300 and the aim stick at x 1600. The other control slots are
        // empty children at the panel's origin.
        menu.controlLeft1 = Joystick<MoveJoystick>(menu.panelPlay, "controlLeft1", 300);
        menu.controlRight4 = Joystick<AimingJoystick>(menu.panelPlay, "controlRight4", 1600);
        menu.controlLeft2 = Child(menu.panelPlay, "controlLeft2");
        menu.controlLeft3 = Child(menu.panelPlay, "controlLeft3");
        menu.controlLeft4 = Child(menu.panelPlay, "controlLeft4");
        menu.controlRight1 = Child(menu.panelPlay, "controlRight1");
        menu.controlRight2 = Child(menu.panelPlay, "controlRight2");
        menu.controlRight3 = Child(menu.panelPlay, "controlRight3");

        menu.panelRespawnTimer = Add<PanelRespawnTimer>(canvas, "panelRespawnTimer");
        menu.panelRespawnTimer.textSeconds = Label(menu.panelRespawnTimer.gameObject, "textSeconds");
        // The in-play board is kept on the menu. The end board made below is not stored, and
        // Program finds it under the game-over menu.
        menu.playersLeaderboard = Board(menu.panelPlay, "playersLeaderboard", false);

        menu.gameOverMenu = Add<GameOverMenu>(canvas, "gameOverMenu");
        menu.gameOverMenu.textResult = Label(menu.gameOverMenu.gameObject, "textResult");
        // Hidden before its board is built, so the end board stays inactive until the game-over
        // menu is shown.
        menu.gameOverMenu.gameObject.SetActive(false);
        Board(menu.gameOverMenu.gameObject, "endGameLeaderboard", true);

        menu.panelKilledInfo = Add<PanelKilledInfo>(canvas, "panelKilledInfo");
        // The kill-feed line prefab. Its RectTransform is added before the sizeDelta cast further
        // down, which needs it.
        GameObject killed = GameObject.CreatePrefab("TextKilledInfo");
        killed.AddComponent<RectTransform>();
        killed.AddComponent<Animator>();
        TextKilledInfo tki = killed.AddComponent<TextKilledInfo>();
        tki.textLeft = Label(killed, "textLeft");
        tki.imageIcon = Add<Image>(killed, "imageIcon");
        tki.textRight = Label(killed, "textRight");
        ((RectTransform)killed.transform).sizeDelta = new Vector2(400, 30);
        menu.panelKilledInfo.prefabTextKilledInfo = tki;
        GameObject middle = GameObject.CreatePrefab("TextMiddleInformation");
        middle.AddComponent<Text>();
        middle.AddComponent<Animator>();
        ((RectTransform)middle.transform).sizeDelta = new Vector2(400, 30);
        menu.panelKilledInfo.prefabTextMiddleInformation = middle.AddComponent<TextMiddleInformation>();

        menu.playerBulletsUI = Add<PlayerBulletsUI>(canvas, "playerBulletsUI");
        menu.playerBulletsUI.imageMiniIcon = Add<Image>(menu.playerBulletsUI.gameObject, "imageMiniIcon");
        menu.playerBulletsUI.textCountBullets = Label(menu.playerBulletsUI.gameObject, "textCountBullets");
        // The bullet icon is a plain UI child; its RectTransform comes from the ui object that
        // Child makes.
        menu.playerBulletsUI.rtBulletIcon = Child(menu.playerBulletsUI.gameObject, "bulletIcon", 0, 0, true).GetComponent<RectTransform>();

        PlayMenu play = Add<PlayMenu>(canvas, "playMenu");
        play.buttonPause = Add<Button>(play.gameObject, "buttonPause");
        play.panelPause = Add<Image>(play.gameObject, "panelPause");
        play.textTimer = Label(play.gameObject, "textTimer");
        // Published so that Build can hand PlayMenu to the game manager and Program can read the
        // HUD.
        Menu = menu;
        PlayMenu = play;
    }
    #endregion

    /// <summary>
    /// One offline match: the managers and prefabs, the level, the HUD, the camera and the game
    /// manager with the team spawn points and, in capture the flag, the two flags.
    /// </summary>
    public static void Build(ModeGame mode = ModeGame.DeathMatch, int limit = 5, int countBots = 3)
    {
        // Set before anything is built, so the match runs with no server connection.
        PhotonNetwork.offlineMode = true;
        // Managers, prefabs and level come first, so their roots sit ahead of the camera, the game
        // manager and the HUD in the activation order.
        Managers(mode, limit);
        Prefabs();
        Level();

        GameObject cameraGo = Root("Main Camera");
        cameraGo.tag = "MainCamera";
        // At z -10 the camera sits in front of the z 0 plane that everything is built on.
        cameraGo.transform.position = new Vector3(0, 0, -10);
        // CameraPlatformer looks for this Camera in Awake, which runs on Activate when both
        // components are present. Without it, the zoom stays off and the size target falls back to
        // defaultOrthoSize.
        cameraGo.AddComponent<UnityEngine.Camera>();
        Camera = cameraGo.AddComponent<CameraPlatformer>();

        GameObject managerGo = Root("MultiplayerGameManager");
        managerGo.AddComponent<AudioSource>();
        Manager = managerGo.AddComponent<MultiplayerGameManager>();
        Manager.countBots = countBots;
        Manager.clipDeath = AudioClip.Create("death", 4410, 1, 44100, false);
        // Team 1 spawns at x -10, 0.1 above the floor's top at 0, and at x -6, 0.1 above the left
        // platform's top at 2.5. Team 2 mirrors this at 10 and 6.
        Manager.spawnPointsTeam1 = new[] { Child(managerGo, "spawn1a", -10, 0.1f).transform, Child(managerGo, "spawn1b", -6, 2.6f).transform };
        Manager.spawnPointsTeam2 = new[] { Child(managerGo, "spawn2a", 10, 0.1f).transform, Child(managerGo, "spawn2b", 6, 2.6f).transform };
        Manager.targetForBot = Child(managerGo, "targetForBot", 0, 0).transform;
        Manager.prefabEffectTeleport = GameObject.CreatePrefab("EffectTeleport");
        Manager.prefabEffectTeleport.AddComponent<ParticleSystem>();
        Manager.prefabEffectHeadshot = GameObject.CreatePrefab("EffectHeadshot");
        Manager.prefabEffectHeadshot.AddComponent<ParticleSystem>();
        // Flags are made only in CaptureFlags, each at the same x as its team's first spawn point.
        if (mode == ModeGame.CaptureFlags)
        {
            Manager.flagTeam1 = Flag(1, -10);
            Manager.flagTeam2 = Flag(2, 10);
        }

        // The HUD is built last, so its root wakes last. PlayMenu is set only inside Hud, so
        // handing it to the manager must come after this call.
        Hud();
        Manager.playMenu = PlayMenu;
        // Nothing built above wakes before this call.
        Activate();
    }

    static FlagTeam Flag(int team, float x)
    {
        // The base is its own root, so it joins the activation list after the game manager and
        // before the HUD.
        GameObject baseGo = Root("FlagTeam" + team);
        baseGo.transform.position = new Vector3(x, 0, 0);
        // The flag starts as a child of the base at its origin, which is the position
        // FlagMid.IsOnBase counts as home.
        GameObject flagGo = Child(baseGo, "FlagMid");
        // A trigger box 0.6 wide spanning 0 to 1.6 above the base.
        Box(flagGo, 0.6f, 1.6f, 0.8f, true);
        FlagTeam flagTeam = baseGo.AddComponent<FlagTeam>();
        flagTeam.teamId = team;
        flagTeam.flagMid = flagGo.AddComponent<FlagMid>();
        return flagTeam;
    }
}
