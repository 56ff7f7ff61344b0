/*
 * Loads the page's XAML layout, then sets a blank back-button title.
 */
using Xamarin.Forms;


namespace SyteTra.Core.Views
{
  public partial class SyteTraMapPage : ContentPage
  {
    public SyteTraMapPage()
    {
      InitializeComponent();
        // A space title shows on the back button of pages pushed above this one.
        NavigationPage.SetBackButtonTitle(this, " ");
    }
  }
}
