using Xamarin.Forms;

namespace SyteTra.Core.Controls.Forms
{
    public partial class QuestionSingleImageView : ContentView
    {
        public QuestionSingleImageView()
        {
            // Builds the XAML layout; BindingContext must supply Question (its Text and its
            // image, Question.BackgroundImage) and IsVisible.
            InitializeComponent();
        }
    }
}
