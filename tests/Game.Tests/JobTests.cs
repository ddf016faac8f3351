/*
 * Each test loads a fresh level through the LevelTest helpers, joins players through
 * PlayerInputManager, feeds input with Press and Hold, and advances the game with Engine.Step
 * before checking the resulting state. The tests share the scenes object that Reload fills and the
 * output writer that catches the console. Sounds and errors are therefore checked as text in
 * output, and saved scores as the contents of playtests.txt under the per-test persistentDataPath.
 * Round is GameManagement.Instance, so a Reload inside a test gives a new round object.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Events;
using Items;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Controls;

/// <summary>
/// One test a job of ../shared/JOBS.md, started as its user starts it.
/// </summary>
public class JobTests : LevelTest
{
    [Fact]
    public void JoiningPlayersSpawnUntilTheSpawnPointsRunOutAndALeaverOpensJoining()
    {
        // The listener records each int that onPlayerAdded passes, so four joins must report 0, 1,
        // 2, 3 in that order.
        var added = new List<int>();
        PlayerManager.instance.onPlayerAdded.AddListener(added.Add);
        var players = Enumerable.Range(0, 4).Select(_ => Join()).ToList();

        // The second player stands at the second spawn point and takes colour index 1, which
        // differs from the first player's colour.
        Assert.Equal(new Vector3(6, -4), players[1].transform.position);
        Assert.Equal(PlayerManager.instance.playerColourIndex[1], players[1].playerColouredThings[0].material.color);
        Assert.NotEqual(players[0].playerColouredThings[0].material.color, players[1].playerColouredThings[0].material.color);
        Assert.Same(scenes.inventoryDisplays[1], players[1].inventoryManager);
        Assert.Equal(players.Select(x => x.transform), scenes.targetGroup.members.Select(x => x.target));
        Assert.Equal(new[] { 0, 1, 2, 3 }, added);
        Assert.Equal(players, Round._players);
        // With four players joined, a fifth JoinPlayer returns null.
        Assert.Null(PlayerInputManager.instance.JoinPlayer());

        // The destroy only takes effect after a step. Then the round's list drops to 3, the camera
        // group loses the transform and joining is enabled again.
        Object.Destroy(players[0].gameObject);
        Engine.Step();
        Assert.Equal(3, Round._players.Count);
        Assert.DoesNotContain(players[0].transform, scenes.targetGroup.members.Select(x => x.target));
        Assert.True(PlayerInputManager.instance.joiningEnabled);
    }

    [Fact]
    public void ARoundGoesThroughItsStatesToTheResultsScreen()
    {
        var one = Join();
        var two = Join();
        var round = Round;
        int started = 0, countdownFinished = 0;
        round.GameStarted.AddListener(() => started++);
        round.CountdownFinished.AddListener(() => countdownFinished++);

        // Start moves the round straight to Started and shows the inventory displays of the two
        // joined players only.
        Press(one.OnStartPressed);
        Assert.Equal(GameManagement.GameLoopState.Started, round._gameLoopState);
        Assert.Equal(1, started);
        Assert.Equal(new[] { true, true, false, false }, scenes.inventoryDisplays.Select(x => x.gameObject.activeInHierarchy));
        // The countdown runs for 51 steps, which ends it and puts the round into Editing.
        Engine.Step(51);
        Assert.Equal(GameManagement.GameLoopState.Editing, round._gameLoopState);
        Assert.Equal(1, countdownFinished);

        // The scores are set directly. After 1760 more steps the round is in PanicMode, and 260
        // steps later it has Ended. scoreData then holds 40, 15, 0, 0, with unjoined players as 0.
        // results[4], the line after the four totals, names player 1. One tab-separated line has
        // been appended to playtests.txt.
        one.score = 40;
        two.score = 15;
        Engine.Step(1760);
        Assert.Equal(GameManagement.GameLoopState.PanicMode, round._gameLoopState);
        Engine.Step(260);
        Assert.Equal(GameManagement.GameLoopState.Ended, round._gameLoopState);
        Assert.Equal(new[] { 40, 15, 0, 0 }, scenes.scoreData.playerScores);
        Assert.Equal("Player 1 wins!", scenes.results[4].text);
        Assert.Equal("40\t15\t0\t0\t", File.ReadAllText(Path.Combine(Application.persistentDataPath, "playtests.txt")).TrimEnd('\n', '\r'));
    }

    [Fact]
    public void TheCartOnlyTurnsBeforeTheRoundAndTakesNoInputWhenStunned()
    {
        var player = Join();
        // Before the round, held move and yaw input leave the cart at its spawn point (-6,-4) but
        // turn it, so its up vector leans to +x.
        Hold(player.OnMove, new Vector2(0, 1));
        Hold(player.OnYaw, new Vector2(1, 0));
        Engine.Step(20);
        Assert.Equal(new Vector3(-6, -4), player.transform.position);
        Assert.True(player.transform.up.x > 0.1f);

        // With yaw released and a move input half a degree off straight up, the cart, reset at
        // rest, has no angular velocity after 20 steps.
        Hold(player.OnYaw, Vector2.zero);
        Vector2 nearlyUp = Quaternion.Euler(0, 0, 0.5f) * Vector3.up;
        Hold(player.OnMove, nearlyUp);
        Place(player, -6, -4);
        Engine.Step(20);
        Assert.Equal(0, player.rb2d.angularVelocity);

        // Once the round starts, the same up input drives the cart from y=-4 past -3.5.
        Hold(player.OnMove, new Vector2(0, 1));
        StartRound(player);
        Assert.True(player.transform.position.y > -3.5f);

        // With stuns at 1 the held input is ignored, and the cart stays at the origin for 20
        // steps.
        Place(player, 0, 0);
        player.stuns = 1;
        Engine.Step(20);
        Assert.Equal(Vector3.zero, player.transform.position);
    }

    [Fact]
    public void GrabbingTakesAShelfItemIntoTheCart()
    {
        var player = Join();
        StartRound(player);
        // After one grab the melon sits hidden in _inventory and the cart's mass reads 1.5. The
        // round's melon count and the shelf's stock locations both drop from 3 to 2. UI slot 0 and
        // the cart's held mesh now show the melon.
        GrabFrom(scenes.melonShelf, player, 1);

        var item = Assert.Single(player._inventory);
        Assert.Same(scenes.melon, item.info);
        Assert.False(item.gameObject.activeSelf);
        Assert.Equal(1.5f, player.rb2d.mass);
        Assert.Equal(2, Round._itemCounts[scenes.melon]);
        Assert.Equal(2, scenes.melonShelf.GetComponentsInChildren<StockLocation>().Length);
        var slot = scenes.inventoryDisplays[0].GetComponentsInChildren<Image>(true)[0];
        Assert.True(slot.enabled);
        Assert.Same(scenes.melon.UiDisplaySprite, slot.sprite);
        Assert.Same(scenes.melon.sharedMesh, player.GetComponentInChildren<MeshFilter>().mesh);

        // Milk grabbed second is at First, so new items go to the front of the list.
        Place(player, scenes.milkShelf.transform.position.x, -2);
        Press(player.OnGrab);
        Engine.Step(40);
        Assert.Same(scenes.milk, player._inventory.First.Value.info);

        // A grab at (0,-6) adds nothing, so the count stays at 2.
        Place(player, 0, -6);
        Press(player.OnGrab);
        Engine.Step(30);
        Assert.Equal(2, player._inventory.Count);
    }

    [Fact]
    public void SelectingTurnsTheCartsListOnePlace()
    {
        var player = Join();
        StartRound(player);
        GrabFrom(scenes.melonShelf, player, 1);
        // With a single item, selecting leaves the list unchanged.
        Press(player.OnSelected, 1f);
        Assert.Single(player._inventory);
        GrabFrom(scenes.melonShelf, player, 1);
        GrabFrom(scenes.milkShelf, player, 1);
        var before = player._inventory.ToList();

        // The list is milk, melon, melon, with the newest in front. A +1 step moves the front item
        // to the back, giving melon, melon, milk. The held mesh becomes melon and UI slot 2 shows
        // milk. A -1 step restores the first order.
        Press(player.OnSelected, 1f);
        Assert.Equal(before.Skip(1).Append(before[0]), player._inventory);
        Assert.Same(scenes.melon.sharedMesh, player.GetComponentInChildren<MeshFilter>().mesh);
        Assert.Same(scenes.milk.UiDisplaySprite, scenes.inventoryDisplays[0].GetComponentsInChildren<Image>(true)[2].sprite);
        Press(player.OnSelected, -1f);
        Assert.Equal(before, player._inventory);
    }

    [Fact]
    public void AThrownItemStunsThePlayerItHits()
    {
        var one = Join();
        var two = Join();
        StartRound(one);
        GrabFrom(scenes.melonShelf, one, 1);
        Place(one, 0, -6);
        Place(two, 0, 0);
        var item = one._inventory.First.Value;

        // Use throws the front item out of the inventory. The item is shown at (0,-4), 2 units
        // ahead of the cart at (0,-6), moving at (0,30), and the throw sound is written.
        Press(one.onUse);
        Assert.Empty(one._inventory);
        Assert.True(item.gameObject.activeSelf);
        Assert.Equal(new Vector3(0, -4), item.transform.position);
        Assert.Equal(new Vector2(0, 30), item.rb.velocity);
        Assert.Contains("Sound: Throw", output.ToString());

        // Within 15 steps the item reaches the player at (0,0) and stuns them, with the stun bar
        // shown. The stun is over 50 steps later while the item still exists, and after 50 more
        // steps the item is destroyed.
        Engine.Step(15);
        Assert.True(two.stunned);
        Assert.True(two.stunBar.sprite.enabled);
        Engine.Step(50);
        Assert.False(two.stunned);
        Assert.True(item);
        Engine.Step(50);
        Assert.False(item);
    }

    [Fact]
    public void AThrownSplashItemSplashesAfterItsDelay()
    {
        var player = Join();
        StartRound(player);
        GrabFrom(scenes.milkShelf, player, 1);
        Place(player, 0, -6);
        var item = player._inventory.First.Value;
        // The puddles are counted before the throw. After 10 steps the milk item still exists and
        // no puddle has been added. By 20 steps the item is gone and there is exactly one more
        // puddle.
        var puddles = GameObjectsNamed("Puddle(Clone)");

        Press(player.onUse);
        Engine.Step(10);
        Assert.True(item);
        Assert.Equal(puddles, GameObjectsNamed("Puddle(Clone)"));
        Engine.Step(10);
        Assert.False(item);
        Assert.Equal(puddles + 1, GameObjectsNamed("Puddle(Clone)"));
    }

    /// <summary>
    /// Counts only colliders with this name inside a 30 by 30 box at the origin, so an object
    /// without a 2D collider there is not counted.
    /// </summary>
    private static int GameObjectsNamed(string name) =>
        Physics2D.OverlapBoxAll(Vector2.zero, new Vector2(30, 30), 0).Count(x => x.name == name);

    [Fact]
    public void CheckingOutSellsTheFrontItemInsideTheZoneOnly()
    {
        var player = Join();
        StartRound(player);
        GrabFrom(scenes.melonShelf, player, 2);

        // A checkout outside the zone scores nothing. At (0,6), after one step, a stunned player
        // also scores nothing.
        Press(player.onCheckout);
        Assert.Equal(0, player.score);
        Place(player, 0, 6);
        Engine.Step();
        player.stuns = 1;
        Press(player.onCheckout);
        Assert.Equal(0, player.score);
        player.stuns = 0;
        // Each allowed checkout sells one item for 15. With two melons the score reaches 30, and
        // the third press on an empty cart changes nothing.
        Press(player.onCheckout);
        Assert.Equal(15, player.score);
        Assert.Single(player._inventory);
        Assert.Contains("Sound: Checkout", output.ToString());
        Press(player.onCheckout);
        Press(player.onCheckout);
        Assert.Equal(30, player.score);
        Assert.Empty(player._inventory);
    }

    [Theory]
    [InlineData(1, 0, 3, false)]
    [InlineData(0, 1, 0, false)]
    [InlineData(0, 0, 0, true)]
    public void ShelfEventsComeByTheirWeights(int restockChance, int discountChance, int stockAfter, bool error)
    {
        // The reload sets the two event weights. Three TakeItem calls empty the melon shelf's 3
        // slots, and start is pressed on the round itself. After the 51-step countdown plus 95
        // steps the count is still 0, and 10 steps later the event has acted. Restock weight alone
        // refills the shelf to 3, discount weight alone leaves 0, and both weights at 0 writes
        // "wasn't handled".
        Reload(x => x.events.Set("restockEventChance", restockChance).Set("discountEventChance", discountChance));
        for (var i = 0; i < 3; i++)
            scenes.melonShelf.TakeItem();
        Round.OnStartPressed();
        Engine.Step(51 + 95);
        Assert.Equal(0, Round._itemCounts[scenes.melon]);
        Engine.Step(10);
        Assert.Equal(stockAfter, Round._itemCounts[scenes.melon]);
        Assert.Equal(stockAfter, scenes.melonShelf.GetComponentsInChildren<StockLocation>().Length);
        Assert.Equal(error, output.ToString().Contains("wasn't handled"));
    }

    [Fact]
    public void ChangingAShelfsItemShowsItInEverySlotAndKeepsTheCountsBalanced()
    {
        // Switching the melon shelf to milk gives every slot milk's mesh and material and gives
        // the sign milk's sprite. It also moves the shelf's 3 from melon's count to milk's, so
        // milk has 3 + 3 = 6.
        Assert.Equal(3, Round._itemCounts[scenes.melon]);
        scenes.melonShelf.switchItem(scenes.milkPrefab);

        foreach (var slot in scenes.melonShelf.GetComponentsInChildren<StockLocation>())
        {
            Assert.Same(scenes.milk.sharedMesh, slot.GetComponent<MeshFilter>().mesh);
            Assert.Same(scenes.milk.sharedMaterial, slot.GetComponent<MeshRenderer>().material);
        }
        Assert.Same(scenes.milk.UiDisplaySprite, scenes.melonShelf.GetComponentInChildren<SpriteRenderer>().sprite);
        Assert.Equal(0, Round._itemCounts[scenes.melon]);
        Assert.Equal(6, Round._itemCounts[scenes.milk]);

        // With no item prefab on the melon shelf, only the milk shelf's 3 are counted and the
        // melon shelf has no slots, even after a restock. With no sign sprite on the milk shelf,
        // switching the melon shelf to milk still works and brings milk to 6.
        Reload(x =>
        {
            x.melonShelf.Set("itemPrefab", null);
            x.milkShelf.Set("signSprite", null);
        });
        Assert.Equal(3, Round._itemCounts[scenes.milk]);
        Assert.Empty(scenes.melonShelf.GetComponentsInChildren<StockLocation>());
        scenes.melonShelf.ReceiveEvent(new EventDetails(EventType.Restock));
        Assert.Empty(scenes.melonShelf.GetComponentsInChildren<StockLocation>());
        scenes.melonShelf.switchItem(scenes.milkPrefab);
        Assert.Equal(6, Round._itemCounts[scenes.milk]);
    }

    [Fact]
    public void TheCleanerPatrolsThenChasesAPlayerInRangeAndGoesBack()
    {
        // Before the round the cleaner is at (-10,8) after 60 steps. Once the round starts it
        // reaches (-10,-8) within 80 steps.
        var player = Join();
        Place(player, 8, 0);
        var man = scenes.cleaner.transform;
        Engine.Step(60);
        Assert.Equal(new Vector3(-10, 8), man.position);

        StartRound(player);
        Engine.Step(80);
        Assert.Equal(new Vector3(-10, -8), man.position);

        // A player at (-7,-8) draws the cleaner to the right. When the player is moved away, the
        // cleaner comes back to within 0.2 of (-10,-8), and after 125 more steps it stands at
        // (-8,-8).
        Place(player, -7, -8);
        Engine.Step(25);
        Assert.True(man.position.x > -9.5f);
        Engine.Step(26);
        Place(player, 8, 0);
        Engine.Step(40);
        Assert.True(Vector2.Distance(man.position, new Vector2(-10, -8)) < 0.2f);
        Engine.Step(125);
        Assert.Equal(new Vector3(-8, -8), man.position);
    }

    [Fact]
    public void TheShopperWalksAndPausesWhenItBumpsIntoSomething()
    {
        var shopper = scenes.shopper.transform;
        var start = shopper.position;
        Engine.Step(150);
        Assert.NotEqual(start, shopper.position);

        // A crate with a box collider placed on the shopper's position stops it, and its position
        // stays the same over the next 20 steps.
        var crate = new GameObject("Crate");
        crate.transform.position = shopper.position;
        crate.AddComponent<BoxCollider2D>();
        Engine.Step();
        var stopped = shopper.position;
        Engine.Step(20);
        Assert.Equal(stopped, shopper.position);
    }

    [Fact]
    public void SoundsPlayOnlyDuringTheRoundOnAnIdleSourceElseTheOneFurthestIn()
    {
        // The reload adds an extra AudioSource with a 0.5-length clip and sets a five-entry
        // soundsList with SolidCrash twice.
        Reload(x =>
        {
            x.sounds.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "SolidCrash 2", length = 0.5f };
            x.sounds.Set("soundsList", new List<Sounds> { Sounds.CartCrash, Sounds.SolidCrash, Sounds.Checkout, Sounds.Throw, Sounds.SolidCrash });
        });
        var player = Join();
        // Before the round, PlaySound writes nothing.
        SoundManager.Instance.PlaySound(Sounds.SolidCrash);
        Assert.DoesNotContain("Sound:", output.ToString());

        StartRound(player);
        Place(player, 0, 8.2f);
        // At y=8.2 a SolidCrash plays within 10 steps. A second request while that source is still
        // playing goes to the other SolidCrash source, whose clip name is printed. Five steps
        // later no source is idle, so a third request restarts sources[1], whose time is 0, while
        // sources[4] has run past 0.05. Thirty steps later sources[1]'s 0.5-length clip has
        // stopped.
        Engine.Step(10);
        Assert.Contains("Sound: SolidCrash", output.ToString());
        SoundManager.Instance.PlaySound(Sounds.SolidCrash);
        Assert.Contains("Sound: SolidCrash 2", output.ToString());
        Engine.Step(5);
        SoundManager.Instance.PlaySound(Sounds.SolidCrash);
        var sources = SoundManager.Instance.GetComponents<AudioSource>();
        Assert.Equal(0, sources[1].time);
        Assert.True(sources[4].time > 0.05f);
        Engine.Step(30);
        Assert.False(sources[1].isPlaying);
    }

    [Theory]
    [InlineData(new[] { 40, 15, 0, 0 }, "Player 1 wins!")]
    [InlineData(new[] { 5, 8, 8, 2 }, "Players 2, 3 win!")]
    [InlineData(new[] { 7, 7, 7, 7 }, "It's a tie!")]
    public void TheResultsScreenShowsTotalsAndWinners(int[] scores, string victor)
    {
        // The scores go into scoreData before scene 2 loads. Each result shows its score after a
        // dollar sign, followed by the winner line. Scores 5, 8, 8, 2 tie players 2 and 3 at 8,
        // and four 7s give a tie.
        scenes.scoreData.playerScores = scores.ToList();
        SceneManager.LoadScene(2);
        Engine.Step(2);
        Assert.Equal(scores.Select(x => "$" + x).Append(victor), scenes.results.Select(x => x.text));
    }

    [Fact]
    public void ScenesLoadByTypeWithLevelsInTurn()
    {
        var built = new List<int>();
        // Each registered index adds itself when built, so built lists the scenes in the order
        // they loaded.
        foreach (var index in new[] { 5, 6, 7, 8 })
            Engine.Register(index, () => built.Add(index));
        var controller = ScriptableObject.CreateInstance<SceneController>();
        controller.startScreen = 5;
        controller.levelScenes = new List<int> { 6, 7 };
        controller.resultScreen = 8;

        // Start loads 5. The three Level loads give 6, 7, 6, and Results loads 8.
        // LoadSpecificLevel(7) loads 7, and the next Level load gives 6, the level after 7. Type 9
        // builds nothing and writes "Invalid scene type".
        foreach (var type in new[] { SceneType.Start, SceneType.Level, SceneType.Level, SceneType.Level, SceneType.Results })
        {
            controller.LoadSceneOfType(type);
            Engine.Step();
        }
        controller.LoadSpecificLevel(7);
        Engine.Step();
        controller.LoadSceneOfType(SceneType.Level);
        Engine.Step();
        controller.LoadSceneOfType((SceneType)9);
        Engine.Step();

        Assert.Equal(new[] { 5, 6, 7, 6, 8, 7, 6 }, built);
        Assert.Contains("Invalid scene type", output.ToString());
    }

    [Fact]
    public void APlaytestRecordAppendsOneLineOfScores()
    {
        var collector = Round.GetComponent<DataCollector>();
        scenes.scoreData.playerScores = new List<int> { 1, 2, 3, 4 };
        // Each record appends one line with a tab after every score, so two records give two
        // identical lines.
        collector.RecordData(scenes.scoreData);
        collector.RecordData(scenes.scoreData);
        Assert.Equal(new[] { "1\t2\t3\t4\t", "1\t2\t3\t4\t" }, File.ReadAllLines(Path.Combine(Application.persistentDataPath, "playtests.txt")));
    }

    [Fact]
    public void TheInGameUiShowsJoinedPlayersAndTheirItemsInOrder()
    {
        var player = Join();
        Join();
        Press(player.OnStartPressed);
        Engine.Step();
        Assert.Equal(new[] { true, true, false, false }, scenes.inventoryDisplays.Select(x => x.gameObject.activeInHierarchy));

        // Three items are shown, then the last is removed and the list shown again. Of the five
        // slots only the first two stay enabled, with the milk sprite and then the melon sprite.
        var items = new LinkedList<Item>(new[] { Object.Instantiate(scenes.milkPrefab), Object.Instantiate(scenes.melonPrefab), Object.Instantiate(scenes.milkPrefab) });
        scenes.inventoryDisplays[1].UpdateInventoryDisplay(items);
        items.RemoveLast();
        scenes.inventoryDisplays[1].UpdateInventoryDisplay(items);
        var slots = scenes.inventoryDisplays[1].GetComponentsInChildren<Image>();
        Assert.Equal(new[] { true, true, false, false, false }, slots.Select(x => x.enabled));
        Assert.Equal(new[] { scenes.milk.UiDisplaySprite, scenes.melon.UiDisplaySprite }, slots.Take(2).Select(x => x.sprite));
    }

    [Fact]
    public void TheStunBarShrinksAboveAStunnedPlayer()
    {
        var player = Join();
        var bar = player.stunBar;
        Assert.False(bar.sprite.enabled);

        // After Stun(2) with stuns at 1 and 50 steps, the bar sits one unit above the player with
        // its x scale shrunk to 0.25. Once stuns is 0 again, the bar hides after a single step.
        player.stunBar.Stun(2);
        player.stuns = 1;
        Engine.Step(50);
        Assert.True(bar.sprite.enabled);
        Assert.Equal(player.transform.position + new Vector3(0, 1), bar.transform.position);
        Assert.Equal(0.25f, bar.transform.localScale.x, 2);
        player.stuns = 0;
        Engine.Step();
        Assert.False(bar.sprite.enabled);
    }

    [Fact]
    public void The3DMoverPushesAlongUpAndHalfAsHardAlongRight()
    {
        var mover = scenes.mover;
        // Up input for 10 steps gives velocity along y only. After the velocity is zeroed, right
        // input for 10 steps gives an x velocity half that y value.
        Hold(mover.OnMove, new Vector2(0, 1));
        Engine.Step(10);
        var forward = mover.rb.velocity;
        mover.rb.velocity = Vector3.zero;
        Hold(mover.OnMove, new Vector2(1, 0));
        Engine.Step(10);

        Assert.True(forward.y > 0);
        Assert.Equal(0, forward.x);
        Assert.Equal(forward.y / 2, mover.rb.velocity.x, 4);
    }
}
