/*
 * Builds the playtest's content in code: the item assets, the level with its managers, player
 * panels, shelves, walls, checkout, NPCs and player prefab, and the results screen. Each scene is
 * a builder registered with Engine by build index. Components get their private settings through
 * Set, as a scene file would fill them, and a field name that doesn't exist throws. The builders
 * keep what they make in public fields, so after a load the example can reach shelves, NPCs and
 * results texts. The shared ScoreData is made once here, outside any builder, so it outlives the
 * level and carries the scores to the results screen.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Events;
using Items;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The engine's part that scene files would play: the assets, and the content of each scene, built
/// in code and registered by build index (0 start screen, 1 level, 2 results screen).
/// </summary>
public class Scenes
{
    public readonly ScoreData scoreData = ScriptableObject.CreateInstance<ScoreData>();
    public readonly SceneController sceneController = ScriptableObject.CreateInstance<SceneController>();
    public readonly ItemInfo melon = Info("Melon", 15);
    public readonly ItemInfo milk = Info("Milk", 10);

    // What the level and results screen hold, for the example and the tests to reach.
    public Item melonPrefab, milkPrefab;
    public Shelf melonShelf, milkShelf;
    public EventManager events;
    public SoundManager sounds;
    public GameObject gameplayUi, cleaner, waypoint;
    public List<InventoryManager> inventoryDisplays;
    public CinemachineTargetGroup targetGroup;
    public NpcRandomWalk shopper;
    public PlayerController3D mover;
    public List<TextMeshProUGUI> results;

    public Scenes()
    {
        // These indices match the three Register calls below.
        sceneController.startScreen = 0;
        sceneController.levelScenes = new List<int> { 1 };
        sceneController.resultScreen = 2;
        Engine.Register(0, () => new GameObject("Play button"));
        Engine.Register(1, BuildLevel);
        Engine.Register(2, BuildResults);
    }

    /// <summary>
    /// The name is reused for the item's sprite, mesh and material, and later for its prefab and
    /// shelf names, such as "Melon shelf".
    /// </summary>
    private static ItemInfo Info(string name, int price)
    {
        var info = ScriptableObject.CreateInstance<ItemInfo>();
        info.name = name;
        info.price = price;
        info.UiDisplaySprite = new Sprite { name = name };
        info.sharedMesh = new Mesh { name = name };
        info.sharedMaterial = new Material { name = name };
        return info;
    }

    /// <summary>A child of the parent at a world point; with no parent, a prefab.</summary>
    private static GameObject Make(string name, float x, float y, GameObject parent = null, string tag = "Untagged")
    {
        // An object with no parent is made as a prefab, kept out of the scene until it is
        // instantiated; a child is placed at the given world point before it joins its parent.
        var made = parent ? new GameObject(name) : Engine.Prefab(name);
        made.tag = tag;
        made.transform.position = new Vector3(x, y);
        if (parent)
            made.transform.parent = parent.transform;
        return made;
    }

    private static GameObject InScene(string name, float x, float y, string tag = "Untagged")
    {
        var made = new GameObject(name) { tag = tag };
        made.transform.position = new Vector3(x, y);
        return made;
    }

    private static BoxCollider2D Box(GameObject owner, float width, float height, bool trigger = false)
    {
        var box = owner.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    public void BuildLevel()
    {
        var management = InScene("GameManagement", 0, 0);
        var dataCollector = management.AddComponent<DataCollector>();
        gameplayUi = InScene("GameplayUi", 0, 0);
        // Hidden until GameManagement.OnStartPressed shows it.
        gameplayUi.SetActive(false);
        var panels = new List<GameObject>();
        inventoryDisplays = new List<InventoryManager>();
        // Four panels of five inventory spaces each, one panel per player that can join; the spawn
        // points and colours below also come in fours.
        for (var i = 0; i < 4; i++)
        {
            var panel = Make("Player panel " + (i + 1), 0, 0, gameplayUi);
            var spaces = new List<InventorySpace>();
            for (var j = 0; j < 5; j++)
            {
                var space = Make("Inventory space", 0, 0, panel);
                spaces.Add(space.AddComponent<InventorySpace>().Set("itemRenderer", space.AddComponent<Image>()));
            }
            panels.Add(panel);
            inventoryDisplays.Add(panel.AddComponent<InventoryManager>().Set("inventoryLocations", spaces));
        }
        gameplayUi.AddComponent<GameplayUi>().Set("playerUiElements", panels).Set("scoreData", scoreData);
        // With these settings a round lasts about 41 seconds from start: 1 second of countdown,
        // then Editing until 5 of the 40 seconds remain, then PanicMode until the time runs out.
        management.AddComponent<GameManagement>().Set("scoreData", scoreData).Set("dataCollector", dataCollector)
            .Set("gameplayUi", gameplayUi).Set("countdownSeconds", 1f).Set("roundSeconds", 40f).Set("panicSeconds", 5f);

        events = InScene("EventManager", 0, 0).AddComponent<EventManager>().Set("timeBeforeFirstEvent", 2f)
            .Set("timeBetweenEvents", 6f).Set("timeVariance", 1f);

        var soundSources = InScene("SoundManager", 0, 0);
        var soundsList = new List<Sounds> { Sounds.CartCrash, Sounds.SolidCrash, Sounds.Checkout, Sounds.Throw };
        // One AudioSource per entry, added in the list's order, each with a half-second clip named
        // after its sound.
        foreach (var sound in soundsList)
            soundSources.AddComponent<AudioSource>().clip = new AudioClip { name = sound.ToString(), length = 0.5f };
        sounds = soundSources.AddComponent<SoundManager>().Set("soundsList", soundsList);

        var cameraGroup = InScene("Camera target group", 0, 0);
        targetGroup = cameraGroup.AddComponent<CinemachineTargetGroup>();
        cameraGroup.AddComponent<CinemachineHelper>().Set("targetGroup", targetGroup);

        var spawns = new[] { (-6f, -4f), (6f, -4f), (-2f, -7f), (2f, -7f) }.Select(x => InScene("Spawn point", x.Item1, x.Item2).transform).ToList();
        var colours = new List<Color> { new Color(1, 0, 0), new Color(0, 0, 1), new Color(0, 1, 0), new Color(1, 1, 0) };
        var playerManager = InScene("PlayerManager", 0, 0).AddComponent<PlayerManager>().Set("playerSpawnPoints", spawns)
            .Set("playerInventoryDisplays", inventoryDisplays).Set("scoreData", scoreData);
        playerManager.playerColourIndex = colours;
        playerManager.onPlayerAdded = new UnityEvent<int>();
        // Each player joined through this manager is made from this prefab.
        InScene("PlayerInputManager", 0, 0).AddComponent<PlayerInputManager>().playerPrefab = PlayerPrefab();

        // A prefab that StunImpact receives as FloatingTextPrefab; the melon's stun lasts 1
        // second.
        var floatingText = Make("Floating text", 0, 0);
        floatingText.AddComponent<TextMeshProUGUI>().text = "Stunned!";
        melonPrefab = ItemPrefab(melon);
        melonPrefab.gameObject.AddComponent<StunImpact>().Set("_duration", 1f).Set("FloatingTextPrefab", floatingText);
        // Milk's SplashImpact, 0.3 seconds after the throw, leaves a copy of this Slip-tagged 1 by
        // 1 trigger where the item is, then destroys the item.
        var puddle = Make("Puddle", 0, 0, null, "Slip");
        puddle.AddComponent<SpriteRenderer>();
        Box(puddle, 1, 1, true);
        milkPrefab = ItemPrefab(milk);
        milkPrefab.gameObject.AddComponent<SplashImpact>().Set("_delay", 0.3f).Set("SplashPrefab", puddle);
        melonShelf = Shelf(melonPrefab, -6, 0);
        milkShelf = Shelf(milkPrefab, 6, 0);

        // The checkout trigger spans x from -2 to 2 and y from 5 to 7, so the example's targets
        // (-1, 6) and (1, 6) lie inside it; its tag is spelled CheckOut.
        Box(InScene("Checkout", 0, 6, "CheckOut"), 4, 2, true);
        // Four walls, each one unit thick, enclose the floor from -12 to 12 across and from -9 to
        // 9 up.
        Box(InScene("Wall", 0, 9, "Wall"), 24, 1);
        Box(InScene("Wall", 0, -9, "Wall"), 24, 1);
        Box(InScene("Wall", -12, 0, "Wall"), 1, 18);
        Box(InScene("Wall", 12, 0, "Wall"), 1, 18);

        cleaner = InScene("Cleaner", -10, 8);
        // The cleaner starts on the first waypoint; the waypoint field keeps the second, at (-10,
        // -8), for the example and the tests.
        var waypoints = new List<GameObject> { InScene("Waypoint", -10, 8), InScene("Waypoint", -10, -8), InScene("Waypoint", -8, -8) };
        waypoint = waypoints[1];
        InScene("Cleaner route", 0, 0).AddComponent<NpcMovement>().Set("theMan", cleaner).Set("destinationObjects", waypoints)
            .Set("travelTime", 2f).Set("waitTime", 0.5f);

        var shopperObject = InScene("Shopper", 8, 6);
        // A kinematic body is not pushed by forces or collisions, so only its script moves it.
        shopperObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        Box(shopperObject, 0.8f, 0.8f);
        // The speed curve eases from 0.3 at its start to 1 at its end.
        shopper = shopperObject.AddComponent<NpcRandomWalk>().Set("speedToTargetDest", AnimationCurve.EaseInOut(0, 0.3f, 1, 1))
            .Set("minTravelDist", 1f).Set("maxTravelDist", 3f).Set("maxWaitTime", 1f);

        var moverObject = InScene("3D mover", 0, -8);
        // This mover uses 3D physics, unlike the carts; the example holds its stick straight up
        // for 50 frames and prints where it ends.
        moverObject.AddComponent<Rigidbody>().drag = 1;
        mover = moverObject.AddComponent<PlayerController3D>().Set("acceleration", 100f);
    }

    private static GameObject PlayerPrefab()
    {
        var player = Make("Player", 0, 0, null, "Player");
        var body = player.AddComponent<Rigidbody2D>();
        // Drag 3 and angular drag 5 bring a released cart to rest, which DriveTo's speed check and
        // TurnTo's spin check wait for.
        body.drag = 3;
        body.angularDrag = 5;
        Box(player, 1, 1);
        var peek = Make("Cart peek", 0, 0, player);
        peek.AddComponent<MeshRenderer>().enabled = false;
        peek.AddComponent<MeshFilter>();
        var colouredPart = Make("Cart", 0, 0, player).AddComponent<MeshRenderer>();
        colouredPart.material = new Material { name = "Cart paint" };
        // The pickup area sits one unit ahead along the cart's up axis, the direction TurnTo aims,
        // and it starts disabled.
        var pickupArea = Box(Make("Pickup area", 0, 1, player), 1.5f, 1.5f, true);
        pickupArea.enabled = false;
        var pickup = player.AddComponent<Pickup>().Set("pickupArea", pickupArea);
        var rightStart = Make("Right arm start", 0.4f, 0.3f, player);
        var leftStart = Make("Left arm start", -0.4f, 0.3f, player);
        var stunBar = Make("Stun bar", 0, 1, player).AddComponent<StunBar>();
        stunBar.sprite = stunBar.gameObject.AddComponent<SpriteRenderer>();
        var script = player.AddComponent<Player>();
        // Zero throw and checkout cooldowns let the example throw and check out on consecutive
        // presses.
        script.Set("turnSpeed", 100f).Set("pickup", pickup).Set("ThrowCooldownSetting", 0u).Set("checkoutCooldownSeconds", 0u);
        script.acceleration = 500;
        script.playerColouredThings = new List<MeshRenderer> { colouredPart };
        script.rightArmStart = rightStart;
        script.leftArmStart = leftStart;
        // Each arm is made at its start point, as a child of it.
        script.rightArm = Make("Right arm", 0.4f, 0.3f, rightStart);
        script.leftArm = Make("Left arm", -0.4f, 0.3f, leftStart);
        script.stunBar = stunBar;
        // The player and its stun bar point at each other; both links stay inside the prefab, so
        // each copy gets links to its own parts.
        stunBar.player = script;
        return player;
    }

    private static Item ItemPrefab(ItemInfo info)
    {
        var prefab = Make(info.name, 0, 0);
        prefab.AddComponent<Rigidbody2D>().mass = 0.5f;
        Box(prefab, 0.5f, 0.5f);
        var item = prefab.AddComponent<Item>();
        item.info = info;
        item.criticalVelocity = 5;
        prefab.AddComponent<Throwable>();
        return item;
    }

    private static Shelf Shelf(Item itemPrefab, float x, float y)
    {
        var shelf = InScene(itemPrefab.info.name + " shelf", x, y);
        Box(shelf, 3, 1);
        // Three stock locations at x - 1, x and x + 1 fill the shelf's 3-unit box, with the sign
        // one unit above.
        for (var i = -1; i <= 1; i++)
        {
            var slot = Make("Stock location", x + i, y, shelf);
            slot.AddComponent<MeshRenderer>();
            slot.AddComponent<MeshFilter>();
            slot.AddComponent<StockLocation>();
        }
        var sign = Make("Sign", x, y + 1, shelf).AddComponent<SpriteRenderer>();
        return shelf.AddComponent<Shelf>().Set("itemPrefab", itemPrefab).Set("signSprite", sign);
    }

    public void BuildResults()
    {
        var screen = new GameObject("Results");
        // The first four texts are the player totals in order and index 4 is the victor text; each
        // is set into the ScoreManager field of the same name.
        results = new[] { "Player1Total", "Player2Total", "Player3Total", "Player4Total", "VictorText" }
            .Select(x => Make(x, 0, 0, screen).AddComponent<TextMeshProUGUI>()).ToList();
        var scoreManager = screen.AddComponent<ScoreManager>().Set("scoreData", scoreData);
        for (var i = 0; i < 4; i++)
            scoreManager.Set($"Player{i + 1}Total", results[i]);
        scoreManager.Set("VictorText", results[4]);
    }
}
