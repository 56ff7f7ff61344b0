/*
 * Code-behind for a form page that loads its XAML and blanks the back-button title.
 */
using Xamarin.Forms;

using SyteTra.Core.Models;

namespace SyteTra.Core.Views
{
    public partial class SyteTraFormPage : ContentPageBase
    {
        public SyteTraFormPage()
        {
            InitializeComponent();

            // A single space keeps a back label on pages pushed after this one without showing
            // text.
            NavigationPage.SetBackButtonTitle(this, " ");
        }
    }
}
