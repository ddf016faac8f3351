/*
 * Tests the limits beneath the job tests with the same LevelTest helpers. They cover the
 * countdown, the arm and the five-item cart, and stuns and refused throws, each checked through
 * inventory, item counts and sound lines in the caught output.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static Controls;

/// <summary>
/// The rules that the jobs rest on: the round's states, the arm and the cart's limit, stuns and throws.
/// </summary>
public class RuleTests : LevelTest
{
    [Fact]
    public void TheCountdownLetsCartsDriveButNotGrabOrSound()
    {
        var player = Join();
        // During the countdown a grab and a sound request both do nothing, while held move input
        // still moves the cart right. After 30 + 25 = 55 steps, past the 51-step countdown,
        // grabbing works.
        Place(player, -6, -1.5f);
        Press(player.OnStartPressed);
        Press(player.OnGrab);
        SoundManager.Instance.PlaySound(Sounds.Throw);
        Hold(player.OnMove, new Vector2(1, 0));
        Engine.Step(30);
        Assert.Empty(player._inventory);
        Assert.DoesNotContain("Sound:", output.ToString());
        Assert.True(player.transform.position.x > -5.9f);

        Hold(player.OnMove, Vector2.zero);
        Engine.Step(25);
        GrabFrom(scenes.melonShelf, player, 1);
        Assert.Single(player._inventory);
    }

    [Fact]
    public void GrabsStopAtFiveItemsAndWhileTheArmIsOut()
    {
        // The first event is pushed back so it cannot change the counts. Two grab presses before a
        // step give only one item. Then 2 more melons and 3 milk grabs stop at five, 1 + 2 + 2, so
        // only 2 milk are taken and milk's count falls from 3 to 1.
        Reload(x => x.events.Set("timeBeforeFirstEvent", 100f));
        var player = Join();
        StartRound(player);
        Place(player, -6, -1.5f);
        Press(player.OnGrab);
        Press(player.OnGrab);
        Engine.Step(30);
        Assert.Single(player._inventory);
        Assert.Equal(2, Round._itemCounts[scenes.melon]);

        GrabFrom(scenes.melonShelf, player, 2);
        GrabFrom(scenes.milkShelf, player, 3);
        Assert.Equal(5, player._inventory.Count);
        Assert.Equal(1, Round._itemCounts[scenes.milk]);
    }

    [Fact]
    public void OverlappingStunsEndWithTheLastAndRefusedThrowsThrowNothing()
    {
        var one = Join();
        var two = Join();
        // The cooldown is set on the prefab after two joins, so only the third player gets it. The
        // second throw lands after the first, so the target is still stunned at 65 steps and is
        // free only at 90. The stunned thrower, the empty-handed player and the cooling player
        // then throw nothing, leaving two throw sounds.
        PlayerInputManager.instance.playerPrefab.GetComponent<Player>().Set("ThrowCooldownSetting", 60u);
        var cooling = Join();
        StartRound(one);
        GrabFrom(scenes.milkShelf, cooling, 1);
        GrabFrom(scenes.melonShelf, one, 3);
        Place(one, 0, -6);
        Place(two, 0, 0);

        Press(one.onUse);
        Engine.Step(25);
        Press(one.onUse);
        Engine.Step(40);
        Assert.True(two.stunned);
        Engine.Step(25);
        Assert.False(two.stunned);

        one.stuns = 1;
        Press(one.onUse);
        Press(two.onUse);
        Press(cooling.onUse);
        Assert.Single(one._inventory);
        Assert.Single(cooling._inventory);
        Assert.Equal(2, Regex.Matches(output.ToString(), "Sound: Throw").Count);
    }
}
