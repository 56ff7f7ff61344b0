/*
 * Entry subclass that adds styling and behaviour settings as bindable properties: corner radius,
 * fill, stroke and its thickness, placeholder colour, text alignment, and two flags. Each property
 * binds two-way by default. Every CLR wrapper reads through GetValue and writes through SetValue,
 * and returns early when the new value equals the current one. The only setting the class acts on
 * itself is NoEffects, which is checked when the control gets or loses a parent.
 */
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
    /// <summary>
    ///     Entry for inputting text fields
    /// </summary>
    public class CustomEntry : Entry
    {
        #region Backing Fields

        /// <summary>
        /// Defaults to 0.0. Like the other properties here, it is created with the generic
        /// expression overload, which names its wrapper property through the lambda.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create<CustomEntry, double>(p => p.CornerRadius, 0.0d, BindingMode.TwoWay);

        public static readonly BindableProperty FillColorProperty =
            BindableProperty.Create<CustomEntry, Color>(p => p.FillColor, Color.Transparent, BindingMode.TwoWay);

        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create<CustomEntry, Color>(p => p.Stroke, Color.Transparent, BindingMode.TwoWay);

        /// <summary>
        /// Stored as an int, so only whole-number thicknesses can be set; the default is 0.
        /// </summary>
        public static readonly BindableProperty StrokeThicknessProperty =
            BindableProperty.Create<CustomEntry, int>(p => p.StrokeThickness, 0, BindingMode.TwoWay);

        /* PLACEHOLDER TEXT */
        public static readonly BindableProperty PlaceholderTextColorProperty =
            BindableProperty.Create<CustomEntry, Color>(p => p.PlaceholderTextColor, Color.Silver, BindingMode.TwoWay);

        /* TEXT ALIGNMENT */
        public static readonly BindableProperty TextAlignmentProperty = BindableProperty.Create<CustomEntry, EntryTextAlignment>(
            p => p.TextAlignment, EntryTextAlignment.Start, BindingMode.TwoWay);

        /// <summary>
        /// Defaults to false. The value is read only in OnParentSet, so changing it after the
        /// control already has a parent has no effect until the parent changes again.
        /// </summary>
        public static readonly BindableProperty NoEffectsProperty = BindableProperty.Create<CustomEntry, bool>(
            p => p.NoEffects, false, BindingMode.TwoWay);

        public static readonly BindableProperty SelectOnFocusProperty = BindableProperty.Create<CustomEntry, bool>(
            p => p.SelectOnFocus, false, BindingMode.TwoWay);

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets the corner radius.
        /// </summary>
        /// <value>The corner radius.</value>
        public double CornerRadius
        {
            // Bindings and styles write through CornerRadiusProperty directly. The equality check
            // and the extra notification in this setter therefore run only for code that assigns
            // the CLR property.
            get { return (double)GetValue(CornerRadiusProperty); }
            set
            {
                // This is an exact double comparison, so assigning the current value (for example
                // 4.0 over 4.0) leaves the property untouched and raises no notification.
                if (CornerRadius == value)
                    return;

                SetValue(CornerRadiusProperty, value);
                OnPropertyChanged(nameof(CornerRadius));
            }
        }


        /// <summary>
        ///     How to fill border with color
        /// </summary>
        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set
            {
                // Color equality compares components, so an equal colour built separately is
                // treated as no change.
                if (FillColor == value)
                    return;

                SetValue(FillColorProperty, value);
                OnPropertyChanged(nameof(FillColor));
            }
        }

        /// <summary>
        ///     Gets or sets the color of the Stroke of the Frame geometry
        /// </summary>
        public Color Stroke
        {
            get { return (Color)GetValue(StrokeProperty); }
            set
            {
                if (Stroke == value)
                    return;

                SetValue(StrokeProperty, value);
                OnPropertyChanged(nameof(Stroke));
            }
        }

        /// <summary>
        ///     Gets or sets the thickness of the Stroke of the Frame geometry
        /// </summary>
        public int StrokeThickness
        {
            get { return (int)GetValue(StrokeThicknessProperty); }
            set
            {
                if (StrokeThickness == value)
                    return;

                SetValue(StrokeThicknessProperty, value);
                OnPropertyChanged(nameof(StrokeThickness));
            }
        }

        /// <summary>
        /// Gets or sets the color of the placeholder text.
        /// </summary>
        /// <value>The color of the placeholder text.</value>
        public Color PlaceholderTextColor
        {
            // Defaults to Color.Silver rather than the transparent default of the other colour
            // properties.
            get { return (Color)GetValue(PlaceholderTextColorProperty); }
            set
            {
                if (PlaceholderTextColor == value)
                    return;

                SetValue(PlaceholderTextColorProperty, value);
                OnPropertyChanged(nameof(PlaceholderTextColor));
            }
        }

        /// <summary>
        /// Defaults to EntryTextAlignment.Start. It is stored and notified like the other settings,
        /// and this class has no layout logic of its own for it.
        /// </summary>
        public EntryTextAlignment TextAlignment
        {
            get { return (EntryTextAlignment)GetValue(TextAlignmentProperty); }
            set
            {
                if (TextAlignment == value)
                    return;

                SetValue(TextAlignmentProperty, value);
                OnPropertyChanged(nameof(TextAlignment));
            }
        }

        /// <summary>
        ///     Remove all effects from the control localy, if true OnParentSet();
        /// </summary>
        public bool NoEffects
        {
            get { return (bool)GetValue(NoEffectsProperty); }
            set
            {
                if (NoEffects == value)
                    return;

                SetValue(NoEffectsProperty, value);
                OnPropertyChanged(nameof(NoEffects));
            }
        }

        /// <summary>
        ///     Selects the text on focus. 
        /// </summary>
        public bool SelectOnFocus
        {
            get { return (bool)GetValue(SelectOnFocusProperty); }
            set
            {
                if (SelectOnFocus == value)
                    return;

                SetValue(SelectOnFocusProperty, value);
                OnPropertyChanged(nameof(SelectOnFocus));
            }
        }

        #endregion

        /// <summary>
        ///     removes all effects set at the platform level
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            // When NoEffects is true, the keyboard is replaced with one created from
            // KeyboardFlags.None, which requests none of the capitalisation, spellcheck or
            // suggestion features. This runs on every parent change, including removal from a
            // parent.
            if (NoEffects)
                Keyboard = Keyboard.Create(KeyboardFlags.None);
        }
    }

}
