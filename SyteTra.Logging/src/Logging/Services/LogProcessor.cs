/*
 * Dispatches each request to every registered command that accepts it, keeping at most one command
 * per concrete type behind one lock. Order per request: DefaultAction, then Pre, Execute and Post
 * for each accepting command, then MissingCommandAction if none accepted; the return value says
 * whether any did.
 */
using SyteTra.Logging.Interfaces;
using SyteTra.Logging.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyteTra.Logging.Services
{
	public class LogProcessor : ILogProcessor
	{
		private readonly object _lock = new object();
		/// <summary>
		/// A second instance of the same class replaces the first.
		/// </summary>
		private Dictionary<Type, ILogCommand> _commands = new Dictionary<Type, ILogCommand>();

		public List<ILogCommand> RegisteredCommands
		{
			get
			{
				lock (_lock)
				{
					// Returns a copy, so callers may iterate it while others register.
					return _commands.Values.ToList();
				}
			}
		}

		public void RegisterCommand(ILogCommand command)
		{
			if (command != null)
			{
				lock (_lock)
				{
					_commands[command.GetType()] = command;
				}
			}
		}

		public void UnregisterCommand(Type type)
		{
			if (type == null)
			{
				return;
			}

			lock (_lock)
			{
				if (_commands.ContainsKey(type))
				{
					_commands.Remove(type);
				}
			}
		}

		/// <summary>
		/// Removes whatever instance of the same concrete type is registered, not only this one.
		/// </summary>
		public void UnregisterCommand(ILogCommand command)
		{
			UnregisterCommand(command.GetType());
		}

		public Action<LogParameter> MissingCommandAction { get; set; }
		public Action<LogParameter> DefaultAction { get; set; }		
		public Action<LogParameter> PreCommandAction { get; set; }
		public Action<LogParameter> PostCommandAction { get; set; }

		public bool ProcessLogRequest(LogParameter parameter)
		{
			bool success = false;

			if (DefaultAction != null)
			{
				DefaultAction(parameter);
			}

			lock (_lock)
			{
				// A command must not register or unregister from inside Execute: this dictionary
				// is being enumerated and would throw.
				foreach (var command in _commands)
				{
					if (command.Value.CanExecute(parameter) == true)
					{
						success = true;

						if (PreCommandAction != null)
						{
							PreCommandAction(parameter);
						}

						command.Value.Execute(parameter);

						if (PostCommandAction != null)
						{
							PostCommandAction(parameter);
						}
					}
				}
			}

			if (success == false)
			{
				if (MissingCommandAction != null)
				{
					MissingCommandAction(parameter);
				}
			}

			return success;
		}
	}
}
