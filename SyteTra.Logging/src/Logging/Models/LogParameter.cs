/*
 * Carries one log request from the service to the processor and its commands; every property is
 * settable, and the constructors only fill the message together with either data or an exception.
 */
using SyteTra.Logging.Enums;
using System;
using System.Collections.Generic;

namespace SyteTra.Logging.Models
{
    public class LogParameter
    {
        public string Source { get; set; } = "UNKNOWN";
        public LogType Type { get; set; }
        public LogPriority Priority { get; set; } = LogPriority.Debug;
        public string Message { get; set; }
        public Dictionary<string, string> Data { get; set; }
        public Exception Exception { get; set; }

        public LogParameter() { }

        public LogParameter(string message)
        {
            Message = message;
        }

        public LogParameter(string message, Dictionary<string, string> data)
        {
            Message = message;
            Data = data;
        }

        public LogParameter(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }

        /// <summary>
        /// Formats type, priority and message, e.g. Log, Warn and "disk full" give "Log - Warn -
        /// disk full"; source, data and exception are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1} - {2}", Type.ToString(), Priority.ToString(), Message);
        }
    }
}
