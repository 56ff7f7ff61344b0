using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    /// <summary>
    /// One stop of the bird trail list; the binding context is a TrailStops (Name,
    /// ShortDescription).
    /// </summary>
    public partial class BirdTrailListCellView : ViewCell
    {
        public BirdTrailListCellView()
        {
            InitializeComponent();
        }
    }
}
