/*
 * Runs a page whose four buttons act as a one-of-four selector, styled only through colours. Each
 * click handler paints one button with the primary text and background colours from the
 * application resources and the other three with the secondary colours, so one button looks
 * selected. No selection is stored; the button colours are the only state the handlers share.
 */
using SyteTra.Core;
using Xamarin.Forms;
using SyteTra.Core.Controls;

namespace SyteTra.Core.Views
{
    public partial class BriveLiomeCheckTagPage : ContentPageBase
    {

        /// <summary>
        /// InitializeComponent has to run first, because it creates the named buttons the handlers
        /// later use.
        /// </summary>
        public BriveLiomeCheckTagPage()
        {
            InitializeComponent();
            // Sets the back-button text for pages pushed on top of this one to a single space.
            NavigationPage.SetBackButtonTitle(this, " ");
        }

        /// <summary>
        /// Highlights AvailableButton and resets the other three. All four are repainted because
        /// the previously highlighted button is not recorded. Each lookup throws if a key is
        /// missing from Application.Current.Resources, and each cast throws if the value there is
        /// not a Color.
        /// </summary>
        void Handle_Clicked_0(object sender, System.EventArgs e)
        {
            this.AvailableButton.TextColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            this.AvailableButton.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonBackgroundColor"];
            this.NotchedButton.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.NotchedButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
            this.AllButton.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.AllButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
            this.History.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.History.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
        }

        /// <summary>
        /// Highlights NotchedButton. Resetting AvailableButton here undoes the highlight left by
        /// Handle_Clicked_0, if that handler ran last.
        /// </summary>
        void Handle_Clicked_1(object sender, System.EventArgs e)
        {
            this.AvailableButton.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.AvailableButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
            this.NotchedButton.TextColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            this.NotchedButton.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonBackgroundColor"];
            this.AllButton.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.AllButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
            this.History.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.History.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
        }

        /// <summary>
        /// Highlights AllButton and resets the other three with the same resource keys, so the four
        /// handlers differ only in which button gets the primary pair.
        /// </summary>
        void Handle_Clicked_2(object sender, System.EventArgs e)
        {
            this.AvailableButton.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.AvailableButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
            this.NotchedButton.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.NotchedButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
            this.AllButton.TextColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            this.AllButton.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonBackgroundColor"];
            this.History.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.History.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
        }

        /// <summary>
        /// Highlights History. Any new button added to the group must also be reset here and in the
        /// other three handlers, or it could stay highlighted alongside another.
        /// </summary>
        void Handle_Clicked_3(object sender, System.EventArgs e)
        {
            this.AvailableButton.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.AvailableButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
            this.NotchedButton.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.NotchedButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
            this.AllButton.TextColor = (Color)Application.Current.Resources["SecondaryButtonTextColor"];
            this.AllButton.BackgroundColor = (Color)Application.Current.Resources["SecondaryButtonBackgroundColor"];
            this.History.TextColor = (Color)Application.Current.Resources["PrimaryButtonTextColor"];
            this.History.BackgroundColor = (Color)Application.Current.Resources["PrimaryButtonBackgroundColor"];
        }
    }
}
