using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyteTra.Core.ViewModels;
using SyteTra.Core.Converters;

namespace SyteTra.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListPageItemViewCell : ViewCell
    {
        /// <summary>
        /// Created by the list page's item template, which styles it through dynamic resources.
        /// </summary>
        public ListPageItemViewCell()
        {
            InitializeComponent();
        }
    }
}
