/*
 * Accepts only requests of type Log that carry an exception; tracking events and entries without
 * an exception are rejected.
 */
using SyteTra.Logging.Enums;
using SyteTra.Logging.Interfaces;
using SyteTra.Logging.Models;

namespace SyteTra.Mobile.Shared.Logging.Commands
{
    public class ExceptionLogCommand : ILogCommand
    {
        public bool CanExecute(LogParameter parameter)
        {
            return parameter.Type == LogType.Log && parameter.Exception != null;
        }

        public void Execute(LogParameter parameter)
        {
        }
    }
}
