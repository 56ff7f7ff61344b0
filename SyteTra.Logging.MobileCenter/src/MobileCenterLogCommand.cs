/*
 * Sends log parameters to App Center Analytics as named events. CanExecute decides which
 * parameters qualify; Execute builds the event name from the message, prefixed with the source for
 * Log entries, and passes Data as event properties.
 */
using System;
using System.Collections.Generic;
using SyteTra.Logging.Interfaces;
using Microsoft.AppCenter.Analytics;
using SyteTra.Logging.Models;
using SyteTra.Logging.Enums;

namespace SyteTra.Logging.MobileCenter
{
    public class MobileCenterLogCommand : ILogCommand
    {
        public bool CanExecute(LogParameter parameter)
        {
            if (parameter.Type == LogType.Track)
            {
                return true;
            }
            // Any type other than Track is accepted only with an exception attached.
            if (parameter.Exception != null)
            {
                return true;
            }
            return false;
        }

        public void Execute(LogParameter parameter)
        {
            // Track entries become events; Log entries are sent only as errors.
            switch (parameter.Type)
            {
                case LogType.Track:
                    Analytics.TrackEvent(parameter.Message, parameter.Data);
                    break;
                case LogType.Log:
                    if (parameter.Exception != null)
                    {
                        // When Data is present, the exception text is added to that same
                        // dictionary, so the caller's map gains an "Exception" entry; otherwise a
                        // new map holds only that entry.
                        var data = parameter.Data ?? new Dictionary<string, string>();
                        data.Add("Exception", parameter.Exception.ToString());
                        // For example, Source "Sync" and Message "failed" give the event name
                        // "Sync Ex: failed".
                        Analytics.TrackEvent(parameter.Source + " Ex: " + parameter.Message, data);
                    }
                    else
                    {
                        Analytics.TrackEvent(parameter.Source + ": " + parameter.Message, parameter.Data);
                    }
                    break;
            }
        }
    }
}
