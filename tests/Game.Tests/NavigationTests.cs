/*
 * Checks the bot navigation code. That covers graph generation on test ground, GraphManager's path
 * and point queries, saving and loading graphs through GraphCanvas, the tester that walks each
 * link with a physics body, bots following paths and aiming, and the platform generator. Graph
 * tools are assembled in code as GraphPrefabs plus AutoGenerateGraph on one object, with a prefab
 * point and two move types, walk and jump. Links are one-way, so tests that expect both directions
 * check each.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NavigationTests : SceneTest
{
    /// <summary>
    /// The template point given to GraphPrefabs.prefabGraphPoint. Its link list starts empty rather
    /// than null.
    /// </summary>
    static GraphPoint PrefabPoint()
    {
        GameObject go = GameObject.CreatePrefab("GraphPoint");
        go.AddComponent<SpriteRenderer>();
        GraphPoint p = go.AddComponent<GraphPoint>();
        p.linkPoints = new List<LinkInfo>();
        return p;
    }

    /// <summary>The graph tools on one object, as the editor scene has them.</summary>
    static AutoGenerateGraph Tools()
    {
        GameObject go = MatchScene.Root("Graph");
        GraphPrefabs prefabs = go.AddComponent<GraphPrefabs>();
        prefabs.prefabGraphPoint = PrefabPoint();
        prefabs.groundLayerMask = LayerMask.GetMask("Ground");
        prefabs.typesMoveToLinkPoint = new[] { new TypeMove { name = "walk", needJump = false }, new TypeMove { name = "jump", moveY = 3f } };
        return go.AddComponent<AutoGenerateGraph>();
    }

    static GraphPoint[] Points => All<GraphPoint>();

    static bool Linked(GraphPoint a, GraphPoint b) => a.linkPoints.Any(l => l.linkPoint == b);

    [Fact]
    public void GeneratedGraphSitsOnPlatformsWithoutBuriedOrCloseDuplicatesAndLinksNeighboursInReach()
    {
        MatchScene.Ground(-5, 5, 0);
        MatchScene.Ground(5, 7, 0);
        MatchScene.Ground(1, 2, 1);
        MatchScene.Ground(-2, -1.5f, 2.5f, 0.5f);
        MatchScene.Ground(20, 24, 0);
        AutoGenerateGraph tools = Tools();
        MatchScene.Activate();

        tools.GenerateGraph();
        GraphPoint[] points = Points;
        GraphPoint[] floor = points.Where(p => Mathf.Abs(p.transform.position.y) < 0.01f && p.transform.position.x < 10).OrderBy(p => p.transform.position.x).ToArray();
        // Floor points start 0.2 inside the left end (-5 + 0.2 = -4.8) and lie at most 1.5 apart
        // up to x 0.9.
        Assert.Equal(-4.8f, floor[0].transform.position.x, 3);
        for (int i = 1; floor[i].transform.position.x < 0.9f; i++) Assert.True(floor[i].transform.position.x - floor[i - 1].transform.position.x <= 1.5f);
        // No point lies between 0.9 and 2.1, under the Ground(1, 2, 1) piece. Where the first two
        // grounds meet, near x 5, only one point stands, exactly at 5.0.
        Assert.DoesNotContain(floor, p => p.transform.position.x > 0.9f && p.transform.position.x < 2.1f);
        Assert.Single(floor, p => p.transform.position.x > 4.5f && p.transform.position.x < 5.6f);
        Assert.Equal(5.0f, floor.Single(p => p.transform.position.x > 4.5f && p.transform.position.x < 5.6f).transform.position.x, 3);
        // The raised platform gets a single point, the only one above y 2.
        Assert.Single(points, p => p.transform.position.y > 2);
        // The far ground gets points 1.2 apart from 20.2: 20.2, 21.4, 22.6.
        Assert.Equal(new[] { 20.2f, 21.4f, 22.6f }, points.Where(p => p.transform.position.x > 10).Select(p => p.transform.position.x).OrderBy(x => x).Take(3).Select(x => (float)System.Math.Round(x, 1)));

        // Neighbouring floor points link both ways, but no link skips a point. floor[0] reaches
        // the raised point, and nothing on the main floor links to the far ground.
        for (int i = 1; i < floor.Length; i++)
        {
            Assert.True(Linked(floor[i - 1], floor[i]) && Linked(floor[i], floor[i - 1]));
            if (i > 1) Assert.False(Linked(floor[i - 2], floor[i]));
        }
        GraphPoint top = points.Single(p => p.transform.position.y > 2);
        Assert.True(Linked(floor[0], top));
        Assert.DoesNotContain(points.Where(p => p.transform.position.x > 10), p => floor.Any(f => Linked(f, p)));
    }

    [Fact]
    public void GraphManagerFindsPathsNearAndRandomPoints()
    {
        // The links a→b, b→c, a→c, c→d and b→a make a→c→d the shortest route to d, two hops
        // against three through b.
        GraphPoint a = Point("A", 0, 0), b = Point("B", 3, 0), c = Point("C", 3, 3), d = Point("D", 10, 0);
        a.LinkPoint(b); b.LinkPoint(c); a.LinkPoint(c); c.LinkPoint(d); b.LinkPoint(a);
        GraphManager manager = new GameObject("GraphManager").AddComponent<GraphManager>();

        // GetPath returns point indices, which GetPointFromIndex turns back into points.
        Assert.Equal(new[] { a, c, d }, manager.GetPath(a, d).ConvertAll(manager.GetPointFromIndex));
        Assert.Equal(new[] { b, a }, manager.GetPath(b, a).ConvertAll(manager.GetPointFromIndex));
        // (2.5, 2.5) is about 0.71 from c, nearer than any other point, and (50, 0) is nearest d.
        Assert.Same(c, manager.GetNearPoint(new Vector3(2.5f, 2.5f, 0)));
        Assert.Same(d, manager.GetNearPoint(new Vector3(50, 0, 0)));
        // Within 2.1 of (3, 1) lie b at 1 and c at 2, while a is about 3.16 and d about 7.07 away,
        // so only b or c may be picked. A radius that holds no point still returns one.
        for (int i = 0; i < 20; i++)
        {
            Assert.Contains(manager.GetRandomPointInRadius(new Vector3(3, 1, 0), 2.1f), new[] { b, c });
            Assert.Contains(manager.GetRandomPoint(), new[] { a, b, c, d });
        }
        Assert.NotNull(manager.GetRandomPointInRadius(new Vector3(100, 100, 0), 1));
    }

    static GraphCanvas Canvas()
    {
        GameObject go = MatchScene.Root("GraphCanvas");
        GraphCanvas canvas = go.AddComponent<GraphCanvas>();
        canvas.textProgress = MatchScene.Add<Text>(go, "textProgress");
        canvas.textTime = MatchScene.Add<Text>(go, "textTime");
        return canvas;
    }

    [Fact]
    public void CanvasSavesNormalLinksAndLoadsThemBackAndRefusesOtherFiles()
    {
        AutoGenerateGraph tools = Tools();
        GraphCanvas canvas = Canvas();
        MatchScene.Root("GraphManager").AddComponent<GraphManager>();
        MatchScene.Activate();
        GraphPoint a = tools.CreateGraphPointWithName("GP_1", new Vector3(0, 0, 0));
        GraphPoint b = tools.CreateGraphPointWithName("GP_2", new Vector3(2, 0, 0));
        GraphPoint c = tools.CreateGraphPointWithName("GP_3", new Vector3(2, 2, 0));
        // a→b and b→c are normal links and b→a is not. After reloading, b keeps only its jump
        // link.
        LinkInfo ab = a.LinkPoint(b);
        ab.isNormalLink = ab.isCheck = true;
        ab.nameMoveType = "walk";
        ab.timeMove = 0.5f;
        LinkInfo bc = b.LinkPoint(c);
        bc.isNormalLink = true;
        bc.nameMoveType = "jump";
        b.LinkPoint(a);
        // Saving writes Graph_Game.gd under Application.persistentDataPath.
        canvas.ClickSave();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Graph_Game.gd")));

        // Destroying every point first means whatever exists after ClickLoad came from the file.
        foreach (GraphPoint p in Points) Object.DestroyImmediate(p.gameObject);
        canvas.ClickLoad();
        Dictionary<string, GraphPoint> loaded = Points.ToDictionary(p => p.name);
        Assert.Equal(new Vector3(2, 2, 0), loaded["GP_3"].transform.position);
        // The walk link returns with its target, move type, time and both flags intact.
        LinkInfo walk = loaded["GP_1"].linkPoints.Single();
        Assert.Equal((loaded["GP_2"], "walk", 0.5f, true, true), (walk.linkPoint, walk.nameMoveType, walk.timeMove, walk.isCheck, walk.isNormalLink));
        Assert.Equal("jump", loaded["GP_2"].linkPoints.Single().nameMoveType);
        // GraphManager holds the three loaded points and finds a three-point path from GP_1 to
        // GP_3. RefreshPoints leaves the count at three.
        Assert.Equal(3, GraphManager.instance.points.Count);
        Assert.Equal(3, GraphManager.instance.GetPath(loaded["GP_1"], loaded["GP_3"]).Count);
        GraphManager.instance.RefreshPoints();
        Assert.Equal(3, GraphManager.instance.points.Count);

        // A file that BinaryFormatter can read but that holds a list of strings makes ClickLoad
        // throw SerializationException.
        using (FileStream file = File.Create(Path.Combine(Application.persistentDataPath, "Graph_Game.gd")))
            new BinaryFormatter().Serialize(file, new List<string> { "not a graph" });
        Assert.Throws<SerializationException>(() => canvas.ClickLoad());
    }

    [Fact]
    public void CanvasAddsOneTestBotAndMovesIt()
    {
        StartMatch(ModeGame.DeathMatch, 0);
        GraphCanvas canvas = Canvas();
        MatchScene.Activate();
        // Clicking Add Bot twice leaves a single bot. Move Bot then moves it more than 0.5 units
        // in a second even though it is paused.
        canvas.ClickAddBot();
        Frames(1);
        canvas.ClickAddBot();
        Frames(1);
        BotGraphMoveController bot = All<BotGraphMoveController>().Single();
        bot.Pause();
        Vector3 start = bot.transform.position;
        canvas.ClickMoveBot();
        Seconds(1f);
        Assert.True(Vector2.Distance(start, bot.transform.position) > 0.5f);
    }

    [Fact]
    public void GraphTestWalksEveryLinkAndMarksHowItCanBeMoved()
    {
        MatchScene.Ground(-10, 10, 0);
        MatchScene.Ground(2, 5, 2.5f, 0.5f);
        AutoGenerateGraph tools = Tools();
        GraphCanvas canvas = Canvas();

        // The walker prefab given to MorePlayersGraph is a physics body with a box collider, a
        // MoveController, a PlayerGraph and a ground trigger child. Two walkers are requested,
        // with testP1 and testP2 as extra move controllers.
        GameObject walker = GameObject.CreatePrefab("PlayerGraph");
        walker.AddComponent<Rigidbody2D>();
        MatchScene.Box(walker, 0.5f, 1.8f, 0.9f, false);
        walker.AddComponent<MoveController>();
        PlayerGraph prefab = walker.AddComponent<PlayerGraph>();
        prefab.groundTrigger = MatchScene.Child(walker, "groundTrigger").transform;

        GameObject testGo = MatchScene.Root("MorePlayersGraph");
        MorePlayersGraph more = testGo.AddComponent<MorePlayersGraph>();
        more.prefabPlayerGraph = prefab;
        more.countPlayers = 2;
        more.testP1 = MatchScene.Child(testGo, "testP1").AddComponent<MoveController>();
        more.testP2 = MatchScene.Child(testGo, "testP2").AddComponent<MoveController>();
        MatchScene.Activate();

        // A and B share the floor, C stands on the platform 2.5 up, and High is 9 up, over A.
        GraphPoint a = tools.CreateGraphPointWithName("A", new Vector3(-2, 0, 0));
        GraphPoint b = tools.CreateGraphPointWithName("B", new Vector3(0, 0, 0));
        GraphPoint c = tools.CreateGraphPointWithName("C", new Vector3(3, 2.5f, 0));
        GraphPoint high = tools.CreateGraphPointWithName("High", new Vector3(-2, 9, 0));
        LinkInfo ab = a.LinkPoint(b), bc = b.LinkPoint(c), cb = c.LinkPoint(b), aHigh = a.LinkPoint(high);
        Frames(1);

        // ClickStart begins trying the links, and canvas.isRun must turn false within 60 simulated
        // seconds.
        canvas.ClickStart();
        Assert.True(EngineLoop.Run(60f, () => !canvas.isRun));
        // All four links are tried and checked. A→B and C→B are walks, B→C needs a jump, and
        // A→High is not marked normal. The 2-unit walk from A to B takes between 0.3 and 1 second.
        Assert.Equal("4 / 4", canvas.textProgress.text);
        Assert.EndsWith(" s", canvas.textTime.text);
        Assert.All(new[] { ab, bc, cb, aHigh }, l => Assert.True(l.isCheck));
        Assert.Equal((true, "walk"), (ab.isNormalLink, ab.nameMoveType));
        Assert.Equal((true, "jump"), (bc.isNormalLink, bc.nameMoveType));
        Assert.Equal((true, "walk"), (cb.isNormalLink, cb.nameMoveType));
        Assert.False(aHigh.isNormalLink);
        Assert.True(ab.timeMove > 0.3f && ab.timeMove < 1f);
    }

    [Fact]
    public void BotWalksAndJumpsItsPathToEachTargetAndGetsBackOnItAfterAFailedStep()
    {
        UserPlayer user = StartMatch(ModeGame.DeathMatch, 1);
        // The user is parked at (40, -50) and put back after every step, far from the bot.
        user.transform.position = new Vector3(40, -50, 0);
        BotGraphMoveController bot = All<BotGraphMoveController>().Single();
        // reached collects each target the bot stood on while grounded within 0.3 units. wasHigh
        // records the bot standing grounded above 2.4.
        var reached = new HashSet<GraphPoint>();
        bool wasHigh = false;
        GraphPoint step = bot.pointBegin, target = bot.pointEnd;
        for (float t = 0; t < 40f; t += 1f / 60f)
        {
            EngineLoop.Step();
            user.transform.position = new Vector3(40, -50, 0);
            if (bot.moveController.GetIsGrounded() && Vector2.Distance(bot.transform.position, bot.pointEnd.transform.position) < 0.3f) reached.Add(bot.pointEnd);
            // Until the bot is thrown off its path, each step goes to a point linked from where the
            // bot stands, and a new target comes only once the last was reached.
            if (t < 20f && bot.pointBegin != step) Assert.True(Linked(GraphManager.instance.GetNearPoint(bot.transform.position), bot.pointBegin), step.name + " -> " + bot.pointBegin.name);
            if (t < 20f && bot.pointEnd != target) Assert.Contains(target, reached);
            step = bot.pointBegin;
            target = bot.pointEnd;
            wasHigh |= bot.moveController.GetIsGrounded() && bot.transform.position.y > 2.4f;
            // Once, in the step near t = 20 (the 0.02 window holds one 1/60-second step), the bot
            // is thrown to (0, 6), off its path. The path checks above stop at t = 20 for that
            // reason.
            if (t > 20f && t < 20.02f) bot.transform.position = new Vector3(0, 6, 0);
        }
        // After 40 seconds the bot has reached at least three targets and stood high at least
        // once, and its height ends near 0 or 2.5.
        Assert.True(reached.Count >= 3);
        Assert.True(wasHigh);
        Assert.True(Mathf.Abs(bot.transform.position.y) < 0.1f || Mathf.Abs(bot.transform.position.y - 2.5f) < 0.1f);
    }

    [Fact]
    public void BotAimsAtAnEnemyInSightAndStopsWhenItIsHiddenOrFar()
    {
        UserPlayer user = StartMatch(ModeGame.DeathMatch, 1);
        BotGraphMoveController bot = All<BotGraphMoveController>().Single();
        bot.transform.position = new Vector3(-6, 0, 0);
        bot.Pause();
        Frames(2);
        float angle;
        // With the bot held at (-6, 0), an enemy 4 units to its right is seen at an angle within
        // 15 degrees of 0, wrapping around 360.
        user.transform.position = new Vector3(-2, 0, 0);
        Frames(1);
        Assert.True(bot.CheckRaycastAiming360(out angle));
        Assert.True(angle <= 15 || angle >= 345);
        // CheckRaycastAiming360 reports no target in three cases: the user 2.5 directly above, the
        // user at x 4.75 on the same floor, and the user 4 units right of the bot moved to x 10.
        user.transform.position = new Vector3(-6, 2.5f, 0);
        Frames(1);
        Assert.False(bot.CheckRaycastAiming360(out angle));
        user.transform.position = new Vector3(4.75f, 0, 0);
        Frames(1);
        Assert.False(bot.CheckRaycastAiming360(out angle));
        bot.transform.position = new Vector3(10, 0, 0);
        user.transform.position = new Vector3(14, 0, 0);
        Frames(1);
        Assert.False(bot.CheckRaycastAiming360(out angle));
        bot.transform.position = new Vector3(-6, 0, 0);

        bot.Unpause();
        // Keep puts the user back at the offset each step and resets its health to 100, so the
        // bot's fire never kills it during the check.
        void Keep(Vector3 offset, float seconds)
        {
            for (float t = 0; t < seconds; t += 1f / 60f)
            {
                user.transform.position = bot.transform.position + offset;
                user.health = 100;
                EngineLoop.Step();
            }
        }
        // 4 units to the left, the bot aims and starts shooting at an angle between 165 and 195
        // degrees. 30 units above, it stops both.
        Keep(new Vector3(-4, 0, 0), 1f);
        Assert.True(bot.ragdoll.isAiming && bot.ragdoll.weapon.isStartShoot);
        Assert.InRange(bot.ragdoll.aimingAngle, 165f, 195f);
        Keep(new Vector3(0, 30, 0), 1f);
        Assert.False(bot.ragdoll.isAiming || bot.ragdoll.weapon.isStartShoot);
    }

    [Fact]
    public void GraphBotWalksToThePointNearestItsTargetOnceNIsPressed()
    {
        UserPlayer user = StartMatch(ModeGame.DeathMatch, 0);
        // Pressing N sends the graph bot to F8, the point nearest the target at (8.3, 0.2). Within
        // 20 simulated seconds the bot must stand grounded within 0.15 units of (8, 0).
        MatchScene.Manager.targetForBot.position = new Vector3(8.3f, 0.2f, 0);
        BotPlayerGraph bot = Object.Instantiate(MatchScene.PrefabPlayer<BotPlayerGraph>("BotPlayerGraph", user.prefabRagdoll));
        Input.PressKey(KeyCode.N);
        Assert.True(EngineLoop.Run(20f, () => bot.pointEnd && Vector2.Distance(bot.transform.position, new Vector2(8, 0)) < 0.15f && bot.moveController.GetIsGrounded()));
        Assert.Equal("F8", bot.pointEnd.name);
    }

    [Fact]
    public void PlatformsFillRowsInsideTheBordersAndBlocksSitFlushWithTheirEnds()
    {
        GameObject go = MatchScene.Root("Generator");
        PlatformPrefabs prefabs = go.AddComponent<PlatformPrefabs>();
        GameObject platform = GameObject.CreatePrefab("Platform");
        prefabs.prefabPlatform = platform.AddComponent<SpriteRenderer>();
        prefabs.parentForPlatforms = MatchScene.Child(go, "platforms").transform;
        // The borders span x -10 to 10 and y 0 to 5.
        prefabs.borderLeft = MatchScene.Child(go, "left", -10, 0).transform;
        prefabs.borderRight = MatchScene.Child(go, "right", 10, 0).transform;
        prefabs.borderBottom = MatchScene.Child(go, "bottom", 0, 0).transform;
        prefabs.borderTop = MatchScene.Child(go, "top", 0, 5).transform;
        AutoGeneratePlatforms generator = go.AddComponent<AutoGeneratePlatforms>();
        MatchScene.Activate();

        // Rows sit at y 1 to 4. Each fits inside the side borders: its centre ± half its width
        // stays within ±10, with 0.001 slack.
        generator.GenerateHorizontal();
        SpriteRenderer[] rows = prefabs.parentForPlatforms.GetComponentsInChildren<SpriteRenderer>();
        Assert.NotEmpty(rows);
        Assert.All(rows, p =>
        {
            Assert.Contains(p.transform.position.y, new[] { 1f, 2f, 3f, 4f });
            Assert.True(p.transform.position.x + p.size.x / 2 <= 10.001f);
            Assert.True(p.transform.position.x - p.size.x / 2 >= -10.001f);
        });

        // Blocks are children of rows, offset so one edge meets the row's end. For a 6-wide row
        // and a 1-wide block, |x| = (6 − 1) / 2 = 2.5. Blocks draw at sorting order 1, and at
        // least one row gets them.
        generator.GenerateVertical();
        foreach (SpriteRenderer p in rows)
            foreach (Transform child in p.transform)
            {
                SpriteRenderer block = child.GetComponent<SpriteRenderer>();
                Assert.Equal((p.size.x - block.size.x) / 2, Mathf.Abs(child.localPosition.x), 3);
                Assert.Equal(1, block.sortingOrder);
            }
        Assert.Contains(rows, p => p.transform.childCount > 0);

        // ClearPlatforms removes every row from the parent.
        generator.ClearPlatforms();
        Assert.Equal(0, prefabs.parentForPlatforms.childCount);
    }
}
