/*
 * Declares a QuestionView subclass with build-time compiled XAML, whose constructor only loads
 * that markup.
 */
using Microsoft.Practices.Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SyteTra.Core.Controls.Forms
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionAddressView : QuestionView
    {
		
		public QuestionAddressView ()
		{
			InitializeComponent ();
		}
    }
}
