/*
 * Mirrors the global pause state into IsPaused by subscribing to the pause and unpause events on
 * Awake. The subscription tokens are kept so OnDestroy removes exactly these handlers.
 */
using System;
using DormeNix.Common.Events;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts
{
    public class PlayPauseHandlingBehaviour : MonoBehaviour
    {
        private Guid pauseEventToken;
        private Guid unPauseEventToken;

        /// <summary>
        /// Starts false, so a component created while paused stays unpaused until the next pause
        /// event.
        /// </summary>
        internal bool IsPaused;

        private void Awake()
        {
            pauseEventToken = EventManager.Subscribe(EventKey.PauseEvent, OnPauseEvent);
            unPauseEventToken = EventManager.Subscribe(EventKey.UnPauseEvent, OnUnPauseEvent);
        }

        private void OnPauseEvent()
        {
            IsPaused = true;
        }

        private void OnUnPauseEvent()
        {
            IsPaused = false;
        }

        private void OnDestroy()
        {
            EventManager.UnSubscribe(EventKey.PauseEvent, pauseEventToken);
            EventManager.UnSubscribe(EventKey.UnPauseEvent, unPauseEventToken);
        }
    }
}
