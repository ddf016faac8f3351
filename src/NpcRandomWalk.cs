/*
 * Makes an NPC wander. It waits a random time, picks a random new heading and distance, walks
 * there at a speed shaped by a curve, then waits again. Update dispatches on _currentState,
 * cycling through Waiting, Turning and Moving. Any 2D collision interrupts this with a random
 * stun, after which the NPC picks a fresh target.
 */
using UnityEngine;

public class NpcRandomWalk : MonoBehaviour
{
    [SerializeField]
    [Range(0f, 100f)]
    private float minTravelDist = 5f;

    [SerializeField]
    [Range(0f, 100f)]
    private float maxTravelDist = 20f;

    [SerializeField]
    [Range(0f, 60f)]
    private float maxWaitTime = 5f;

    [SerializeField]
    [Range(0f, 60f)]
    private float minWaitTime = 0.5f;

    [SerializeField]
    [Range(0f, 60f)]
    private float maxStunTime = 2f;

    [SerializeField]
    [Range(0f, 60f)]
    private float minStunTime = 0.5f;

    [SerializeField]
    [Range(0f, 10f)]
    private float movementSpeed = 2f;

    [Tooltip(
        "Left side is at the target, right side is at the start. Y is speed relative to movementSpeed")]
    [SerializeField]
    private AnimationCurve speedToTargetDest;

    private NpcWalkState _currentState = NpcWalkState.Waiting;

    private Vector2 _targetDirection;

    /// <summary>
    /// Shared by the waiting and stunned states as the countdown for whichever one is active.
    /// </summary>
    private float _waitTimeRemaining;
    private float _travelDistRemaining;
    private float _fullDistToTarget;

    private void Start()
    {
        ResetWaitTime();
        _targetDirection = transform.up;
    }

    private void Update()
    {
        switch (_currentState)
        {
            case NpcWalkState.Moving:

                ProcessMovement();
                break;

            case NpcWalkState.Turning:

                ProcessTurning();
                break;

            case NpcWalkState.Waiting:

                ProcessWaiting();
                break;

            case NpcWalkState.Stunned:
                ProcessStunned();
                break;
        }
    }

    private void ProcessMovement()
    {
        // The ratio is 1 at the start of a leg and falls to 0 at the target; example: 10 units in
        // total with 4 left evaluates the curve at 0.4.
        float speedMod = speedToTargetDest.Evaluate(_travelDistRemaining / _fullDistToTarget);

        float moveDist = Time.deltaTime * movementSpeed * speedMod;
        // Clamping to the distance left keeps the last step from overshooting the target.
        moveDist = Mathf.Min(moveDist, _travelDistRemaining);

        Vector2 move = moveDist * _targetDirection;

        // Translate moves in the object's local space by default.
        transform.Translate(move);

        _travelDistRemaining -= moveDist;

        // A tiny threshold absorbs float leftovers from the subtraction.
        if (_travelDistRemaining > 0.00001f)
            return;

        _currentState = NpcWalkState.Waiting;
        ResetWaitTime();
    }

    private void ProcessTurning()
    {
        // Turning lasts one frame and only hands over to Moving; the heading was already set when
        // this state was entered.
        _currentState = NpcWalkState.Moving;
    }

    private void ProcessWaiting()
    {
        _waitTimeRemaining -= Time.deltaTime;

        if (_waitTimeRemaining > 0f)
            return;

        _currentState = NpcWalkState.Turning;

        FindNextTarget();
    }

    private void ProcessStunned()
    {
        _waitTimeRemaining -= Time.deltaTime;

        if (_waitTimeRemaining > 0f)
            return;

        // After a stun the NPC heads off in a new random direction instead of resuming its old
        // leg.
        FindNextTarget();

        _currentState = NpcWalkState.Turning;
    }

    private void ResetWaitTime()
    {
        _waitTimeRemaining = Random.Range(minWaitTime, maxWaitTime);
    }

    private void FindNextTarget()
    {
        // The integer Range excludes its upper bound, so the turn is a whole number of degrees
        // from -180 to 179, applied about Z relative to the current heading.
        int deg = Random.Range(-180, 180);
        _targetDirection = Quaternion.Euler(0, 0, deg) * _targetDirection.normalized;

        _fullDistToTarget = Random.Range(minTravelDist, maxTravelDist);
        _travelDistRemaining = _fullDistToTarget;
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // Any collision restarts the stun, even one during a stun, reusing the wait countdown.
        _waitTimeRemaining = Random.Range(minStunTime, maxStunTime);
        _currentState = NpcWalkState.Stunned;
    }
}
