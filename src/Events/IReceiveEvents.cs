/*
 * Contract for subscribers that receive event details asynchronously through a returned Task.
 */
using System.Threading.Tasks;

namespace Events
{
    public interface IReceiveEvents
    {
        public Task ReceiveEvent(EventDetails details);
    }
}
