/*
 * Contract for logging analytics events keyed by the EventName and ParamName enums.
 * BasePageViewModel calls LogScreenView with the view model's type name.
 */
using System.Collections.Generic;
using BrilaTix.Enums;

namespace BrilaTix.Services
{
    public interface IFirebaseAnalyticsService
    {
        void LogInternal(EventName eventName, IDictionary<ParamName, string> parameters);
        void LogScreenView(string value);
        void Log(EventName eventName, ParamName paramName, string value);
        void Log(EventName eventName, IDictionary<ParamName, string> parameters);
    }
}
