/*
 * Builds the game's whole main scene in code and returns its root, so a host can run the game
 * without a saved scene file. Build creates every manager, prefab template and UI screen under an
 * inactive root. It wires public fields directly and private serialized ones through Set, lets the
 * optional configure callback change the result, and only then activates the root, so components
 * wake up already wired. Small data helpers turn short argument lists into config objects, and
 * object helpers create named objects and placeholder sprites. The static prefabs holder and the
 * Events list are shared state that each Build call replaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalraVo.Achievement;
using DalraVo.Currency;
using DalraVo.Ranking;
using DalraVo.Security;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// The game's main scene, built in code as Unity would load it: every object under one inactive root "Main",
// fields wired, then configure(root), then the root is activated (Awake/OnEnable in hierarchy order).
public static class MainScene
{
    // The events of the last built scene (EasterEvent, HalloweenEvent, WinterEvent): configure may change them.
    public static List<SpecialEvent> Events { get; private set; }

    /// <summary>
    /// Holder for prefab templates: map props, boxes, pooled items, the achievement row and the
    /// animated star. Build sets it first, and Prefab and AchievementScreen parent objects under
    /// it, so those helpers only work during or after a Build. Each Build points it at the new
    /// scene's holder.
    /// </summary>
    static Transform prefabs;

    public static GameObject Build(Action<GameObject> configure = null)
    {
        // While the root is inactive, no component's Awake or OnEnable can run against half-wired
        // fields; they run only at the SetActive(true) near the end.
        var root = new GameObject("Main");
        root.SetActive(false);
        // Created inactive, so templates parented here stay out of the active hierarchy and do not
        // wake up as live scene objects; other code works from copies of them.
        prefabs = Obj("Prefabs", root.transform, false).transform;

        // Managers, in the order their Awakes read each other.
        var remote = Add<RemoteSettingsUtility>("RemoteSettingsUtility", root.transform);
        // The config is a fresh instance, not a loaded asset, so it starts from the class
        // defaults. The default remote value below is written only when GetString returns null for
        // the config key. A host or test that stores its own RemoteConfig(...) string under that
        // key before Build therefore keeps its own seasons.
        remote.GeneralConfig = ScriptableObject.CreateInstance<GeneralGameConfig>();
        remote.GeneralConfig.gameConfig.clownSeasonSettings.seasons = new SeasonSetting[0]; // as a saved asset holds it
        // No value given by the host or test: the remote service holds an active Winter season.
        if (RemoteSettings.GetString(remote.GeneralConfig.ConfigKey, null) == null)
            RemoteSettings.SetString(remote.GeneralConfig.ConfigKey, RemoteConfig(new SeasonSetting { seasonName = "Winter", isEventActive = true }));

        // ClownEvents gets a fresh EventData whose list is filled with the three special events
        // below.
        var events = Add<ClownEvents>("ClownEvents", root.transform);
        events.EventDataConfig = ScriptableObject.CreateInstance<EventData>();
        // Worked example: built at noon, from is yesterday at noon and to is thirty days later, so
        // the current time falls inside every event's window. Both strings use the current
        // culture's date format.
        string from = DateTime.Now.AddDays(-1).ToString(), to = DateTime.Now.AddDays(30).ToString();
        foreach (var name in new[] { "EasterEvent", "HalloweenEvent", "WinterEvent" })
            events.EventDataConfig.Events.Add(new SpecialEvent(name, from, to, false, new Sprite { name = name + "Flyer", rect = new Rect(0, 0, 540, 960) }));
        // This is the same list object, not a copy, so changes made through MainScene.Events
        // inside configure reach ClownEvents before it wakes.
        Events = events.EventDataConfig.Events;

        // Store order matters. The SkinCollection loop gives each item the index of its skin here
        // and treats index 5 onward as the winter season.
        var store = ScriptableObject.CreateInstance<SkinStore>();
        store.skins.AddRange(new[]
        {
            Skin("Classic", SkinCondition.Kill, 0, 2),
            Skin("Ninja", SkinCondition.Kill, 3),
            Skin("Sprinter", SkinCondition.VictoryTime, 120),
            Skin("Pilot", SkinCondition.WatchAd, 2),
            Skin("Hunter", SkinCondition.TotalKill, 10),
            Skin("Snowman", SkinCondition.PlayWinterXTimes, 1), // 5 and 6: winter-season skins
            Skin("Yeti", SkinCondition.TotalYetiCatch, 3),
        });
        // skinStore is a private serialized field on the manager, so it is written through Set.
        Set(Add<SkinStoreManager>("SkinStoreManager", root.transform), "skinStore", store);

        var achievements = Add<AchievementSystem>("AchievementSystem", root.transform);
        achievements.AchievementDataStore = ScriptableObject.CreateInstance<AchievementDataStore>();
        // The three star tiers target 10, 30 and 60 stars, with rewards of 10, 20 and 30 at levels
        // 1 to 3. The two winter tiers target 1 and 2 collected winter skins, matching the two
        // winter skins in the store.
        achievements.AchievementDataStore.Achievements = new List<AchievementData>
        {
            Achievement("stars_10", AchievementType.TotalStarCount, "Star Collector", "Have 10 stars", 10, 10, 1, "Classic"),
            Achievement("stars_30", AchievementType.TotalStarCount, "Star Hoarder", "Have 30 stars", 30, 20, 2, "Classic"),
            Achievement("stars_60", AchievementType.TotalStarCount, "Star Master", "Have 60 stars", 60, 30, 3, "Classic"),
            Achievement("winter_1", AchievementType.CollectWinterSkin, "First Snow", "Collect a winter skin", 1, 10, 1, "WinterEvent"),
            Achievement("winter_2", AchievementType.CollectWinterSkin, "Snow Collector", "Collect both winter skins", 2, 20, 2, "WinterEvent"),
        };
        Add<CurrencyManager>("CurrencyManager", root.transform);
        var ranking = Add<RankingManager>("RankingManager", root.transform);
        ranking.LevellingData = ScriptableObject.CreateInstance<LevellingData>();
        // Worked example: Ranks("Bronze", 10, 20, 40, 60) gives sub-ranks "Bronze 1" to "Bronze 4"
        // needing 10, 20, 40 and 60 stars, and Silver continues from 90 to 200. Four sub-ranks per
        // set matches the four ClosedBadge images on the ranking panel.
        ranking.LevellingData.Ranking = new[] { Ranks("Bronze", 10, 20, 40, 60), Ranks("Silver", 90, 120, 160, 200) };

        var values = Add<Values>("Values", root.transform);
        // Both rate settings share a minGameTime of 10. The first prompt setting uses afterSession
        // 1 and the later one uses 3.
        values.rate = JsonUtility.FromJson<RatePopupValues>("{\"afterSession\":1,\"minGameTime\":10}");
        values.laterRate = JsonUtility.FromJson<RatePopupValues>("{\"afterSession\":3,\"minGameTime\":10}");

        // Before Utils, so the start's session count reaches the menu rate button.
        var rate = Add<RatePopup>("RatePopup", root.transform);
        // The popup panel starts hidden; its texts and buttons sit inside it.
        rate.panel = Obj("panel", rate.transform, false);
        rate.titleText = UI<TextMeshProUGUI>("titleText", rate.panel.transform);
        rate.rateText = UI<TextMeshProUGUI>("rateText", rate.panel.transform);
        rate.rateButton = UI<Button>("rateButton", rate.panel.transform);
        rate.noButton = UI<Button>("noButton", rate.panel.transform);

        Add<Utils>("Utils", root.transform);
        Add<AIManager>("AIManager", root.transform);
        var game = Add<GameManager>("GameManager", root.transform);
        game.confetti = Obj("confetti", game.transform, false);
        // One melee entry is added per MeleeWeaponType value, named after that value and using the
        // same placeholder art for both sprites. The sixth argument rises by 10 with the value's
        // integer: 10 for 0, 20 for 1, 30 for 2.
        foreach (MeleeWeaponType t in Enum.GetValues(typeof(MeleeWeaponType)))
            game.MeleeWeapons.Add(new MeleeWeaponData(t.ToString(), t, Art(t), Art(t), Vector2.one, 10 + 10 * (int)t, 1, 0.5f, 1.5f));
        // One ranged entry is added per RangeWeaponType value, all with identical numbers; only
        // the name, type and art differ.
        foreach (RangeWeaponType t in Enum.GetValues(typeof(RangeWeaponType)))
            game.RangeWeapons.Add(new RangeWeaponData(t.ToString(), t, Art(t), Art(t), Vector2.one, 8, 1, 20, 15, 30, 15, 0.2f, 5, 50, 0.8f, 12));

        var player = Add<Character>("Player", root.transform);
        // The physics body sits on the Player object itself, while the skin and both hands are
        // child renderers. GameManager receives the character as playerCharacter.
        player.rigidbody = player.gameObject.AddComponent<Rigidbody2D>();
        player.skinRenderer = Add<SpriteRenderer>("skin", player.transform);
        player.leftHandRenderer = Add<SpriteRenderer>("leftHand", player.transform);
        player.rightHandRenderer = Add<SpriteRenderer>("rightHand", player.transform);
        game.playerCharacter = player;

        var camera = Add<PatrollingCamera>("Camera", root.transform);
        // The camera is moved to z = -10 in the root's space, and the shake component sits on a
        // child of it.
        camera.transform.localPosition = new Vector3(0, 0, -10);
        Add<CameraShake>("CameraShake", camera.transform);

        var map = Add<MapGenerator>("MapGenerator", root.transform);
        // Tint adds an EventColorChanger to the ground renderer, the same as for the HUD corners.
        map.mapGround = Tint(Add<SpriteRenderer>("mapGround", map.transform));
        map.BoxContainer = Obj("BoxContainer", map.transform).transform;
        map.MeleeWeaponContainer = Obj("MeleeWeaponContainer", map.transform).transform;
        map.RangeWeaponContainer = Obj("RangeWeaponContainer", map.transform).transform;
        // One MapData is added per MapType. The classic map places 8 trees with 2 visual variants
        // and 4 walls; each event map places 6 and 3 of its own props.
        map.MapData.Add(Map(MapType.Classic, Prop("Tree", GameLayers.Tree, 8, 2), Prop("Wall", GameLayers.Wall, 4)));
        map.MapData.Add(Map(MapType.EasterEvent, Prop("Bush", GameLayers.Tree, 6, 2), Prop("Fence", GameLayers.Wall, 3)));
        map.MapData.Add(Map(MapType.HalloweenEvent, Prop("DeadTree", GameLayers.Tree, 6, 2), Prop("Grave", GameLayers.Wall, 3)));
        map.MapData.Add(Map(MapType.WinterEvent, Prop("PineTree", GameLayers.Tree, 6, 2), Prop("IceWall", GameLayers.Wall, 3)));
        // Each of these templates gets a placeholder sprite plus a radius-1 collider on the given
        // layer.
        map.ammoBoxPrefab = Prefab<Transform>("AmmoBox", GameLayers.Box);
        map.healthBoxPrefab = Prefab<Transform>("HealthBox", GameLayers.Box);
        map.idleMeleeWeaponPrefab = Prefab<IdleMeleeWeapon>("IdleMeleeWeapon", GameLayers.Weapon);
        map.idleRangeWeaponPrefab = Prefab<IdleRangeWeapon>("IdleRangeWeapon", GameLayers.Weapon);

        var deathIcons = Add<DeathIconPool>("DeathIconPool", root.transform);
        deathIcons.itemContainer = Obj("DeathIcons", deathIcons.transform).transform;
        // A null layer means the template keeps the default layer and gets no collider.
        deathIcons.itemPrefab = Prefab<DeathIcon>("DeathIcon", null);
        var powerUps = Add<PowerUpPool>("PowerUpPool", root.transform);
        powerUps.itemContainer = Obj("PowerUps", powerUps.transform).transform;
        powerUps.itemPrefab = Prefab<PowerUp>("PowerUp", GameLayers.Weapon);

        // Share and capture helpers.
        var capture = Add<CaptureScreenshot>("CaptureScreenshot", root.transform);
        // The skinshot canvas is a sibling under the root, not a child of CaptureScreenshot; only
        // the reference links them.
        capture.skinshotCanvas = Add<SkinshotCanvas>("SkinshotCanvas", root.transform);
        capture.skinshotCanvas.skinImage = UI<Image>("skinImage", capture.skinshotCanvas.transform);
        capture.skinshotCanvas.skinHandLeft = UI<Image>("skinHandLeft", capture.skinshotCanvas.transform);
        capture.skinshotCanvas.skinHandRigth = UI<Image>("skinHandRigth", capture.skinshotCanvas.transform);
        var board = Add<ScreenshotScoreboard>("ScreenshotScoreboard", root.transform);
        board.VictoryCup = Obj("VictoryCup", board.transform, false);
        board.SilverCup = Obj("SilverCup", board.transform, false);
        board.BronzeCup = Obj("BronzeCup", board.transform, false);
        board.LastRank = UI<TextMeshProUGUI>("LastRank", board.transform);
        board.LastKill = UI<TextMeshProUGUI>("LastKill", board.transform);
        board.SurvivalTime = UI<TextMeshProUGUI>("SurvivalTime", board.transform);
        var damage = Add<DamageScreen>("DamageScreen", root.transform);
        damage.overlay = Obj("overlay", damage.transform, false);

        // Active at start so the start's Start collects the items (SkinCollection.Start before UIScreenController.Start).
        var skins = Add<SkinCollection>("SkinCollection", root.transform);
        skins.skinContainer = UI<RectTransform>("skinContainer", skins.transform);
        for (int i = 0; i < store.skins.Count; i++)
        {
            // One item is made per store skin, and its skinIndex equals that skin's position in
            // the store, so item and skin stay paired. The lock panel starts shown and the
            // selected frame hidden.
            var item = UI<SkinItem>("SkinItem" + i, skins.skinContainer);
            item.skinIndex = i;
            item.skinType = store.skins[i].skinType;
            // Indices 5 and 6 (Snowman and Yeti) are the winter skins. Adding or moving skins in
            // the store means this 5 must change with them.
            item.skinSeason = i >= 5 ? SkinItem.SkinSeason.WinterEvent : SkinItem.SkinSeason.Classic;
            item.button = item.gameObject.AddComponent<Button>();
            item.lockPanel = Obj("lockPanel", item.transform);
            item.conditionLabel = UI<TextMeshProUGUI>("conditionLabel", item.lockPanel.transform);
            item.selectedFrame = Obj("selectedFrame", item.transform, false);
        }

        // The canvas: the screens (all inactive; ChangeCanvas opens one), then the overlays.
        var ui = UI<UIScreenController>("Canvas", root.transform);
        var canvas = ui.transform;
        values.uiCanvasRect = (RectTransform)canvas;
        // The canvas is sized to 1080 by 1920.
        values.uiCanvasRect.sizeDelta = new Vector2(1080, 1920);
        ui.connectionLostScreen = Obj("connectionLostScreen", canvas, false);

        // Each screen object is created inactive and also stored on the controller in the same
        // statement.
        var first = ui.firstScreen = UI<FirstScreen>("FirstScreen", canvas, false);
        first.ScreenContainer = UI<RectTransform>("ScreenContainer", first.transform);
        first.playButton = UI<Button>("playButton", first.ScreenContainer);

        var menu = ui.menuScreen = UI<MenuScreen>("MenuScreen", canvas, false);
        menu.playButton = UI<Button>("playButton", menu.transform);
        menu.eventPlayButton = UI<Button>("eventPlayButton", menu.transform);
        menu.skinsButton = UI<Button>("skinsButton", menu.transform);
        menu.achievementButton = UI<Button>("achievementButton", menu.transform);
        // The menu's rate button sits inside the menu screen but is wired to RatePopup. It starts
        // hidden.
        rate.rateButtonAtMenu = UI<Button>("rateButtonAtMenu", menu.transform, false);
        menu.trySkinPopup = UI<TrySkinPopup>("TrySkinPopup", menu.transform, false);
        // Anim gives each of the seven spin states a length of 0.5 s.
        menu.trySkinPopup.SpinAnim = Anim(menu.trySkinPopup, "SpinAd0", "SpinAd1", "SpinAd2", "SpinAd3", "SpinAd4", "SpinAd5", "SpinAd6");

        ui.loadingScreen = UI<LoadingScreen>("LoadingScreen", canvas, false);
        ui.gameScreen = GameHud(canvas);
        ui.resultScreen = ResultScreen(canvas);

        var shot = ui.screenshotScreen = UI<ShareScreenshotScreen>("ScreenshotScreen", canvas, false);
        shot.screenshotImage = UI<RawImage>("screenshotImage", shot.transform);
        shot.shareButton = UI<Button>("shareButton", shot.transform);
        shot.closeButton = UI<Button>("closeButton", shot.transform);

        ui.tutorialScreen = UI<TutorialScreen>("TutorialScreen", canvas, false);
        ui.tutorialScreen.continueButton = UI<Button>("continueButton", ui.tutorialScreen.transform);
        ui.skinsScreen = UI<SkinScreen>("SkinScreen", canvas, false);
        ui.skinsScreen.backButton = UI<Button>("backButton", ui.skinsScreen.transform);

        var congrats = ui.congratsScreen = UI<CongratsScreen>("CongratsScreen", canvas, false);
        // The panel is created with a RectTransform, and only its GameObject is stored; the images
        // and buttons below are parented to it.
        congrats.panel = UI<RectTransform>("panel", congrats.transform).gameObject;
        congrats.skinHead = UI<Image>("skinHead", congrats.panel.transform);
        congrats.skinHandLeft = UI<Image>("skinHandLeft", congrats.panel.transform);
        congrats.skinHandRight = UI<Image>("skinHandRight", congrats.panel.transform);
        congrats.closeButton = UI<Button>("closeButton", congrats.panel.transform);
        congrats.instagramButton = UI<Button>("instagramButton", congrats.panel.transform);
        congrats.twitterSprite = Art("twitter");

        ui.achievementScreen = AchievementScreen(canvas);

        // Overlays over every screen.
        var notes = UI<NotificationSystem>("NotificationSystem", canvas);
        // The notification object gets a CanvasGroup and an Animator beside the NotificationSystem
        // component itself.
        notes.gameObject.AddComponent<CanvasGroup>();
        notes.NotificationAnimController = notes.gameObject.AddComponent<Animator>();
        notes.NotificationIcon = UI<Image>("NotificationIcon", notes.transform);
        notes.NotificationStaticText = UI<TextMeshProUGUI>("NotificationStaticText", notes.transform);
        notes.NotificationDynamicText = UI<Text>("NotificationDynamicText", notes.transform);
        // Two notification kinds are listed, kill and achievement, each with a placeholder icon
        // and fixed text.
        notes.Notifications = new List<Notification>
        {
            new Notification { _type = NotificationType.Kill, _image = Art("killIcon"), _messageStatic = "You eliminated" },
            new Notification { _type = NotificationType.Achievement, _image = Art("achievementIcon"), _messageStatic = "Achievement unlocked" },
        };

        var pops = UI<PowerUpAnimScript>("PowerUpAnimScript", canvas);
        pops._canvas = pops.gameObject.AddComponent<CanvasGroup>();
        pops.PowerUpAnimController = pops.gameObject.AddComponent<Animator>();
        pops.PowerUpIcon = (RectTransform)UI<Image>("PowerUpIcon", pops.transform).transform;
        pops.PowerUpDescription = UI<TextMeshProUGUI>("PowerUpDescription", pops.transform);
        pops.PowerUpCount = UI<TextMeshProUGUI>("PowerUpCount", pops.transform);
        // Icons are listed for two power-up types, Speed and Shield.
        pops.powerUpIcons = new[]
        {
            new PowerUpsIcons { Type = PowerUpType.Speed, Icon = Art("speedIcon"), Message = "Speed up!" },
            new PowerUpsIcons { Type = PowerUpType.Shield, Icon = Art("shieldIcon"), Message = "Shield on!" },
        };

        // UI creates the flyer object with an Animator first, and the controller is then added to
        // that same object.
        var flyer = UI<Animator>("EventFlyer", canvas).gameObject.AddComponent<EventFlyerController>();
        flyer.FlyerBorder = UI<RectTransform>("FlyerBorder", flyer.transform);
        flyer.EventFlyer = UI<Image>("EventFlyerImage", flyer.FlyerBorder);
        flyer.CloseButton = UI<Button>("CloseButton", flyer.FlyerBorder);

        // configure sees the complete but inactive hierarchy, so anything it changes is in place
        // before any Awake. Activation then runs Awake and OnEnable in hierarchy order, which is
        // why the managers were added in the order their Awakes read each other.
        configure?.Invoke(root);
        root.SetActive(true);
        return root;
    }

    // The value RemoteSettingsUtility reads: the encrypted {"gameConfig":...} holding these seasons.
    public static string RemoteConfig(params SeasonSetting[] seasons)
    {
        // A throwaway config instance supplies the gameConfig structure and the key; only its
        // seasons are replaced.
        var config = ScriptableObject.CreateInstance<GeneralGameConfig>();
        config.gameConfig.clownSeasonSettings.seasons = seasons;
        // The key is a private instance field read by reflection. If the field is renamed,
        // GetField returns null and this line throws.
        var key = (string)typeof(GeneralGameConfig).GetField("SecurityKey", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(config);
        // The gameConfig JSON is wrapped in an outer object under the name gameConfig, then
        // encrypted with EncryptStringAES using that key.
        return DalraVoSecurity.EncryptStringAES("{\"gameConfig\":" + JsonUtility.ToJson(config.gameConfig) + "}", key);
    }

    static GameScreen GameHud(Transform canvas)
    {
        var gs = UI<GameScreen>("GameScreen", canvas, false);
        var t = gs.transform;
        gs.CharacterPointer = UI<RectTransform>("CharacterPointer", t);
        gs.areaIndicator = UI<RectTransform>("areaIndicator", t);
        // The area indicator gets a 300 by 300 size.
        gs.areaIndicator.sizeDelta = new Vector2(300, 300);
        gs.ammoInfo = Obj("ammoInfo", t, false).transform;
        gs.ammoAmountText = UI<Text>("ammoAmountText", gs.ammoInfo);
        gs.aliveCount = UI<Text>("aliveCount", t);
        gs.killCount = UI<Text>("killCount", t);
        // The event counters sit inside holders that start hidden; the count texts themselves are
        // active.
        gs.easterEggCount = UI<Text>("easterEggCount", Obj("easterEggHolder", t, false).transform);
        gs.goldenEggCount = UI<Text>("goldenEggCount", Obj("goldenEggHolder", t, false).transform);
        gs.halloweenCandy = UI<Text>("halloweenCandy", Obj("halloweenCandyHolder", t, false).transform);
        gs.ControllerContainer = UI<CanvasGroup>("ControllerContainer", t);
        gs.MidGroupContainer = UI<CanvasGroup>("MidGroupContainer", t);
        gs.topRight = Corner("topRight", t);
        gs.topLeft = Corner("topLeft", t);
        // The inventory widget is built on its own object, and the HUD stores that object rather
        // than the component.
        var inventory = UI<WebGlInventory>("InventoryWeb", t);
        inventory.HandedWep = UI<Image>("HandedWep", inventory.transform);
        inventory.InventoryContainer = Obj("InventoryContainer", inventory.transform, false);
        inventory.InventoryWep = UI<Image>("InventoryWep", inventory.InventoryContainer.transform);
        gs.InventoryWeb = inventory.gameObject;
        gs.takeScreenshot = UI<Button>("takeScreenshot", t);
        gs.takeScreenshot.GetComponent<RectTransform>().anchoredPosition = new Vector2(195, -400);
        gs.screenshotAnim = gs.takeScreenshot.gameObject.AddComponent<Animator>();
        gs.screenshotHolderRect = UI<RectTransform>("screenshotHolder", t);
        gs.screenshotImage = UI<RawImage>("screenshotImage", gs.screenshotHolderRect);
        gs.powerUps = new List<PowerUpItem>();
        // One hidden PowerUpItem is made per PowerUpType value, named for example "SpeedPowerUp".
        // Its private powerUpType is written through Set, and the items go into gs.powerUps in
        // enum order.
        foreach (PowerUpType type in Enum.GetValues(typeof(PowerUpType)))
        {
            var item = Set(UI<PowerUpItem>(type + "PowerUp", t, false), "powerUpType", type);
            item.countText = UI<Text>("countText", item.transform);
            gs.powerUps.Add(item);
        }
        return gs;
    }

    static EndGameScreen ResultScreen(Transform canvas)
    {
        // The victory and defeat boards and all their icons start hidden, while the rank, kill and
        // time texts inside them are active.
        var r = UI<EndGameScreen>("ResultScreen", canvas, false);
        r.Container = UI<Button>("Container", r.transform);
        r.VictoryBoard = Obj("VictoryBoard", r.transform, false);
        r.VictoryIcon = Obj("VictoryIcon", r.VictoryBoard.transform, false);
        r.VictoryStarCount = Obj("VictoryStarCount", r.VictoryBoard.transform, false);
        r.VictoryLastKill = UI<TextMeshProUGUI>("VictoryLastKill", r.VictoryBoard.transform);
        r.LastVictoryTime = UI<TextMeshProUGUI>("LastVictoryTime", r.VictoryBoard.transform);
        // The victory animator sits on its own child object, which starts inactive.
        r.VictoryAnim = Add<Animator>("VictoryAnim", r.transform, false);
        r.DefeatBoard = Obj("DefeatBoard", r.transform, false);
        r.SecondIcon = Obj("SecondIcon", r.DefeatBoard.transform, false);
        r.ThirdIcon = Obj("ThirdIcon", r.DefeatBoard.transform, false);
        r.DefeatIcon = Obj("DefeatIcon", r.DefeatBoard.transform, false);
        r.DefeatRank = UI<TextMeshProUGUI>("DefeatRank", r.DefeatBoard.transform);
        r.DefeatLastKill = UI<TextMeshProUGUI>("DefeatLastKill", r.DefeatBoard.transform);
        r.DefeatSurviveTime = UI<TextMeshProUGUI>("DefeatSurviveTime", r.DefeatBoard.transform);
        r.Close = UI<Button>("Close", r.transform);
        return r;
    }

    static AchievementScreen AchievementScreen(Transform canvas)
    {
        var a = UI<AchievementScreen>("AchievementScreen", canvas, false);
        var t = a.transform;
        a.closeButton = UI<Button>("closeButton", t);

        var rank = a.RankingPanel = UI<RankingPanel>("RankingPanel", t);
        rank.RankTitle = UI<TextMeshProUGUI>("RankTitle", rank.transform);
        rank.NextRankInfo = UI<TextMeshProUGUI>("NextRankInfo", rank.transform);
        rank.NextRankButton = UI<Button>("NextRankButton", rank.transform);
        rank.RankImage = UI<Image>("RankImage", rank.transform);
        // The rank image's animator holds two states, and the rank light gets its own animator on
        // a CanvasGroup object.
        rank.RankBadgeAnim = Anim(rank.RankImage, "FadeOutBadge", "NewBadgeAnim");
        rank.RankLightAnim = Anim(UI<CanvasGroup>("RankLight", rank.transform), "LightOpen");
        rank.BadgeSetTitle = UI<TextMeshProUGUI>("BadgeSetTitle", rank.transform);
        // Four images, ClosedBadge0 to ClosedBadge3, are made, the same count as the sub-ranks in
        // each rank set.
        rank.ClosedBadges = Enumerable.Range(0, 4).Select(i => UI<Image>("ClosedBadge" + i, rank.transform)).ToArray();

        var list = a.AchievementPanel = UI<AchievementPanel>("AchievementPanel", t);
        list.rowContainer = UI<RectTransform>("rowContainer", list.transform);
        // The row is a template under the prefabs holder. AchievementPanel instantiates copies of
        // it into rowContainer, one per slot.
        var row = list.rowPrefab = UI<AchievementRow>("AchievementRow", prefabs);
        row.titleText = UI<TextMeshProUGUI>("titleText", row.transform);
        row.descriptionText = UI<TextMeshProUGUI>("descriptionText", row.transform);
        row.rewardText = UI<TextMeshProUGUI>("rewardText", row.transform);
        row.icon = UI<Image>("icon", row.transform);
        row.collectButton = UI<Button>("collectButton", row.transform);

        var stars = a.CurrencyPanel = UI<CurrencyPanel>("CurrencyPanel", t);
        stars.transform.localPosition = new Vector3(2, 6, 0);
        stars.starText = UI<TextMeshProUGUI>("starText", stars.transform);
        // The returned animator is not stored; the call only adds it, with its one state, to the
        // currency panel.
        Anim(stars, "CurrencyInfoChange");
        a.StarCurrencyImage = UI<RectTransform>("StarCurrencyImage", stars.transform);
        // The star template carries a StarAnim whose animator holds the CollectibleStarDie state.
        var star = UI<Image>("AnimStar", prefabs).gameObject;
        star.AddComponent<StarAnim>().StarAnimController = Anim(star.transform, "CollectibleStarDie");
        a.AnimStarPrefab = star;
        a.AnimStarContainer = UI<RectTransform>("AnimStarContainer", t).gameObject;

        // The lock panel starts hidden, with its own close button and two store buttons inside it.
        a.WebGlLock = Obj("WebGlLock", t, false);
        a.LockClose = UI<Button>("LockClose", a.WebGlLock.transform);
        a.googlePlayButton = UI<Button>("googlePlayButton", a.WebGlLock.transform);
        a.appStoreButton = UI<Button>("appStoreButton", a.WebGlLock.transform);
        a.easterEggText = UI<TextMeshProUGUI>("easterEggText", Obj("easterEggHolder", t, false).transform);
        a.goldenEggText = UI<TextMeshProUGUI>("goldenEggText", Obj("goldenEggHolder", t, false).transform);
        a.halloweenCandyText = UI<TextMeshProUGUI>("halloweenCandyText", Obj("halloweenCandyHolder", t, false).transform);
        return a;
    }

    // Data.
    static SkinSettings Skin(string name, SkinCondition condition, int limit, int variants = 0)
    {
        var s = ScriptableObject.CreateInstance<SkinSettings>();
        s.name = name;
        s.description = name + " skin";
        // Any variant count above 0 makes the skin Multiple; otherwise it is a Condition skin
        // unlocked by condition and limit.
        s.skinType = variants > 0 ? SkinType.Multiple : SkinType.Condition;
        s.skinCondition = condition;
        s.limit = limit;
        // Worked example: Skin("Classic", Kill, 0, 2) gives sprites Classic0 with ClassicHands0
        // and Classic1 with ClassicHands1, at indices 0 and 1. With 0 variants the array is empty.
        s.multipleSkinSprites = Enumerable.Range(0, variants).Select(i => new SkinSprites { skin = Art(name + i), hands = Art(name + "Hands" + i), skinName = name, index = i }).ToArray();
        // A multi-variant skin's main sprites are its first variant. Other skins get sprites named
        // after the skin itself.
        s.skinSprites = variants > 0 ? s.multipleSkinSprites[0] : new SkinSprites { skin = Art(name), hands = Art(name + "Hands"), skinName = name };
        return s;
    }

    static AchievementData Achievement(string id, AchievementType type, string title, string description, int target, int reward, int level, string season)
    {
        // Every field is private, so Set writes each name and value pair. The visual is a
        // placeholder sprite named after the id.
        return Set(ScriptableObject.CreateInstance<AchievementData>(), "id", id, "type", type, "displayName", title, "description", description,
            "targetPoint", target, "reward", reward, "level", level, "season", season, "visual", Art(id));
    }

    static RankSet Ranks(string name, params int[] stars)
    {
        // Select's index i names the sub-rank i + 1 and its badge i. For example, the second
        // Silver entry is "Silver 2" with badge sprite Silver1.
        return new RankSet { name = name, subRanks = stars.Select((s, i) => new SubRank { subRankName = name + " " + (i + 1), rankBadge = Art(name + i), requiredStars = s }).ToArray() };
    }

    static MapData Map(MapType type, params MapPrefabs[] props)
    {
        // The background sprite name comes from the enum's ToString, for example ClassicGround.
        return new MapData { MapType = type, MapObjects = props, MapBackground = Art(type + "Ground") };
    }

    static MapPrefabs Prop(string name, GameLayers layer, int count, int visuals = 0)
    {
        // Each prop has one PrefabData, and visuals is the number of variant sprites: Prop("Tree",
        // layer, 8, 2) places 8 objects with sprites Tree0 and Tree1.
        var data = new PrefabData { MapObject = Prefab<Transform>(name, layer), ObjectCount = count, MultipleVisuals = Enumerable.Range(0, visuals).Select(i => Art(name + i)).ToArray() };
        // Every prop shares a radius of 4 and has all three flags set to true.
        return new MapPrefabs { ObjectName = name, PrefabData = new[] { data }, Radius = 4, Tree = true, Wall = true, Box = true };
    }

    // A prefab under the inactive holder: sprite, and a collider on the layer when one is given.
    static T Prefab<T>(string name, GameLayers layer) where T : Component
    {
        var g = Obj(name, prefabs);
        g.AddComponent<SpriteRenderer>().sprite = Art(name);
        if (layer != null)
        {
            // layer.Value becomes the Unity layer, which other objects' collision and queries rely
            // on.
            g.layer = layer.Value;
            g.AddComponent<CircleCollider2D>().radius = 1;
        }
        return g.AddComponent<T>();
    }

    // Object helpers.
    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        // SetParent with false keeps the new object's default local position, rotation and scale
        // under the parent instead of preserving a world pose.
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        // This sets only the object's own active flag; it is active in the scene only when every
        // parent is active too.
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component => Obj(name, parent, active).AddComponent<T>();

    static T UI<T>(string name, Transform parent, bool active = true) where T : Component
    {
        var g = Obj(name, parent, active);
        // Adding a RectTransform replaces the plain Transform, which UI components need for layout
        // and the RectTransform casts in this class rely on.
        g.AddComponent<RectTransform>();
        return g.AddComponent<T>();
    }

    static RectTransform Corner(string name, Transform parent)
    {
        // A corner is a tinted image with a CanvasGroup, returned as its RectTransform.
        var image = Tint(UI<Image>(name, parent));
        image.gameObject.AddComponent<CanvasGroup>();
        return (RectTransform)image.transform;
    }

    static T Tint<T>(T c) where T : Component
    {
        // Every tinted object gets the same colour, and the component is returned so the call can
        // wrap a creation inline.
        c.gameObject.AddComponent<EventColorChanger>().EventUiColor = new Color(0.55f, 0.8f, 1f);
        return c;
    }

    static Animator Anim(Component on, params string[] states)
    {
        // The Animator goes on the given component's object, and each listed state is registered
        // with a length of 0.5 s.
        var animator = on.gameObject.AddComponent<Animator>();
        foreach (var s in states)
            animator.SetStateLength(s, 0.5f);
        return animator;
    }

    /// <summary>
    /// Only the name and rect are set on this placeholder. ToString lets enum values be passed as
    /// names too.
    /// </summary>
    static Sprite Art(object name) => new Sprite { name = name.ToString(), rect = new Rect(0, 0, 64, 64) };

    // Private [SerializeField] values, set as Unity's serializer does.
    static T Set<T>(T target, params object[] pairs)
    {
        // pairs alternates field name and value, hence i += 2. Fields are looked up on T, the
        // argument's static type, public or not. An odd count indexes past the end, and an unknown
        // name makes GetField return null, so SetValue throws.
        for (int i = 0; i < pairs.Length; i += 2)
            typeof(T).GetField((string)pairs[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, pairs[i + 1]);
        return target;
    }
}
