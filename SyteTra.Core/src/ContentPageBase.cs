/*
 * Gives every page derived from it the app-wide background color from the application resources,
 * and turns on the iOS safe-area layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SyteTra.Core
{
	public class ContentPageBase : ContentPage
	{
        public ContentPageBase() : base()
        {
            this.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["DefaultPageBackgroundColor"];
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
        }
	}
}
