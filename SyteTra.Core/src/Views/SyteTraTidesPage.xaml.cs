/*
 * Loads the tides page's XAML layout, then gives pages pushed above it a one-space back-button
 * caption.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

using SyteTra.Core.ViewModels;

namespace SyteTra.Core.Views
{
    public partial class SyteTraTidesPage : ContentPage
    {
        public SyteTraTidesPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
