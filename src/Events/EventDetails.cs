/*
 * A value carrying an event's type to subscribers; Empty is the default instance.
 */
namespace Events {
    public struct EventDetails
    {
        public EventType Type;

        public static readonly EventDetails Empty = new EventDetails();

        public EventDetails(EventType type)
        {
            Type = type;
        }
    }
}
