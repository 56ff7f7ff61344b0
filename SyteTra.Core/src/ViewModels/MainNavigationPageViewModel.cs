/*
 * Prism bindable view model for the main navigation page, holding no state or behaviour.
 */
using SyteTra.Core.Views;
using Prism.Mvvm;

namespace SyteTra.Core.ViewModels
{
    public class MainNavigationPageViewModel : BindableBase
    {
        public MainNavigationPageViewModel()
        {
        }
    }
}
