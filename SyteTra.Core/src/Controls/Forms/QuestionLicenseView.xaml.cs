using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Controls.Forms
{
    /// <summary>
    /// A view for a licence.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionLicenseView : QuestionView
    {
        /// <summary>
        /// Picker lists ParentContext.ExistingLicenses; no choices appear until ParentContext is
        /// set.
        /// </summary>
        public QuestionLicenseView()
        {
            InitializeComponent();
        }
    }
}
