/*
 * Declares fetching all events or a single event by id, each answered through a callback with a
 * status, and incrementing an event by an unsigned step count.
 */
using System;
using System.Collections.Generic;

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEventsClient
    {
        void FetchAllEvents(DataSource source, Action<ResponseStatus, List<IEvent>> callback);
        void FetchEvent(DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
