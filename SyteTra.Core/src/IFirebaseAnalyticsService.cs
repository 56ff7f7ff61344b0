/*
 * Declares sending analytics events with no parameter, one named parameter or a dictionary of
 * parameters, plus setting the user ID.
 */
using System.Collections.Generic;

namespace SyteTra.Core
{
    public interface IFirebaseAnalyticsService
    {
        void SendEvent(string eventId);

        void SendEvent(string eventId, string paramName, string value);

        void SendEvent(string eventId, IDictionary<string, string> parameters);

        void SetUserId(string userId);
    }
}
