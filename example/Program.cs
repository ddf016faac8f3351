/*
 * Plays one scripted round through the frame loop. It loads the start screen and the level, joins
 * two players, and has them grab, throw and check out through Controls' simulated input. Then it
 * waits for the round to end and prints the results texts and the last playtest line. Run steps
 * frames and prints each change of round state and shelf stock, and Frame is pointed at it so that
 * Controls' steering loops report those changes too.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;
using static Controls;

// Plays one round as the engine would. The playtest folder is the first argument, else GAME_DATA,
// else a folder under the system's temporary folder.
Application.persistentDataPath = args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("GAME_DATA")
    ?? Path.Combine(Path.GetTempPath(), "supermarket-race");
// A fixed seed makes every run draw the same random numbers.
UnityEngine.Random.InitState(7);
var scenes = new Scenes();
GameManagement round = null;
GameManagement.GameLoopState? state = null;
var stock = "";
Frame = () => Run(1);

// The scene is built at the end of the next frame, so a Run follows each load request.
SceneManager.LoadScene(0);
Run(1);
Console.WriteLine("Start screen: play pressed");
SceneController.Instance.LoadSceneOfType(SceneType.Level);
Run(1);

var one = Join();
var two = Join();
Press(one.OnGrab);
Run(1);
Show("Player 1 grabs before the round", one);

Press(one.OnStartPressed);
// At 0.02 seconds a frame, 60 frames outlast the 1-second countdown that Scenes sets, so the round
// is running before anyone drives.
Run(60);

DriveTo(one, new Vector2(-6, -1.5f));
TurnTo(one, scenes.melonShelf.transform.position);
DriveTo(two, new Vector2(6, -1.5f));
TurnTo(two, scenes.milkShelf.transform.position);
for (var i = 0; i < 3; i++)
    Grab(one);
for (var i = 0; i < 2; i++)
    Grab(two);
Show("Player 1 grabbed", one);
Show("Player 2 grabbed", two);

Press(one.OnSelected, 1f);
Show("Player 1 selects the next item", one);
TurnTo(one, two.transform.position);
Press(one.onUse);
Run(20);
Show("Player 1 throws", one);
Console.WriteLine($"Player 2 stunned: {two.stunned}, stun bar shown: {two.stunBar.sprite.enabled}");
Run(60);
TurnTo(two, one.transform.position);
Press(two.onUse);
Run(30);
Show("Player 2 throws", two);

// A straight path from (-6, -1.5) to (-1, 6) crosses y = 0 at x = -5, inside the melon shelf's box
// from -7.5 to -4.5, so the cart first moves out to x = -3.
DriveTo(one, new Vector2(-3, -1.5f));
DriveTo(one, new Vector2(-1, 6));
DriveTo(two, new Vector2(3, -1.5f));
DriveTo(two, new Vector2(1, 6));
for (var i = 0; i < 3; i++)
    Checkout(one);
Checkout(two);
Show("Player 1 checked out", one);
Show("Player 2 checked out", two);

Hold(scenes.mover.OnMove, new Vector2(0, 1));
Run(50);
Console.WriteLine($"3D mover at {scenes.mover.transform.position}");
Console.WriteLine($"Cleaner at {scenes.cleaner.transform.position}, shopper at {scenes.shopper.transform.position}");

while (state != GameManagement.GameLoopState.Ended)
    Run(1);
// One more frame after the round ends lets the results screen, built at the end of that frame, run
// its first Start and Update before its texts are read.
Run(1);
foreach (var text in scenes.results)
    Console.WriteLine($"{text.name}: {text.text}");
Console.WriteLine("playtests.txt: " + File.ReadLines(Path.Combine(Application.persistentDataPath, "playtests.txt")).Last());

void Run(int frames)
{
    for (var i = 0; i < frames; i++)
    {
        Engine.Step();
        // The level's GameManagement is read even after the results screen has replaced it.
        round = GameManagement.Instance ?? round;
        if (round?._gameLoopState != state)
            Console.WriteLine($"Round: {round._gameLoopState}");
        state = round?._gameLoopState;
        var now = string.Join(", ", round?._itemCounts.Select(x => $"{x.Key.name} {x.Value}") ?? []);
        if (now != stock)
            Console.WriteLine($"Stock on the shelves: {now}");
        stock = now;
    }
}

Player Join()
{
    var player = PlayerInputManager.instance.JoinPlayer().GetComponent<Player>();
    Run(1);
    Console.WriteLine($"Player joined at {player.transform.position}");
    return player;
}

void Grab(Player player)
{
    Press(player.OnGrab);
    Run(30);
}

void Checkout(Player player)
{
    Press(player.onCheckout);
    Run(2);
}

void Show(string what, Player player) =>
    Console.WriteLine($"{what}: cart [{string.Join(", ", player._inventory.Select(x => x.info.name))}], score ${player.score}");
