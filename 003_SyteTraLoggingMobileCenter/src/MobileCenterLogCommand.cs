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
            if (parameter.Type == LogType.Event)
            {
                return true;
            }
            // Any type other than Event is accepted only with an exception attached.
            if (parameter.Exception != null)
            {
                return true;
            }
            return false;
        }

        public void Execute(LogParameter parameter)
        {
            // Types other than Event and Error are silently ignored.
            switch (parameter.Type)
            {
                case LogType.Event:
                    Analytics.TrackEvent(parameter.Message, parameter.Data);
                    break;
                case LogType.Error:
                    if (parameter.Exception != null)
                    {
                        var data = parameter.Data ?? new Dictionary<string, string>();
                        // Adds to the caller's own dictionary when one is given, and
                        // Dictionary.Add throws if the data already holds an "Exception" key.
                        data.Add("Exception", parameter.Exception.ToString());
                        Analytics.TrackEvent(parameter.Source + " Ex: " + parameter.Message, data);
                    }
                    else
                    {
                        // Reached only if Execute is called without passing CanExecute.
                        Analytics.TrackEvent(parameter.Source + ": " + parameter.Message, parameter.Data);
                    }
                    break;
            }
        }
    }
}
