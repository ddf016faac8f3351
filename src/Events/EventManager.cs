/*
 * Raises random Restock or Discount events on a timer once the game countdown ends. Awake claims
 * Instance and builds a weighted lookup table. Start hooks OnGameStart to the countdown, and
 * OnGameStart arms the timer. Update counts the timer down, and TriggerEvent picks a type,
 * notifies that type's subscriber list and rearms the timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Events
{
    // Used to notify systems as a Restock or Discount event is occurring
    public class EventManager : MonoBehaviour
    {
        public static EventManager Instance;
        
        [SerializeField][Tooltip("The number of seconds before the first event after the game starts")] private float timeBeforeFirstEvent = 30;
        [SerializeField][Tooltip("The base number of seconds between events after the first")] private float timeBetweenEvents = 20;
        [SerializeField][Tooltip("The maximum number of seconds added/removed from the base time between events")] private float timeVariance = 5;
        [SerializeField][Tooltip("The chance of a Restock event (relative to the other events")][Range(0, 100)] private int restockEventChance = 1;
        [SerializeField][Tooltip("The chance of a Discount event (relative to the other events")][Range(0, 100)] private int discountEventChance = 1;
        
        // Subscriber lists
        private List<IReceiveEvents> _restockSubscribers = new List<IReceiveEvents>();
        private List<IReceiveEvents> _discountSubscribers = new List<IReceiveEvents>();
        
        // Event Tracking
        private float _eventTimer;
        private bool _eventTimerActive;
        
        // An event is randomly chosen from this array
        
        private EventType[] _eventsByProbability;
        private int _totalEventChance;
        
        private void Awake()
        {
            // A duplicate destroys only this component, not its GameObject, and returns before
            // touching Instance or the table.
            if (Instance != null)
            {
                Destroy(this);  
                return;
            }
            Instance = this;

            // Each type fills as many slots as its chance, so restock 3 and discount 1 give
            // [Restock, Restock, Restock, Discount], and a uniform pick is 75% Restock.
            _totalEventChance = restockEventChance + discountEventChance;
            _eventsByProbability = new EventType[_totalEventChance];
            var index = 0;
            for (var i = 0; i < restockEventChance; i++)
            {
                _eventsByProbability[index] = EventType.Restock;
                index++;
            }

            for (var i = 0; i < discountEventChance; i++)
            {
                _eventsByProbability[index] = EventType.Discount;
                index++;
            }
        }

        private void Start()
        {
            GameManagement.Instance.CountdownFinished.AddListener(OnGameStart);
        }

        private void Update()
        {
            // Nothing happens until OnGameStart arms the timer; after that, TriggerEvent rearms it
            // after every event.
            if (!_eventTimerActive) return;
            _eventTimer -= Time.deltaTime;
            if (_eventTimer <= 0)
            {
                TriggerEvent();
            }
        }

        private void TriggerEvent()
        {
            var eventType = GetNextEventType();
            // Call ReceiveEvent on the respective subscribers
            switch (eventType)
            {
                case EventType.Restock:
                    // The Task from ReceiveEvent is not awaited, and a subscriber that changes
                    // this list synchronously inside ReceiveEvent would make the foreach throw.
                    foreach (var subscriber in _restockSubscribers)
                    {
                        subscriber.ReceiveEvent(new EventDetails(EventType.Restock));
                    }
                    break;

                case EventType.Discount:
                    foreach (var subscriber in _discountSubscribers)
                    {
                        subscriber.ReceiveEvent(new EventDetails(EventType.Discount));
                    }
                    break;
                default:
                    // Reached when the value matches neither case, such as the zero default
                    // returned when both chances are zero.
                    Debug.LogError("Event type selected wasn't handled in the TriggerEvent switch statement. Type unhandled: " +
                                   eventType);
                    break;
            }

            SetTimerForNextEvent();
        }

        private EventType GetNextEventType()
        {
            if (_totalEventChance == 0) return default(EventType);
            // The integer Range excludes its upper bound, so the index runs from zero to the total
            // minus one.
            var index = UnityEngine.Random.Range(0, _totalEventChance);
            return _eventsByProbability[index];
        }

        private void SetTimerForNextEvent()
        {
            // The float Range includes both ends, so a base of 20 and a variance of 5 give 15 to
            // 25 seconds; a result at or below zero fires on the next frame.
            _eventTimer = timeBetweenEvents + UnityEngine.Random.Range(-timeVariance, timeVariance);
        }

        public void OnGameStart()
        {
            _eventTimerActive = true;
            _eventTimer = timeBeforeFirstEvent;
        }

        private void OnDestroy()
        {
            // A duplicate removed in Awake returns here, which leaves the live Instance and its
            // listener in place.
            if (Instance != this) return;
            Instance = null;
            if(GameManagement.Instance != null) GameManagement.Instance.CountdownFinished?.RemoveListener(OnGameStart);
        }

        public void SubscribeForTypes(IReceiveEvents subscriber, EventType types)
        {
            // Flags let one call cover both types, so Restock | Discount adds the subscriber to
            // both lists, and repeated calls add repeated entries and repeated deliveries.
            if (types.HasFlag(EventType.Restock))
            {
                _restockSubscribers.Add(subscriber);
            }

            if (types.HasFlag(EventType.Discount))
            {
                _discountSubscribers.Add(subscriber);
            }
        }

        public void UnsubscribeForTypes(IReceiveEvents subscriber, EventType types)
        {
            // List.Remove drops one matching entry, so a subscriber added twice needs two calls,
            // and a subscriber that is absent is ignored.
            if (types.HasFlag(EventType.Restock))
            {
                _restockSubscribers.Remove(subscriber);
            }

            if (types.HasFlag(EventType.Discount))
            {
                _discountSubscribers.Remove(subscriber);
            }
        }
    }
}
