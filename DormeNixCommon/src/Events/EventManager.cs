using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System;

namespace DormeNix.Common.Events {
	/// <summary>
	/// Creates a global event system. To use it just simply Subscribe to an event id using Subscribe(int, Action)
	/// and Publish using Publish(id).
	/// </summary>
	public class EventManager : MonoBehaviour
	{
	    /// <summary>
	    /// Listeners are kept per event id; an id gets an entry the first time anything subscribes
	    /// to it.
	    /// </summary>
	    private Dictionary<int, UnityEvent> normalEvents;
        /// <summary>
        /// Maps each subscription token to the exact delegate that was added, so the same instance
        /// can be handed back to RemoveListener.
        /// </summary>
        private Dictionary<Guid, UnityAction> normalTokens;

		private static EventManager instance;
		private const string eventManagerName = "EventManager";

	    private void Start() {
	        DontDestroyOnLoad(gameObject);
	    }

	    /// <summary>
	    /// Gets the instance of the EventManager.
	    /// </summary>
	    /// <value>The instance.</value>
		private static EventManager Instance {
			get {
				// Both dictionaries are rebuilt whenever the cached instance is lost, including
				// when an existing EventManager is found in the scene, so any subscriptions held
				// before that are dropped.
				if(instance == null) {
					instance = FindObjectOfType<EventManager>();
					if(instance == null) {
						GameObject g = new GameObject(eventManagerName);
						instance = g.AddComponent<EventManager>();
					}

				    instance.normalEvents = new Dictionary<int, UnityEvent>();
				    instance.normalTokens = new Dictionary<Guid, UnityAction>();
				}

				return instance;
			}
		}

		/// <summary>
		/// Subscribe to the specified event id. Will return a guid so that
		/// we can unsubscribe to it later if we need to.
		/// </summary>
		/// <param name="eventId">Event identifier.</param>
		/// <param name="action">Action.</param>
		public static Guid Subscribe(int eventId, Action action) {
			UnityEvent uevent = null;
            if (!Instance.normalEvents.TryGetValue(eventId, out uevent))
            {
                uevent = new UnityEvent();
                Instance.normalEvents.Add(eventId, uevent);
            }

            // A new UnityAction is wrapped around the Action on every call, so subscribing the
            // same action twice adds two listeners and yields two tokens.
            UnityAction newAction = action.Invoke;
            uevent.AddListener(newAction);
		    Guid guid = Guid.NewGuid();

            // The token entry is removed when it is unsubscribed.
            Instance.normalTokens[guid] = newAction;
		    return guid;
		}

		/// <summary>
		/// Unsubscribe to the given event id.
		/// </summary>
		/// <param name="eventId">Event identifier.</param>
		/// <param name="subscriptionToken">Subscription token.</param>
		public static void UnSubscribe(int eventId, Guid subscriptionToken) {
			UnityEvent uevent = null;
		    if (Instance.normalEvents.TryGetValue(eventId, out uevent))
		    {
		        // Throws KeyNotFoundException for a token that was never issued. An id with no
		        // subscriptions at all returns before the lookup.
		        UnityAction uaction = Instance.normalTokens[subscriptionToken];
                uevent.RemoveListener(uaction);
                Instance.normalTokens.Remove(subscriptionToken);
		    }
		}

		/// <summary>
		/// Publish the specified event id.
		/// </summary>
		/// <param name="eventId">Event identifier.</param>
		public static void Publish(int eventId) {
			UnityEvent uevent = null;
		    // Publishing an id nobody has subscribed to does nothing.
		    if (Instance.normalEvents.TryGetValue(eventId, out uevent))
		    {
		        uevent.Invoke();
		    }
		}
	}
}
