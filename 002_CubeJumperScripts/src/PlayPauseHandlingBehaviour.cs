using System;
using DormeNix.Common.Events;
using UnityEngine;
using EventType = DormeNix.Common.Events.EventType;

namespace CubeJumper.Scripts
{
    /// <summary>
    /// Mirrors the global pause state into IsPaused so other components can poll it.
    /// </summary>
    public class PlayPauseHandlingBehaviour : MonoBehaviour
    {
        private Guid pauseEventToken;
        private Guid unPauseEventToken;

        internal bool IsPaused;

        private void Awake()
        {
            pauseEventToken = EventManager.Subscribe(EventType.Pause, OnPauseEvent);
            unPauseEventToken = EventManager.Subscribe(EventType.UnPause, OnUnPauseEvent);
        }

        private void OnPauseEvent()
        {
            IsPaused = true;
        }

        private void OnUnPauseEvent()
        {
            IsPaused = false;
        }

        /// <summary>
        /// Unsubscribes with the saved tokens so the event manager keeps no callbacks into a
        /// destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            EventManager.UnSubscribe(EventType.Pause, pauseEventToken);
            EventManager.UnSubscribe(EventType.UnPause, unPauseEventToken);
        }
    }
}
