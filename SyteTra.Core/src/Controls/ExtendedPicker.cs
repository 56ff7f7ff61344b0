/*
 * Extends the Xamarin.Forms picker with a two-way bindable double, ItemFontSize, which defaults to
 * 0 and is stored through the bindable property system.
 */
namespace SyteTra.Core.Controls
{
    using Xamarin.Forms;

    public class ExtendedPicker : Picker
    {
        public static readonly BindableProperty ItemFontSizeProperty =
            BindableProperty.Create(
                nameof(ItemFontSize),
                typeof(double),
                typeof(ExtendedPicker),
                default(double),
                BindingMode.TwoWay);

        public double ItemFontSize
        {
            get => (double)this.GetValue(ItemFontSizeProperty);
            set
            {
                // Assigning the current value again returns early, so neither SetValue nor the
                // extra property-changed notification runs.
                if (this.ItemFontSize == value)
                {
                    return;
                }

                this.SetValue(ItemFontSizeProperty, value);
                this.OnPropertyChanged(nameof(this.ItemFontSize));
            }
        }
    }
}
