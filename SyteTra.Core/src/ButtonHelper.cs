/*
 * Pairs any item with a Prism command that takes an object parameter.
 */
using Prism.Commands;

namespace SyteTra.Core
{
	public class ButtonHelper
	{
		public object Item { get; set; }
		public DelegateCommand<object> ButtonCommand { get; set; }
	}
}
