using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    /// <summary>
    /// One day of the feeding times list; the binding context is a FeedingTimesObject (date,
    /// major and minor periods, moon phase and its star rating).
    /// </summary>
    public partial class FeedingTimeCellView : ViewCell
    {
        public FeedingTimeCellView()
        {
            InitializeComponent();
        }
    }
}
