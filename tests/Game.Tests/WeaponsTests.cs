/*
 * Tests weapon behaviour inside a running match: fire rate, reloading, the ammo HUD, falling back
 * to the default weapon, bullet flight and hits, shotgun pellets, upgrades, skins, and saved skin
 * state. Each test calls StartMatch, then drives the engine with EngineLoop.Step, Frames or
 * Seconds, and checks the HUD ammo text and the bullets in the scene. Fired and the seen set work
 * together so that each bullet is counted only once, in the first Fired call that finds it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WeaponsTests : SceneTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this set starts empty in each test and lasts
    /// across all Fired calls within it.
    /// </summary>
    readonly HashSet<BaseBullet> seen = new HashSet<BaseBullet>();

    /// <summary>Runs the given seconds and returns the bullets fired in them.</summary>
    List<BaseBullet> Fired(float seconds)
    {
        var fired = new List<BaseBullet>();
        // Steps at 60 frames per second, so 2.9 seconds is about 174 steps; float accumulation can
        // add or drop one step at the end.
        for (float t = 0; t < seconds; t += 1f / 60f)
        {
            EngineLoop.Step();
            // Only bullets still alive after a step are found, and Add returns false for any
            // bullet already counted.
            foreach (BaseBullet b in All<BaseBullet>())
                if (seen.Add(b)) fired.Add(b);
        }
        return fired;
    }

    /// <summary>
    /// The text reads "clip/reserve", and ∞ stands for an unlimited reserve.
    /// </summary>
    static string Ammo => MatchScene.Menu.playerBulletsUI.textCountBullets.text;

    /// <summary>
    /// Returns the manager's WeaponInfo itself, so tests that change its fields change what the
    /// next AddedWeapon builds.
    /// </summary>
    static WeaponInfo Info(string name) => WeaponsManager.instance.GetWeaponInfo(name);

    [Fact]
    public void HeldFireShootsAtTheWeaponsPaceAndReloadsAnEmptyClipWithTheHudFollowing()
    {
        UserPlayer user = StartMatch();
        Assert.Equal("7/∞", Ammo);
        Assert.Same(Info("Pistol1").iconSpriteMini, MatchScene.Menu.playerBulletsUI.imageMiniIcon.sprite);

        user.moveController.ShootStart();
        // 2.9 seconds of held fire is long enough to empty the default 7-round clip.
        List<BaseBullet> first = Fired(2.9f);
        Assert.Equal(7, first.Count);
        // eulerAngles.z wraps into [0, 360), so a spread of ±2 degrees shows up near 0 or near
        // 360.
        Assert.All(first, b => Assert.True(b.transform.eulerAngles.z <= 2.01f || b.transform.eulerAngles.z >= 357.99f));
        Assert.Equal("0/∞", Ammo);
        Image ring = user.infoUI.imageReloading;
        Assert.True(ring.gameObject.activeSelf);

        // No shots are fired while reloading, and after 0.75 s the ring is partly filled. After
        // 1.55 s in total, held fire has resumed and already spent one round, so 6 remain.
        Assert.Empty(Fired(0.75f));
        Assert.InRange(ring.fillAmount, 0.3f, 0.7f);
        Fired(0.8f);
        Assert.False(ring.gameObject.activeSelf);
        Assert.Equal(6, int.Parse(Ammo.Split('/')[0]));
    }

    [Fact]
    public void AWeaponWithNoRoundsLeftIsSwappedForTheDefault()
    {
        UserPlayer user = StartMatch();
        WeaponInfo rifle = Info("Rifle1");
        // 2 in the clip plus 2 in reserve gives 4 rounds, and the short reload lets both clips
        // fire within 2 seconds.
        rifle.bulletsInOboyma = 2;
        rifle.bulletsReserve = 2;
        rifle.reloadDuration = 0.3f;
        user.ragdoll.AddedWeapon(rifle);
        Frames(1);
        Assert.Equal("2/2", Ammo);

        user.moveController.ShootStart();
        Assert.Equal(4, Fired(2f).Count);
        // Once clip and reserve are both empty, the player falls back to Pistol1 and its HUD.
        Assert.Equal("Pistol1", user.ragdoll.weapon.GetInfo().name);
        Assert.Equal("7/∞", Ammo);
    }

    [Fact]
    public void ReloadButtonReloadsAPartEmptyClipOnly()
    {
        UserPlayer user = StartMatch();
        Animator animator = user.ragdoll.animator;
        // With a full clip the button does nothing: no animator trigger and no ring.
        MatchScene.PlayMenu.ClickReloading();
        Assert.False(animator.IsTriggerSet("reload"));
        Assert.False(user.infoUI.imageReloading.gameObject.activeSelf);

        user.moveController.ShootStart();
        // 0.7 seconds of fire gives two shots, taking the clip from 7 to 5.
        Fired(0.7f);
        user.moveController.ShootEnd();
        Assert.Equal("5/∞", Ammo);
        MatchScene.PlayMenu.ClickReloading();
        Assert.True(animator.IsTriggerSet("reload"));
        Image ring = user.infoUI.imageReloading;
        Assert.True(ring.gameObject.activeSelf);
        // Reload is still running at 1.4 s and done by 1.6 s, so it finishes inside that window.
        Seconds(0.75f);
        Assert.InRange(ring.fillAmount, 0.3f, 0.7f);
        Seconds(0.65f);
        Assert.Equal("5/∞", Ammo);
        Seconds(0.2f);
        Assert.Equal("7/∞", Ammo);
    }

    /// <summary>
    /// Spawns a network bullet directly, without a weapon, at a fixed speed of 25 units per second.
    /// </summary>
    BaseBullet Shoot(BasePlayer from, Vector2 position, float angle, float damage = 10f)
    {
        GameObject go = PhotonNetwork.Instantiate("Bullet1", position, Quaternion.Euler(0, 0, angle), 0);
        BaseBullet bullet = go.GetComponent<BaseBullet>();
        bullet.parentPlayer = from;
        bullet.damage = damage;
        bullet.moveSpeed = 25f;
        bullet.Run();
        return bullet;
    }

    [Fact]
    public void BulletsFlyAlongTheirAngleAndHitOtherPlayersPartsButNotTheShooterOrThroughGround()
    {
        UserPlayer user = StartMatch();
        BasePlayer target = Object.Instantiate(MatchScene.PrefabPlayer<BasePlayer>("Target", user.prefabRagdoll));
        Frames(2);
        target.transform.position = new Vector3(0, 0, 0);
        user.transform.position = new Vector3(-3, 0, 0);
        Frames(2);

        BaseBullet free = Shoot(user, new Vector2(0, 6), 90);
        Frames(1);
        // Angle 90 moves along +y, so one frame moves it 25/60 ≈ 0.417 units up from y = 6.
        Assert.Equal(6f + 25f / 60f, free.transform.position.y, 2);
        Assert.Equal(0f, free.transform.position.x, 3);

        // Starts at x = -3.4, behind the shooter at x = -3, so it passes through the shooter's own
        // body. At height 1.6 it takes 25 health.
        Shoot(user, new Vector2(-3.4f, 1.6f), 0);
        Seconds(0.3f);
        Assert.Equal(75f, target.health, 3);
        Assert.Equal(100f, user.health, 3);
        // At height 1.0 it hits for 10 (75 to 65), and the bullet is destroyed, so its Unity bool
        // check is false.
        BaseBullet body = Shoot(user, new Vector2(-3.4f, 1.0f), 0);
        Seconds(0.3f);
        Assert.Equal(65f, target.health, 3);
        Assert.False(body);

        // Angle 270 heads down from (3, 3), which is away from the target, and the ground destroys
        // the bullet.
        BaseBullet down = Shoot(user, new Vector2(3, 3f), 270);
        Seconds(0.3f);
        Assert.False(down);
        Assert.Equal(65f, target.health, 3);
    }

    [Fact]
    public void ShotgunFiresSevenPelletsAcrossItsSpreadWithASeventhOfTheDamageEach()
    {
        UserPlayer user = StartMatch();
        WeaponInfo shotgun = Info("Shotgun1");
        // Zero random spread makes the pellet angles exact.
        shotgun.spreadAngle = 0;
        user.ragdoll.AddedWeapon(shotgun);
        Frames(1);

        user.moveController.ShootStart();
        List<BaseBullet> pellets = Fired(0.5f);
        Assert.Equal(7, pellets.Count);
        // Maps z into [-180, 180) and sorts. The first pellet is at -7.5 degrees and each next one
        // is 15/7 ≈ 2.143 degrees further, so the last is about 5.36.
        float[] angles = pellets.Select(b => Mathf.Repeat(b.transform.eulerAngles.z + 180, 360) - 180).OrderBy(a => a).ToArray();
        for (int i = 0; i < 7; i++) Assert.Equal(-7.5f + i * 15f / 7f, angles[i], 3);
        // 10 damage per pellet, so the seven pellets carry 70 between them.
        Assert.All(pellets, b => Assert.Equal(10f, b.damage, 3));
    }

    [Fact]
    public void TheLocalWeaponTakesTheUsersUpgrades()
    {
        UserPlayer user = StartMatch();
        // At level 1 the checked numbers match values[1]: a 30% larger clip takes 7 to 9 (9.1
        // truncated), and 75% accuracy narrows the ±2 degree spread to ±0.5.
        UpgradesManager.instance.upgrades = new[]
        {
            new UpgradeInfo { upgradeType = UpgradeType.Pistol, paramType = UpgradeParamType.IncreaseReloadSpeed, values = new[] { 0f, 20f }, currentLevel = 1 },
            new UpgradeInfo { upgradeType = UpgradeType.Pistol, paramType = UpgradeParamType.IncreaseSizeClip, values = new[] { 0f, 30f }, currentLevel = 1 },
            new UpgradeInfo { upgradeType = UpgradeType.Pistol, paramType = UpgradeParamType.IncreaseAccuracy, values = new[] { 0f, 75f }, currentLevel = 1 },
        };
        // The weapon is rebuilt after the upgrades are set, so it picks them up.
        user.ragdoll.AddedDefaultWeapon();
        Frames(1);
        Assert.Equal("9/∞", Ammo);

        user.moveController.ShootStart();
        EngineLoop.Run(5f, () => Ammo == "0/∞");
        user.moveController.ShootEnd();
        // The upgraded reload ends between 1.15 and 1.25 s, earlier than the 1.4 to 1.6 s window
        // without upgrades.
        Seconds(1.15f);
        Assert.Equal("0/∞", Ammo);
        Seconds(0.1f);
        Assert.Equal("9/∞", Ammo);

        user.moveController.ShootStart();
        List<BaseBullet> aimed = Fired(2f);
        Assert.NotEmpty(aimed);
        Assert.All(aimed, b => Assert.True(b.transform.eulerAngles.z <= 0.51f || b.transform.eulerAngles.z >= 359.49f));
    }

    [Fact]
    public void WeaponIsBuiltFromTheSelectedSkinsWithSpritesAndTheSilencersMountAndSound()
    {
        UserPlayer user = StartMatch();
        // Selects the first skin of the first weapon's second part.
        WeaponsManager.instance.SetSelectedSkin("Pistol1", "silencer", WeaponsManager.instance.skins[0].parts[1].skins[0]);
        user.ragdoll.AddedDefaultWeapon();
        Frames(1);

        BaseWeapon weapon = user.ragdoll.weapon;
        // The built weapon uses SpriteRenderers rather than UI Images, and the bullet spawner
        // moves to the silencer mount.
        Assert.Empty(weapon.GetComponentsInChildren<Image>());
        Assert.Equal(2, weapon.GetComponentsInChildren<SpriteRenderer>().Length);
        Assert.Equal("spawnerSilencer", weapon.spawnerBullet.name);
        Assert.Equal(new Vector3(0.6f, 0.1f, 0), weapon.spawnerBullet.localPosition);
        Assert.True(weapon.isHaveSilencer);

        user.moveController.ShootStart();
        Fired(0.3f);
        Assert.Equal("silenced_Pistol1", MatchScene.Manager.audioSource.lastPlayedClip.name);

        // A fixed seed makes InitForPlayer's random skin choice repeatable, and with seed 3 the
        // shotgun gets a silencer.
        Random.InitState(3);
        ConvertMenuToGame other = Object.Instantiate(Info("Shotgun1").prefabWeapon).GetComponent<ConvertMenuToGame>();
        other.InitForPlayer(false);
        Assert.Equal("spawnerSilencer", other.GetComponent<BaseWeapon>().spawnerBullet.name);
    }

    [Fact]
    public void WeaponsManagerSavesSkinsReadsThemBackAndFallsBackToDefaults()
    {
        StartMatch();
        WeaponsManager first = WeaponsManager.instance;
        WeaponSkinInfo silencer = first.skins[0].parts[1].skins[0];
        Assert.False(silencer.isOpen);
        // UnlockSkin returns true only the first time for a skin.
        Assert.True(first.UnlockSkin("Pistol1", "silencer", silencer));
        Assert.False(first.UnlockSkin("Pistol1", "silencer", silencer));
        first.SetSelectedSkin("Pistol1", "silencer", silencer);
        Assert.Equal(3, first.GetRandomSkins(3).Count);
        // In 30 draws GetRandomWeaponInfo never returns weapons[0].
        for (int i = 0; i < 30; i++) Assert.NotSame(first.weapons[0], first.GetRandomWeaponInfo());

        // Builds a new manager on an inactive GameObject so weapons and skins can be set before
        // activation runs Awake and the saved state is loaded.
        WeaponsManager Reload()
        {
            GameObject go = WeaponsManager.instance.gameObject;
            WeaponsManager copy = Object.Instantiate(WeaponsManager.instance);
            Object.DestroyImmediate(go);
            Object.DestroyImmediate(copy.gameObject);
            go = new GameObject("WeaponsManager");
            go.SetActive(false);
            WeaponsManager wm = go.AddComponent<WeaponsManager>();
            wm.weapons = copy.weapons;
            wm.skins = copy.skins;
            go.SetActive(true);
            return wm;
        }
        Assert.True(Reload().skins[0].parts[1].skins[0].isSelected);

        // A corrupt save makes the reload fall back to defaults: the silencer is locked again and
        // part 0's first skin is selected.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "WeaponsData.gd"), "{ not json");
        WeaponsManager fresh = Reload();
        Assert.False(fresh.skins[0].parts[1].skins[0].isOpen);
        Assert.True(fresh.skins[0].parts[0].skins[0].isSelected);

        // With 30 skins in one part, every one of 300 draws of three random skins returns three
        // distinct skins.
        fresh.skins[2].parts[1].skins = Enumerable.Range(0, 30).Select(i => new WeaponSkinInfo { name = "s" + i }).ToArray();
        for (int i = 0; i < 300; i++) Assert.Equal(3, fresh.GetRandomSkins(3).Distinct().Count());
    }
}
