/*
 * A page deriving from ContentPageBase whose constructor builds its content from the page's XAML
 * markup.
 */
namespace SyteTra.Core.Views
{
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using Behaviors;
    using Controls;
    using Converters;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class SyteTraMapView : ContentPageBase
    {
        public SyteTraMapView()
        {
            // Named elements from the markup stay null until this call has run.
            InitializeComponent();
        }
    }
}
