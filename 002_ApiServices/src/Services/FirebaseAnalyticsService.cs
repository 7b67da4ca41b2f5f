/*
 * Sends analytics events to Firebase on Android. Each public method builds a dictionary of
 * enum-named parameters and passes it to LogInternal, which turns it into a Bundle. The public
 * methods catch every exception and write it to the console, so logging failures never reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using BrilaTix.Enums;
using BrilaTix.Services;
using Firebase.Analytics;
using Microsoft.Maui.ApplicationModel;

namespace BrilaTix.Services
{
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        /// <summary>
        /// LogInternal itself does not catch exceptions. Each key's enum name becomes the bundle
        /// key, and a null dictionary logs the event with no bundle.
        /// </summary>
        public void LogInternal(EventName eventName, IDictionary<ParamName, string> parameters)
        {
            var analytics = FirebaseAnalytics.GetInstance(Platform.CurrentActivity);
            
            if (parameters == null)
            {
                analytics.LogEvent(eventName.ToString(), null);
                return;
            }

            var bundle = new Bundle();
            foreach (var parameter in parameters)
            {
                bundle.PutString(parameter.Key.ToString(), parameter.Value);            
            }

            analytics.LogEvent(eventName.ToString(), bundle);
        }

        public void LogScreenView(string value)
        {
            try
            {
                // Strips "ViewModel" from the screen name, so "TrackListViewModel" is logged as
                // "TrackList".
                LogInternal(EventName.screen_view, new Dictionary<ParamName, string>() { { ParamName.screen_name, value.Replace("ViewModel", "", StringComparison.InvariantCulture) } });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
 
        }

        public void Log(EventName eventName, ParamName paramName, string value)
        {
            try
            {
                LogInternal(eventName, new Dictionary<ParamName, string>() { { paramName, value } });
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public void Log(EventName eventName, IDictionary<ParamName, string> parameters)
        {
            try
            {
                LogInternal(eventName, parameters);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
