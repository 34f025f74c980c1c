using System;
using System.Collections.Generic;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Values match the platform's numeric visibility codes.
    /// </summary>
    public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2,
    }

    /// <summary>
    /// Defines the operations that are defined on an user's events (player defined statistics).
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Loads the player events.
        /// </summary>
        /// <param name="source">Whether to force a reload or try to load from cache.</param>
        /// <param name="callback">Callback invoked when the events have been fetched.</param>
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Loads the specified event.
        /// </summary>
        /// <param name="eventId">Identifies the event.</param>
        /// <param name="source">Whether to force a reload or try to load from cache.</param>
        /// <param name="callback">Callback invoked when the events have been fetched.</param>
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increases the specified event's current step by the specified amount asynchronously.
        /// </summary>
        /// <param name="eventId">Identifies the event to increment.</param>
        /// <param name="stepsToIncrement">Amount the step should be incremented. This value must
        /// be greater than 0.</param>
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
