/*
 * Drives the map generator, the notification queue, the power-up popup and the patrolling camera
 * through a built scene, and checks what they leave on screen. Each test builds the scene with
 * Scene, sometimes changing components before start. It then advances the engine with Frame, Run
 * or RunUntil and asserts on positions, sprites and texts. The map checks rest on two helpers:
 * Pool lists one named pool's objects, and Gap gives the spacing that map creation keeps between
 * two layers, so every pair of placed objects can be checked. Objects out of play sit at Parked,
 * which marks them as unplaced or returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests : EngineTest
{
    /// <summary>
    /// Position of pool objects that are not on the map, as the unplaced winter pool shows; an
    /// object counts as placed or respawned once it leaves here, and as returned once it is back.
    /// </summary>
    static readonly Vector3 Parked = new Vector3(-200, -200, 0);

    /// <summary>
    /// Maps each index 0..childCount-1 to its child through Select(t.GetChild), so the list keeps
    /// sibling order.
    /// </summary>
    static List<Transform> Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild).ToList();

    /// <summary>
    /// First throws when the generator has no child named key, so only the pool names asserted in
    /// the first test work here.
    /// </summary>
    static List<Transform> Pool(string key) => Children(Children(MapGenerator.Instance.transform).First(c => c.name == key));

    // The distance CreateMap keeps between two placed objects in whatever order they land (clearance radius + the
    // collider's 1); 0 where it keeps none: trees ignore later boxes and weapons.
    static float Gap(int a, int b)
    {
        // Example: a tree with a wall gives 3, and so do two trees, since the first check catches
        // them; two boxes give 5; two weapons of one layer give 4; a tree with a box gives 0,
        // because the last line matches only a wall with a box.
        int tree = GameLayers.Tree.Value, wall = GameLayers.Wall.Value, box = GameLayers.Box.Value;
        if ((a == tree || a == wall) && (b == tree || b == wall))
            return 3;
        if (a == b)
            return a == box ? 5 : 4;
        return (a == wall && b == box) || (a == box && b == wall) ? 3 : 0;
    }

    [Fact]
    public void MapPoolsClassicAndTheEventMapScattersWithoutOverlapAndRespawnsReturnedObjects()
    {
        Scene(root => root.GetComponentInChildren<Values>(true).MapSize = 40); // crowded: overlaps would show
        var map = MapGenerator.Instance;
        // Ground, three containers, then one pool per map type and object kind, in this fixed
        // order.
        Assert.Equal(new[] { "mapGround", "BoxContainer", "MeleeWeaponContainer", "RangeWeaponContainer", "ClassicTree", "ClassicWall", "WinterEventPineTree", "WinterEventIceWall" },
            Children(map.transform).Select(c => c.name));
        Assert.Equal(MapType.WinterEvent, map.GetMapType("WinterEvent"));
        // With one tree placed at (5,5), the random pick from that pool can only be that tree; the
        // untouched wall pool yields a parked wall's position.
        map.LocateAnObject("ClassicTree", new Vector3(5, 5, 0));
        Assert.Equal(new Vector3(5, 5, 0), Pool("ClassicTree")[0].position);
        Assert.Equal(new Vector2(5, 5), map.GetRandomObjectPos("ClassicTree", 10));
        Assert.Equal((Vector2)Parked, map.GetRandomObjectPos("ClassicWall"));

        bool done = false;
        // CreateMap places objects over several frames and then calls back, so the wait needs both
        // the callback and every collected object off Parked.
        map.CreateMap(MapType.Classic, () => done = true);
        var placed = Pool("ClassicTree").Concat(Pool("ClassicWall")).Concat(Children(map.BoxContainer))
            .Concat(Children(map.MeleeWeaponContainer)).Concat(Children(map.RangeWeaponContainer)).ToList();
        RunUntil(() => done && placed.All(p => p.position != Parked));
        Assert.Equal(8 + 4 + 16 + 16, placed.Count);
        Assert.Equal("ClassicGround", map.mapGround.sprite.name);
        // Only the Classic pools are used, so the winter pool stays parked.
        Assert.All(Pool("WinterEventPineTree"), p => Assert.Equal(Parked, p.position));
        // Checks each unordered pair once (i < j) against Gap for their layers, naming both
        // objects when they sit too close.
        for (int j = 0; j < placed.Count; j++)
            for (int i = 0; i < j; i++)
                Assert.True(Vector2.Distance(placed[i].position, placed[j].position) >= Gap(placed[i].gameObject.layer, placed[j].gameObject.layer), placed[i].name + " on " + placed[j].name);

        var melee = map.MeleeWeaponContainer.GetChild(0).GetComponent<IdleMeleeWeapon>();
        var data = melee.Data;
        Transform box = map.BoxContainer.GetChild(0), range = map.RangeWeaponContainer.GetChild(0);
        // A returned object is parked; in Classic mode ReturnMeleeWeapon and ReturnBox respawn it,
        // and the weapon gets a new data object of the same type.
        map.ReturnObject(melee.transform);
        map.ReturnObject(box);
        GameManager.Instance.Mode = GameMode.Classic;
        map.ReturnMeleeWeapon(melee);
        map.ReturnBox(box);
        RunUntil(() => melee.transform.position != Parked && box.position != Parked);
        Assert.NotSame(data, melee.Data);
        Assert.Equal(data.type, melee.Data.type);
        // In ClosingBorder mode the returned range weapon and box are parked right after the
        // calls, with no respawn.
        GameManager.Instance.Mode = GameMode.ClosingBorder;
        map.ReturnRangeWeapon(range.GetComponent<IdleRangeWeapon>());
        map.ReturnBox(box);
        Assert.Equal(Parked, range.position);
        Assert.Equal(Parked, box.position);
        AssertNoErrors();
    }

    [Fact]
    public void LookupsWithNothingToFindChangeNothing()
    {
        Scene();
        var map = MapGenerator.Instance;
        // Five placements into a pool that holds four walls: the fifth finds no free wall and
        // moves nothing, so x stays 1 to 4.
        for (int x = 1; x <= 5; x++)
            map.LocateAnObject("ClassicWall", new Vector3(x, 0, 0));
        Assert.Equal(new[] { 1f, 2, 3, 4 }, Pool("ClassicWall").Select(w => w.position.x));
        // An unknown pool name is ignored, and random picks from an unknown pool or from a pool
        // with nothing placed give Vector2.zero.
        map.LocateAnObject("Unknown", Vector3.one);
        Assert.Equal(Vector2.zero, map.GetRandomObjectPos("Unknown"));
        Assert.Equal(Vector2.zero, map.GetRandomObjectPos("ClassicTree", 1));
        Assert.Equal(MapType.Classic, map.GetMapType("Winter"));
    }

    [Theory]
    [InlineData(true, 5f, "WinterEventGround")]
    [InlineData(true, 0f, null)]
    [InlineData(false, 5f, null)]
    public void GroundIsSwappedAtStartOnlyForEventPlayWithPlayTime(bool eventPlay, float playTime, string ground)
    {
        // Play time is set before Scene so that start sees it; only event play with nonzero play
        // time swaps in the winter ground, else no ground sprite name.
        ScoreManager.TotalPlayTime = playTime;
        Scene(root => root.GetComponentInChildren<GameManager>(true).isEventPlayActive = eventPlay);
        Assert.Equal(ground, MapGenerator.Instance.mapGround.sprite?.name);
    }

    [Fact]
    public void NotificationsPlayOneAtATimeAndTheObjectHidesWhenDone()
    {
        Scene();
        var n = NotificationSystem.Instance;
        // The notification object starts inactive and is shown only while pushes are playing.
        Assert.False(n.gameObject.activeSelf);
        Sprite skull = new Sprite { name = "skull" }, gold = new Sprite { name = "gold" };
        // Packs icon, static text, dynamic text and font size into one string, so each step
        // compares the whole display.
        string Shown() => $"{n.NotificationIcon.sprite.name}|{n.NotificationStaticText.text}|{n.NotificationDynamicText.text}|{n.NotificationDynamicText.fontSize}";

        // Two pushes in one frame queue up: the first shows at once and is still up after 1.4 s,
        // and the second replaces it by 1.8 s.
        n.PushNotification(NotificationType.Kill, "Bob", skull);
        n.PushNotification(NotificationType.Achievement, "Gold", gold, "Unlocked!");
        Engine.Frame();
        Assert.Equal("skull|You eliminated|Bob|30", Shown());
        Assert.Equal("NotificationPopupAnim", n.NotificationAnimController.CurrentState);
        Engine.Run(1.4f);
        Assert.Equal("skull|You eliminated|Bob|30", Shown());
        Engine.Run(0.4f);
        Assert.Equal("gold|Unlocked!|Gold|30", Shown());
        // Once the queue empties, the object deactivates and the animator's isPlaying flag is
        // cleared.
        RunUntil(() => !n.gameObject.activeSelf, 2);
        Assert.False(n.NotificationAnimController.GetBool("isPlaying"));

        // Each push is its own copy of the entry: queued pushes of one type keep their values, and the entry its defaults.
        n.PushNotification(NotificationType.Kill, "Ann");
        n.PushNotification(NotificationType.Kill);
        n.PushNotification(NotificationType.Achievement, "Silver");
        Engine.Frame();
        // Pushes without an icon fall back to the entry's kill icon and font size 25, and a push
        // with no text shows an empty name.
        Assert.Equal("killIcon|You eliminated|Ann|25", Shown());
        Engine.Run(1.6f);
        Assert.Equal("killIcon|You eliminated||25", Shown());
        Engine.Run(1.6f);
        Assert.Equal("achievementIcon|Achievement unlocked|Silver|25", Shown());
        RunUntil(() => !n.gameObject.activeSelf, 2);
    }

    [Fact]
    public void PickupsOfOneTypeShowAsOnePopupWithTheirCount()
    {
        Scene();
        var p = PowerUpAnimScript.Instance;
        var completed = new List<string>();
        // onComplete gets each type with the number of pickups merged into its popup.
        p.onComplete = (type, count) => completed.Add(type + " " + count);
        p.ShowPowerUp(PowerUpType.Speed);
        p.ShowPowerUp(PowerUpType.Shield);
        p.ShowPowerUp(PowerUpType.Speed);
        Engine.Frame();
        // The second Speed merged into the first before the frame, so one Speed popup shows count
        // 2 at full alpha and Shield waits.
        Assert.Equal("speedIcon|Speed up!|2|1", $"{p.PowerUpIcon.GetComponent<Image>().sprite.name}|{p.PowerUpDescription.text}|{p.PowerUpCount.text}|{p._canvas.alpha}");
        RunUntil(() => completed.Count == 2, 4);
        Assert.Equal(new[] { "Speed 2", "Shield 1" }, completed);
        // After both popups complete, the canvas is faded to alpha 0.
        Assert.Equal(0, p._canvas.alpha);
    }

    [Fact]
    public void PatrollingCameraRoamsInsideTheAreaPinsToTheCentreAndStops()
    {
        Scene();
        var cam = PatrollingCamera.Instance;
        var game = GameManager.Instance;
        var centre = new Vector3(0, 0, -10);
        // With five players and a living area of 60, the camera roams; over 150 frames it must get
        // between 1 and 60 units from the origin.
        game.PlayerCount = 5;
        game.CurrentLivingAreaSize = 60;
        cam.StartCamPatrol();
        float farthest = 0;
        for (int i = 0; i < 150; i++)
        {
            Engine.Frame();
            farthest = Math.Max(farthest, Vector2.Distance(cam.transform.position, Vector2.zero));
        }
        Assert.InRange(farthest, 1, 60);

        // At area 50 the camera is pinned to the centre at z -10 but still patrolling; at area 10
        // the next frame ends the patrol.
        game.CurrentLivingAreaSize = 50;
        RunUntil(() => cam.transform.position == centre, 5);
        Engine.Run(0.5f);
        Assert.True(cam.isPatrolling);
        Assert.Equal(centre, cam.transform.position);
        game.CurrentLivingAreaSize = 10;
        Engine.Frame();
        Assert.False(cam.isPatrolling);

        game.CurrentLivingAreaSize = 60;
        cam.StartCamPatrol();
        Engine.Run(1);
        // Interrupt stops the patrol on the next frame and leaves the camera off centre;
        // StartCamPatrol starts it again.
        cam.interrupt = true;
        Engine.Frame();
        Assert.False(cam.isPatrolling);
        Assert.NotEqual(centre, cam.transform.position);
        cam.StartCamPatrol();
        Engine.Run(1);
        Assert.True(cam.isPatrolling);
    }
}
