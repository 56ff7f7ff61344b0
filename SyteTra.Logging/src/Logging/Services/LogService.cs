/*
 * Thin facade that turns each logging call into one LogParameter and hands it to the processor
 * given at construction. Every Log method fixes type Log and its own priority; Track fixes type
 * Track, priority Debug and no exception. The processor's result, whether any command handled the
 * request, is discarded.
 */
using SyteTra.Logging.Enums;
using SyteTra.Logging.Interfaces;
using SyteTra.Logging.Models;
using System;
using System.Collections.Generic;

namespace SyteTra.Logging.Services
{
	public class LogService : ILogService
	{
		private ILogProcessor _logProcessor;

		/// <summary>
		/// Each call on this service is forwarded to this processor.
		/// </summary>
		public LogService(ILogProcessor logProcessor)
		{
			_logProcessor = logProcessor;
		}

		public void LogCritical(string source, string message, Exception exception = null)
		{
			// Overloads without a data map pass null data; the exception stays optional in both
			// forms.
			this.ProcessLog(source, message, LogType.Log, LogPriority.Critical, null, exception);
		}

		public void LogCritical(string source, string message, Dictionary<string, string> data, Exception exception = null)
		{
			this.ProcessLog(source, message, LogType.Log, LogPriority.Critical, data, exception);
		}

		public void LogDebug(string source, string message, Exception exception = null)
		{
			this.ProcessLog(source, message, LogType.Log, LogPriority.Debug, null, exception);
		}

		public void LogDebug(string source, string message, Dictionary<string, string> data, Exception exception = null)
		{
			this.ProcessLog(source, message, LogType.Log, LogPriority.Debug, data, exception);
		}

		public void LogHigh(string source, string message, Exception exception = null)
		{
			this.ProcessLog(source, message, LogType.Log, LogPriority.High, null, exception);
		}

		public void LogHigh(string source, string message, Dictionary<string, string> data, Exception exception = null)
		{
			this.ProcessLog(source, message, LogType.Log, LogPriority.High, data, exception);
		}

		public void LogWarn(string source, string message, Exception exception = null)
		{
			this.ProcessLog(source, message, LogType.Log, LogPriority.Warn, null, exception);
		}

		public void LogWarn(string source, string message, Dictionary<string, string> data, Exception exception = null)
		{
			this.ProcessLog(source, message, LogType.Log, LogPriority.Warn, data, exception);
		}

		public void Track(string source, string message, Dictionary<string, string> data = null)
		{
			this.ProcessLog(source, message, LogType.Track, LogPriority.Debug, data, null);
		}

		/// <summary>
		/// Source is always assigned, so a null source replaces the "UNKNOWN" default of
		/// LogParameter with null.
		/// </summary>
		private void ProcessLog(string source, string message, LogType type, LogPriority priority, Dictionary<string, string> data = null, Exception exception = null)
		{
			// A fresh parameter is built per call; the data map is passed by reference, not
			// copied.
			_logProcessor.ProcessLogRequest(new LogParameter()
			{
				Source = source,
				Type = type,
				Priority = priority,
				Message = message,
				Data = data,
				Exception = exception
			});
        }
	}
}
