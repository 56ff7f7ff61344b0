/*
 * Contract for a dispatcher that holds registered commands and routes each log request to them,
 * with optional hooks run around command execution and when no command accepts a request.
 */
using SyteTra.Logging.Models;
using System;
using System.Collections.Generic;

namespace SyteTra.Logging.Interfaces
{
    public interface ILogProcessor
    {
        void RegisterCommand(ILogCommand command);
        void UnregisterCommand(ILogCommand command);
        void UnregisterCommand(Type type);

        List<ILogCommand> RegisteredCommands { get; }

        bool ProcessLogRequest(LogParameter parameter);

        Action<LogParameter> MissingCommandAction { get; set; }

        Action<LogParameter> DefaultAction { get; set; }
        Action<LogParameter> PreCommandAction { get; set; }
        Action<LogParameter> PostCommandAction { get; set; }
    }
}
