namespace SyteTra.Core.Views
{
	using SyteTra.Core.ViewModels;

	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	using Label = Xamarin.Forms.Label;

	public partial class BriveLiomeCheckPage : ContentPageBase
	{
		#region ctor

		/// <summary>
		/// Wires up the XAML layout; the view model is attached by Prism autowiring.
		/// </summary>
		public BriveLiomeCheckPage ()
		{
		    // Must run first, because the question stacks and named labels used below come from
		    // the XAML.
		    InitializeComponent ();

		    NavigationPage.SetBackButtonTitle(this, " ");

		    // Create the control
		    var gameCheckQuestionStack = new Controls.SyteTraQuestionStackView();

		    // Bind the ListOfQuestions list to the control
		    gameCheckQuestionStack.SetBinding(Controls.SyteTraQuestionStackView.ItemsSourceProperty, "ListOfQuestions");

		    // Add the control to the view
		    if (CoreApp.Config?.GameCheckData?.CountyQuestionsOnTop == true)
		    {
                // add the list of questions to the bottom
                bottomSpeciesQuestionStack.Children.Add(gameCheckQuestionStack);
            }
		    else
		    {
                // add the list of questions to the top
			    topSpeciesQuestionStack.Children.Add(gameCheckQuestionStack);
            }

	        // save ref to labels
	        this.acknowledgementLabel = this.FindByName<Label>("AcknowledgementLabelName");
	        this.requiredResponseLabel = this.FindByName<Label>("RequiredResponseLabel");

	        // Hidden until the view model reports a missing required answer.
	        this.requiredResponseLabel.IsVisible = false;

	        // Any BriveLiomeCheckPageViewModel sending "ShowRequiredResponse" triggers this.
	        // Nothing here hides the label again or restores the colour, so the warning stays once
	        // shown.
	        MessagingCenter.Subscribe<BriveLiomeCheckPageViewModel> (this, "ShowRequiredResponse", (message) => 
			{
				this.requiredResponseLabel.IsVisible = true;
				this.acknowledgementLabel.TextColor = Color.Red;
			});
		}
		#endregion

		#region Data

		// save the labels
		private readonly Label requiredResponseLabel;
		private readonly Label acknowledgementLabel;

		#endregion

        /// <summary>
        /// Binds each named element from the page's XAML to its field. Each string must match an
        /// x:Name in the XAML; a missing name leaves its field null.
        /// </summary>
        private void __InitComponentRuntime()
        {
            // Must run before the lookups below, because the named elements only exist once the
            // XAML has been loaded.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(BriveLiomeCheckPage));
            this.ThePage = this.FindByName<ContentPageBase>("ThePage");
            this.EntryField = this.FindByName<global::Xamarin.Forms.Entry>("EntryField");
            this.topSpeciesQuestionStack = this.FindByName<global::Xamarin.Forms.StackLayout>("topSpeciesQuestionStack");
            this.AcknowledgementLabelName = this.FindByName<global::Xamarin.Forms.Label>("AcknowledgementLabelName");
            this.AcknowledgementCheckbox = this.FindByName<global::Xamarin.Forms.CheckBox>("AcknowledgementCheckbox");
            this.AcknowledgementLabel = this.FindByName<global::Xamarin.Forms.Label>("AcknowledgementLabel");
            this.RequiredResponseLabel = this.FindByName<global::Xamarin.Forms.Label>("RequiredResponseLabel");
            this.bottomSpeciesQuestionStack = this.FindByName<global::Xamarin.Forms.StackLayout>("bottomSpeciesQuestionStack");
        }
	}
}
