/*
 * Xamarin.Forms page code-behind that loads its XAML layout and blanks the back-button title.
 */
using SyteTra.Core.ViewModels;
using Prism.Mvvm;
using Xamarin.Forms;

namespace SyteTra.Core.Views
{
    public partial class SyteTraHomePage : ContentPageBase
	{
        public SyteTraHomePage()
        {
            InitializeComponent();

            // A single space gives pages pushed from here a back button with no text.
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
