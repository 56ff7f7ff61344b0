/*
 * Loads a XAML layout that is compiled at build time into a page built on ContentPageBase.
 */
using Prism;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyteTra.Core.ViewModels;
using SyteTra.Core.Controls;

namespace SyteTra.Core.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class SyteTraSocialMediaPage : ContentPageBase
    {
        public SyteTraSocialMediaPage ()
		{
			InitializeComponent ();
		}
    }
}
