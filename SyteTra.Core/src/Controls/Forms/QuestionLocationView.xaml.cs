/*
 * Loads the view's XAML layout, then attaches a handler to the SelectedIndexChanged event of each
 * of its three pickers.
 */
using System;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Controls.Forms
{
    public partial class QuestionLocationView
    {
        public QuestionLocationView()
        {
            // This must run before the subscriptions below, because it creates the named picker
            // fields from the XAML and they are null until then.
            InitializeComponent();

            countyPicker.SelectedIndexChanged += CountyPicker_SelectedIndexChanged;
            landTypePicker.SelectedIndexChanged += LandTypePicker_SelectedIndexChanged;
            wmaPicker.SelectedIndexChanged += WmaPicker_SelectedIndexChanged;
        }

        private void CountyPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void LandTypePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void WmaPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
    }
}
