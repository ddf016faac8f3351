/*
 * Drives a round through its states. OnStartPressed leaves PreGame and starts the countdown, and
 * Update moves from Started to Editing to PanicMode on one time budget. EndRound copies the
 * players' scores into the shared ScoreData, records them and asks for the results scene. Players,
 * shelves and per-item stock counts are kept as other scripts report them through the register and
 * item methods.
 */
using System.Collections.Generic;
using Items;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Runs the round: waits for start, counts down, times the round and its panic seconds, then hands
/// the scores to the results screen. Keeps the joined players, the shelves and the stock count.
/// </summary>
public class GameManagement : MonoBehaviour
{
    public static GameManagement Instance;

    public enum GameLoopState
    {
        PreGame,
        Started,
        Editing,
        PanicMode,
        Ended,
    }

    public GameLoopState _gameLoopState = GameLoopState.PreGame;

    public UnityEvent GameStarted = new UnityEvent();
    public UnityEvent CountdownFinished = new UnityEvent();

    public List<Player> _players = new List<Player>();

    public readonly Dictionary<ItemInfo, int> _itemCounts = new Dictionary<ItemInfo, int>();

    [SerializeField] private ScoreData scoreData;
    [SerializeField] private DataCollector dataCollector;
    [SerializeField] private GameObject gameplayUi;
    [SerializeField] private float countdownSeconds = 3;
    [SerializeField] private float roundSeconds = 120;
    [SerializeField] private float panicSeconds = 30;

    private readonly List<Shelf> _shelves = new List<Shelf>();

    // Seconds left in the countdown, then in the round.
    private float _timeLeft;

    private void Awake()
    {
        // Only the first instance stays; a later one destroys just this component, and its
        // OnDestroy leaves Instance alone.
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        Instance = this;
        scoreData.Initialise();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Update()
    {
        if (_gameLoopState == GameLoopState.PreGame || _gameLoopState == GameLoopState.Ended)
            return;

        _timeLeft -= Time.deltaTime;

        // The else-if chain allows at most one transition per frame. The countdown's overshoot
        // carries into the round: with a countdown of 1 at 0.02 a frame, _timeLeft reaches about 0
        // after 50 frames and then becomes about 40.
        if (_gameLoopState == GameLoopState.Started && _timeLeft <= 0)
        {
            _gameLoopState = GameLoopState.Editing;
            _timeLeft += roundSeconds;
            CountdownFinished.Invoke();
        }
        else if (_gameLoopState == GameLoopState.Editing && _timeLeft <= panicSeconds)
        {
            // PanicMode is the last panicSeconds of the round's own time, not extra time: with 40
            // and 5 it starts after 35 seconds.
            _gameLoopState = GameLoopState.PanicMode;
        }
        else if (_gameLoopState == GameLoopState.PanicMode && _timeLeft <= 0)
        {
            EndRound();
        }
    }

    public void OnStartPressed()
    {
        if (_gameLoopState != GameLoopState.PreGame)
            return;

        _gameLoopState = GameLoopState.Started;
        _timeLeft = countdownSeconds;
        gameplayUi.SetActive(true);
        GameStarted.Invoke();
    }

    private void EndRound()
    {
        _gameLoopState = GameLoopState.Ended;

        // Scores go in registration order, so playerScores needs a slot for each registered
        // player.
        for (var i = 0; i < _players.Count; i++)
        {
            scoreData.playerScores[i] = _players[i].score;
        }

        if (dataCollector != null)
        {
            dataCollector.RecordData(scoreData);
        }

        SceneController.Instance.LoadSceneOfType(SceneType.Results);
    }

    public void RegisterPlayer(Player player)
    {
        _players.Add(player);
    }

    public void UnregisterPlayer(Player player)
    {
        _players.Remove(player);
    }

    public void RegisterShelf(Shelf shelf)
    {
        _shelves.Add(shelf);
    }

    public void ItemAdded(ItemInfo info)
    {
        // An unseen item reads as 0, so its first add gives 1; a remove before any add gives -1,
        // as nothing keeps counts from going negative.
        _itemCounts.TryGetValue(info, out var count);
        _itemCounts[info] = count + 1;
    }

    public void ItemRemoved(ItemInfo info)
    {
        _itemCounts.TryGetValue(info, out var count);
        _itemCounts[info] = count - 1;
    }

    /// <summary>
    /// Sells the item for its price. Nothing is handed back, so the result is always null.
    /// </summary>
    public Item CheckoutItem(Player player, Item item)
    {
        if (item == null)
            return null;

        player.score += item.info.price;
        Destroy(item.gameObject);
        return null;
    }
}
