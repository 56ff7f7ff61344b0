/*
 * Handler contract: a processor calls Execute only for parameters on which CanExecute returns
 * true.
 */
using SyteTra.Logging.Models;

namespace SyteTra.Logging.Interfaces
{
    public interface ILogCommand
    {
        bool CanExecute(LogParameter parameter);
        void Execute(LogParameter parameter);
    }
}
