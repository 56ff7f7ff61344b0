/*
 * A list cell whose visual content comes from its paired XAML markup.
 */
using SyteTra.Core.Extensions;
using System;
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    public partial class BirdChecklistCellView : ViewCell
    {
        public BirdChecklistCellView()
        {
            // Builds the cell's views from the XAML, so named elements are usable only after this
            // call.
            InitializeComponent();
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
        }
    }
}
