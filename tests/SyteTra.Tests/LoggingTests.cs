/*
 * Checks the logging pipeline. A LogService hands each entry to a LogProcessor, which runs every
 * registered command whose CanExecute accepts the entry. The App Center command's output is read
 * back from appcenter.log in the phone's data folder, one line per event. The other tests call
 * CanExecute directly to pin down which entries each command takes.
 */
using System;
using System.IO;
using System.Linq;
using SyteTra.Logging.Enums;
using SyteTra.Logging.MobileCenter;
using SyteTra.Logging.Models;
using SyteTra.Logging.Services;
using SyteTra.Mobile.Shared.Logging.Commands;
using Xunit;

namespace SyteTra.Tests
{
    [Collection("Phone")]
    public class LoggingTests
    {
        private static string AppCenterLog => Path.Combine(PhoneState.Phone.DataFolder, "appcenter.log");

        [Fact]
        public void EventsAndErrorsReachAppCenterThroughTheProcessor()
        {
            // The old log is removed so that only this test's lines are counted.
            File.Delete(AppCenterLog);
            var processor = new LogProcessor();
            processor.RegisterCommand(new DebugLogCommand());
            processor.RegisterCommand(new MobileCenterLogCommand());
            var log = new LogService(processor);

            log.Track("Home", "Dashboard opened");
            log.LogHigh("Sync", "Config failed", new InvalidOperationException("boom"));
            // A debug entry without an exception is not taken by the App Center command, which
            // leaves exactly two lines.
            log.LogDebug("Sync", "quiet");

            var lines = File.ReadAllLines(AppCenterLog);
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("event\tDashboard opened", lines[0]);
            // An error line gives the category, then " Ex: ", then the message, and the
            // exception's type and text follow on the same line.
            Assert.StartsWith("event\tSync Ex: Config failed", lines[1]);
            Assert.Contains("InvalidOperationException: boom", lines[1]);
        }

        /// <summary>
        /// A Track entry is accepted with or without an exception, but a Log entry is accepted only
        /// when it carries one.
        /// </summary>
        [Theory]
        [InlineData(LogType.Track, false, true)]
        [InlineData(LogType.Log, false, false)]
        [InlineData(LogType.Log, true, true)]
        public void MobileCenterAcceptsTrackAndLogsWithAnException(LogType type, bool withException, bool accepted)
        {
            var parameter = new LogParameter { Type = type, Exception = withException ? new Exception("x") : null };
            Assert.Equal(accepted, new MobileCenterLogCommand().CanExecute(parameter));
        }

        [Fact]
        public void ExceptionCommandTakesOnlyLogEntriesWithAnException()
        {
            var command = new ExceptionLogCommand();
            Assert.True(command.CanExecute(new LogParameter { Type = LogType.Log, Exception = new Exception() }));
            Assert.False(command.CanExecute(new LogParameter { Type = LogType.Track, Exception = new Exception() }));
            Assert.False(command.CanExecute(new LogParameter { Type = LogType.Log }));
        }
    }
}
