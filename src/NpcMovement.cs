/*
 * Moves an NPC around a loop of scene waypoints once the game starts, and breaks off to chase a
 * nearby player. FixedUpdate runs a three-state machine. In moving, it alternates waiting with
 * eased travel legs timed by _timeTracker, and checkPlayers switches to chasing when a player is
 * within aggroRange. Chasing heads for the victim for at most one second, or until the victim is
 * stunned. Returning then walks back to the spot where the chase began, and the patrol resumes.
 * Awake must run before any movement because it builds the waypoint array and the first leg.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NpcMovement : MonoBehaviour
{
    [SerializeField]
    private GameObject theMan;

    [SerializeField]
    private List<GameObject> destinationObjects;
    /// <summary>
    /// Waypoint positions are copied once in Awake and the marker objects are hidden afterwards, so
    /// moving a marker later has no effect.
    /// </summary>
    private Vector3[] _destinations;

    [SerializeField]
    private float travelTime = 5;

    [SerializeField]
    private float waitTime = 3;

    [SerializeField]
    private AnimationCurve movementPattern = AnimationCurve.EaseInOut(0, 0, 1, 1);

    /// <summary>
    /// Starts at 1 because Awake places the NPC on waypoint 0, so the list needs at least two
    /// entries.
    /// </summary>
    private int _targetDestIndex = 1;

    private float _timeTracker;
    /// <summary>
    /// Offset from the current target back to the leg's start; Move shrinks it toward zero as the
    /// leg progresses.
    /// </summary>
    private Vector3 _travelVector;
    private bool _isMoving;
    private bool _gameStarted = false;

    private Transform _myTransform;
    private Quaternion _targetRotation;
    public enum cleanerStates { moving, chasing, returing }
    private cleanerStates cleanerState = cleanerStates.moving;
    private Player victim;
    private uint aggroRange = 5;
    /// <summary>
    /// Seconds of chase left; checkPlayers sets it to 1 and the chasing state counts it down.
    /// </summary>
    float aggroTime = 0;
    uint _cleanerSpeed = 5;
    /// <summary>
    /// Position where the chase began, which the returning state walks back to.
    /// </summary>
    Vector3 _lastPos;

    private void Awake()
    {
        // Positions are read here, before the markers are deactivated below.
        _destinations = destinationObjects.Select(x => x.transform.position).ToArray();

        foreach (var destinationObject in destinationObjects)
        {
            destinationObject.SetActive(false);
        }

        _myTransform = theMan.transform;
        _myTransform.position = _destinations.First();

        // Example: placed on (0,0) with the target at (4,0), the travel vector is (-4,0), pointing
        // from the target back to the start.
        _travelVector = _myTransform.position - _destinations[_targetDestIndex];
        // Rotation that turns the model's up axis toward the target; RotateToFaceDirection eases
        // into it over time.
        _targetRotation = Quaternion.FromToRotation(Vector3.up, -_travelVector.normalized);

        RotateToFaceDirection();
    }

    private void Start()
    {
        GameManagement.Instance.GameStarted.AddListener(OnGameStart);
    }

    private void FixedUpdate()
    {
        // Nothing moves until GameStarted fires OnGameStart.
        if (!_gameStarted)
            return;

        switch (cleanerState)
        {
            case cleanerStates.moving:
                checkPlayers();

                RotateToFaceDirection();

                // The timer only advances in this state, so a chase pauses the current wait or leg
                // where it stood.
                _timeTracker += Time.fixedDeltaTime;
                if (_isMoving)
                {
                    Move();
                }
                else
                {
                    Wait();
                }

                break;
            case cleanerStates.chasing:

                // The chase ends when the one-second budget runs out or the victim becomes
                // stunned; each step moves _cleanerSpeed units per second straight at the victim
                // and turns toward it.
                if (aggroTime > 0 && !victim.stunned)
                {
                    aggroTime -= Time.fixedDeltaTime;
                    _myTransform.position -= (_myTransform.position - victim.transform.position).normalized * Time.fixedDeltaTime * _cleanerSpeed;
                    Quaternion rot = Quaternion.FromToRotation(Vector3.up, -(_myTransform.position - victim.transform.position).normalized);
                    _myTransform.rotation = Quaternion.Slerp(_myTransform.rotation, rot, Time.fixedDeltaTime * _cleanerSpeed);
                }
                else
                {
                    cleanerState = cleanerStates.returing;
                }
                break;
            case cleanerStates.returing:
                // Distance is measured in 2D, ignoring Z; within 0.1 units the NPC is close enough
                // to resume its patrol.
                if (Vector2.Distance(_myTransform.position, _lastPos) > 0.1f)
                {
                    _myTransform.position -= (_myTransform.position - _lastPos).normalized * Time.fixedDeltaTime * _cleanerSpeed;
                    Quaternion rot = Quaternion.FromToRotation(Vector3.up, -(_myTransform.position - _lastPos).normalized);
                    _myTransform.rotation = Quaternion.Slerp(_myTransform.rotation, rot, Time.fixedDeltaTime * _cleanerSpeed);
                }
                else
                {
                    cleanerState = cleanerStates.moving;
                }
                break;
        }
    }

    private void Move()
    {
        // Example: with travelTime 5 and 2.5 seconds elapsed, progress is 0.5, which the curve
        // (ease in-out by default) reshapes before interpolating.
        var progress = _timeTracker / travelTime;

        if (progress >= 1f)
        {
            CompleteMove();
            return;
        }

        // A curve value of 0 gives the full travel vector, which puts the NPC at the leg's start,
        // and 1 gives zero, which puts it on the target. With offset (-4,0), target (4,0) and
        // curve 0.5, the NPC stands at (2,0).
        var moveMod = Vector3.Lerp(_travelVector, Vector3.zero, movementPattern.Evaluate(progress));

        var newPos = _destinations[_targetDestIndex] + moveMod;

        _myTransform.position = newPos;
    }

    private void CompleteMove()
    {
        _isMoving = false;
        _timeTracker = 0;
        // Snaps exactly onto the waypoint so the next leg starts from it without drift.
        _myTransform.position = _destinations[_targetDestIndex];

        _targetDestIndex++;
        // Wraps so the route loops: with three waypoints the target index runs 1, 2, 0, 1.
        if (_targetDestIndex >= _destinations.Length)
        {
            _targetDestIndex = 0;
        }

        _travelVector = _myTransform.position - _destinations[_targetDestIndex];
        _targetRotation = Quaternion.FromToRotation(Vector3.up, -_travelVector.normalized);
    }

    private void RotateToFaceDirection()
    {
        // Uses fixedDeltaTime as the blend factor, so each step covers only a small fraction of
        // the remaining turn.
        _myTransform.rotation = Quaternion.Slerp(_myTransform.rotation, _targetRotation, Time.fixedDeltaTime);
    }

    private void Wait()
    {
        // Waits until waitTime seconds have built up on the timer, then starts the next leg with
        // the timer reset.
        if (_timeTracker < waitTime)
            return;

        _isMoving = true;
        _timeTracker = 0;
    }

    private void OnGameStart()
    {
        _gameStarted = true;
    }

    private void OnDestroy()
    {
        // The null-conditional calls allow for the manager already being gone during teardown.
        GameManagement.Instance?.GameStarted?.RemoveListener(OnGameStart);
    }

    private void checkPlayers()
    {
        // Picks the nearest player within aggroRange by 2D distance; victim is cleared first, so
        // with nobody in range no chase starts.
        List<Player> players = GameManagement.Instance._players;
        float minDist = 9999f;
        victim = null;
        foreach (var player in players)
        {
            float dist = Vector2.Distance(_myTransform.position, player.transform.position);
            if (dist < aggroRange && dist < minDist)
            {
                minDist = dist;
                victim = player;
                // Each candidate in range resets the chase budget to one second and records the
                // patrol spot to return to.
                aggroTime = 1;
                _lastPos = _myTransform.position;
            }
        }

        if (victim)
        {
            cleanerState = cleanerStates.chasing;

        }
    }
}
