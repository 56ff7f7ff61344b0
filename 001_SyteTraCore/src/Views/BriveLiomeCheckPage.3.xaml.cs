namespace SyteTra.Core.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class BriveLiomeCheckPage : ContentPageBase {
        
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
