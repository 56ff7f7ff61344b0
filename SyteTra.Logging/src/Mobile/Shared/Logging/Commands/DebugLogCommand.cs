/*
 * Accepts every request and, when it carries a wrapped exception, re-executes itself on the inner
 * exception until the base exception is reached; any exception thrown inside is caught and
 * ignored.
 */
using SyteTra.Logging.Interfaces;
using SyteTra.Logging.Models;
using System;

namespace SyteTra.Mobile.Shared.Logging.Commands
{
    public class DebugLogCommand : ILogCommand
    {
        public bool CanExecute(LogParameter parameter)
        {
			return true;
        }

        public void Execute(LogParameter parameter)
        {
            try
            {
				if (parameter.Exception != null)
				{
					if (parameter.Exception != parameter.Exception.GetBaseException())
					{
						// The recursive call copies source, message, type and priority but not
						// data.
						Execute(new LogParameter()
						{
							Source = parameter.Source,
							Message = parameter.Message,
							Exception = parameter.Exception.InnerException,
							Type = parameter.Type,
							Priority = parameter.Priority
						});
					}
				}
				
            }
            catch (Exception) { }
        }
    }
}
