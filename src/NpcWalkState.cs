/// <summary>
/// Four walk states: moving, waiting, turning and stunned.
/// </summary>
public enum NpcWalkState
{
    Moving,
    Waiting,
    Turning,
    Stunned
}
