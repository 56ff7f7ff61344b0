namespace SyteTra.Core.Controls
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Represents a single cell in a list of birds.
    /// </summary>
    public partial class BirdTaxonomyChecklistCellView : ViewCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BirdTaxonomyChecklistCellView"/> class.
        /// </summary>
        public BirdTaxonomyChecklistCellView()
        {
            // Loads the XAML layout, whose bindings read ShowBirds, Taxonomy.Name, Birds,
            // AllocatedHeight and SelectedItem from the binding context.
            this.InitializeComponent();
        }
    }
}
