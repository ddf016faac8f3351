/// <summary>
/// In-game sounds that SFX can specify
/// </summary>
public enum Sounds
{
    /// <summary>
    /// Explicit values keep serialized references stable if entries are reordered.
    /// </summary>
    CartCrash = 0,
    SolidCrash = 1,
    Checkout = 2,
    Throw = 3
}
