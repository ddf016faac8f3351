/// <summary>
/// enum for controlling the behavior of the scene loader
/// </summary>
public enum SceneType
{
    /// <summary>
    /// Tells the scene loader which kind of scene it is handling.
    /// </summary>
    Start,
    Level,
    Results
}
