/*
 * Code-behind for a XAML page that derives from ContentPageBase and whose constructor only builds
 * its XAML-defined layout.
 */
using Prism;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Prism.Unity;
using SyteTra.Core.Models;
using SyteTra.Core.Services;
using SyteTra.Core.ViewModels;
using SyteTra.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;


namespace SyteTra.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyteTraQRCodePage : ContentPageBase
    {
        public SyteTraQRCodePage()
        {
            // Builds the visual tree from the XAML at construction, so named elements stay unset
            // until this call returns.
            InitializeComponent();
        }
    }
}
