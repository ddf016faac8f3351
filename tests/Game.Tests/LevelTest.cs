using System;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;
using static Controls;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts in a fresh level built by the example's scene builders, with the console caught.
/// </summary>
public abstract class LevelTest : IDisposable
{
    protected readonly Scenes scenes = new Scenes();
    protected readonly StringWriter output = new StringWriter();
    private readonly TextWriter _console = Console.Out;

    protected LevelTest()
    {
        UnityEngine.Random.InitState(3);
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
        Console.SetOut(output);
        Reload(_ => { });
    }

    public void Dispose() => Console.SetOut(_console);

    protected static GameManagement Round => GameManagement.Instance;

    /// <summary>Loads the level again, with scene data changed as a scene file could have it.</summary>
    protected void Reload(Action<Scenes> change)
    {
        Engine.Register(1, () =>
        {
            scenes.BuildLevel();
            change(scenes);
        });
        SceneManager.LoadScene(1);
        Engine.Step(2);
    }

    protected static Player Join()
    {
        var player = PlayerInputManager.instance.JoinPlayer().GetComponent<Player>();
        Engine.Step();
        return player;
    }

    /// <summary>Presses start and runs the countdown out.</summary>
    protected static void StartRound(Player player)
    {
        Press(player.OnStartPressed);
        Engine.Step(51);
    }

    /// <summary>Puts the cart at rest at a point, facing up.</summary>
    protected static void Place(Player player, float x, float y)
    {
        player.transform.position = new Vector3(x, y);
        player.transform.rotation = Quaternion.identity;
        player.rb2d.velocity = Vector2.zero;
        player.rb2d.angularVelocity = 0;
    }

    /// <summary>Stands below the shelf, facing it, and grabs.</summary>
    protected static void GrabFrom(Shelf shelf, Player player, int count)
    {
        Place(player, shelf.transform.position.x, -1.5f);
        for (var i = 0; i < count; i++)
        {
            Press(player.OnGrab);
            Engine.Step(30);
        }
    }
}
