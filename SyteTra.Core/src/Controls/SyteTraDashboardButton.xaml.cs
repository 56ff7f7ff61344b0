using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SyteTra.Core.Extensions;

namespace SyteTra.Core.Controls
{
	/// <summary>
	/// Represents a control that display an image over a coloured box with a title below the image.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SyteTraDashboardButton : ContentView
    {
        public SyteTraDashboardButton()
        {
            // Every StaticResource key the XAML uses must already exist in application resources,
            // or this throws.
            InitializeComponent();
        }
    }
}
