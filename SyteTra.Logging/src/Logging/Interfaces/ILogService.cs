/*
 * Calls for four severity levels, each with and without a string-keyed data map and an optional
 * exception, plus a tracking call that takes data but no exception.
 */
using System;
using System.Collections.Generic;

namespace SyteTra.Logging.Interfaces
{
    public interface ILogService
	{
		void LogDebug(string source, string message, Exception exception = null);
		void LogDebug(string source, string message, Dictionary<string, string> data, Exception exception = null);

		void LogWarn(string source, string message, Exception exception = null);
		void LogWarn(string source, string message, Dictionary<string, string> data, Exception exception = null);

		void LogHigh(string source, string message, Exception exception = null);
		void LogHigh(string source, string message, Dictionary<string, string> data, Exception exception = null);

		void LogCritical(string source, string message, Exception exception = null);
		void LogCritical(string source, string message, Dictionary<string, string> data, Exception exception = null);

		/// <summary>
		/// Tracking takes no priority argument and no exception; data may be left null.
		/// </summary>
		void Track(string source, string message, Dictionary<string, string> data = null);
	}
}
