using System;

namespace Events
{
    /// <summary>
    /// Values are distinct bits so types can be combined for subscription.
    /// </summary>
    [Flags]
    public enum EventType
    {
        Restock = 1 << 0, // Value of 1
        Discount = 1 << 1, // Value of 2
    }
}
