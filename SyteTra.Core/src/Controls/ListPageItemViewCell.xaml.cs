/*
 * Renders one list row whose look is driven by bindable properties: text colour, alignment and
 * font settings go to theText, background colour, outline, corner radius and margin go to
 * theBackground, and separator colour goes to theSeparator. Each setter ignores an unchanged
 * value, stores the new one with SetValue and raises OnPropertyChanged, whose switch copies that
 * single value onto the matching child. SetProperties copies a group of values in one pass, first
 * in the constructor once InitializeComponent has created the children, and again whenever the
 * binding context changes.
 */
using Forms9Patch;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SyteTra.Core.ViewModels;
using SyteTra.Core.Converters;

namespace SyteTra.Core.Controls
{
    /// <summary>
    /// The view for ListPageItems on the default ListPageView
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListPageItemViewCell : ViewCell
    {
        #region Constructors

        public ListPageItemViewCell()
        {
            InitializeComponent();
            // InitializeComponent must run first because it creates theText, theBackground and
            // theSeparator; called earlier, SetProperties would write to null fields and throw.
            SetProperties();
        }
        #endregion

        #region Properties

        /// <summary>
        /// A six-digit hex gives an opaque colour with red, green and blue each 0x80, so text
        /// defaults to mid grey; TwoWay makes bindings on this property push changes back to their
        /// source unless a binding picks another mode.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(
                "TextColor",
                typeof(Color),
                typeof(ListPageItemViewCell),
                Color.FromHex("#808080"),
                BindingMode.TwoWay);

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set
            {
                // An equal value returns here, so neither SetValue nor the child update runs;
                // Color equality needs every channel to match.
                if (TextColor == value)
                    return;

                SetValue(TextColorProperty, value);
                // This calls the overridden OnPropertyChanged below, whose switch copies the value
                // to theText; a change made through SetValue by a binding or style skips this
                // setter and reaches that switch through BindableObject instead.
                OnPropertyChanged("TextColor");
            }
        }

        /// <summary>
        /// With eight digits FromHex reads ARGB: alpha 0xDD = 221, about 221/255 ≈ 0.87 opacity
        /// over full white, so the row background is slightly see-through.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(
                "BackgroundColor",
                typeof(Color),
                typeof(ListPageItemViewCell),
                Color.FromHex("#DDFFFFFF"),
                BindingMode.TwoWay);

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set
            {
                if (BackgroundColor == value)
                    return;

                SetValue(BackgroundColorProperty, value);
                OnPropertyChanged("BackgroundColor");
            }
        }

        /// <summary>
        /// A transparent default means no visible separator line until a colour is set.
        /// </summary>
        public static readonly BindableProperty SeparatorColorProperty =
            BindableProperty.Create(
                "SeparatorColor",
                typeof(Color),
                typeof(ListPageItemViewCell),
                Color.Transparent,
                BindingMode.TwoWay);

        public Color SeparatorColor
        {
            get { return (Color)GetValue(SeparatorColorProperty); }
            set
            {
                if (SeparatorColor == value)
                    return;

                SetValue(SeparatorColorProperty, value);
                OnPropertyChanged("SeparatorColor");
            }
        }

        /// <summary>
        /// Transparent together with the zero OutlineWidth default leaves the background with no
        /// visible outline.
        /// </summary>
        public static readonly BindableProperty OutlineColorProperty =
            BindableProperty.Create(
                "OutlineColor",
                typeof(Color),
                typeof(ListPageItemViewCell),
                Color.Transparent,
                BindingMode.TwoWay);

        public Color OutlineColor
        {
            get { return (Color)GetValue(OutlineColorProperty); }
            set
            {
                if (OutlineColor == value)
                    return;

                SetValue(OutlineColorProperty, value);
                OnPropertyChanged("OutlineColor");
            }
        }

        /// <summary>
        /// The default is written 0.0 so that it is a double; BindableProperty.Create throws if the
        /// default's type differs from the declared return type.
        /// </summary>
        public static readonly BindableProperty OutlineWidthProperty =
            BindableProperty.Create(
                "OutlineWidth",
                typeof(double),
                typeof(ListPageItemViewCell),
                0.0,
                BindingMode.TwoWay);

        public double OutlineWidth
        {
            get { return (double)GetValue(OutlineWidthProperty); }
            set
            {
                // Double equality is exact, and NaN is never equal to itself, so assigning NaN
                // repeatedly never takes this early return.
                if (OutlineWidth == value)
                    return;

                SetValue(OutlineWidthProperty, value);
                OnPropertyChanged("OutlineWidth");
            }
        }

        /// <summary>
        /// The cast is required because the property is declared float; a bare 0.0 is a double and
        /// would fail the type check in Create.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(
                "CornerRadius",
                typeof(float),
                typeof(ListPageItemViewCell),
                (float)0.0,
                BindingMode.TwoWay);

        public float CornerRadius
        {
            get { return (float)GetValue(CornerRadiusProperty); }
            set
            {
                if (CornerRadius == value)
                    return;

                SetValue(CornerRadiusProperty, value);
                OnPropertyChanged("CornerRadius");
            }
        }

        public static readonly BindableProperty ShowDisclosureIconProperty =
            BindableProperty.Create(
                "ShowDisclosureIcon",
                typeof(bool),
                typeof(ListPageItemViewCell),
                true,
                BindingMode.TwoWay);

        public bool ShowDisclosureIcon
        {
            get { return (bool)GetValue(ShowDisclosureIconProperty); }
            set
            {
                if (ShowDisclosureIcon == value)
                    return;

                SetValue(ShowDisclosureIconProperty, value);
                OnPropertyChanged("ShowDisclosureIcon");
            }
        }

        public static readonly BindableProperty DisclosureColorProperty =
            BindableProperty.Create(
                "DisclosureColor",
                typeof(Color),
                typeof(ListPageItemViewCell),
                Color.Transparent,
                BindingMode.TwoWay);

        public Color DisclosureColor
        {
            get { return (Color)GetValue(DisclosureColorProperty); }
            set
            {
                if (DisclosureColor == value)
                    return;

                SetValue(DisclosureColorProperty, value);
                OnPropertyChanged("DisclosureColor");
            }
        }

        /// <summary>
        /// Thickness(0) is zero on all four sides; the switch applies a changed value to
        /// theBackground, not to the cell.
        /// </summary>
        public static readonly BindableProperty MarginProperty =
            BindableProperty.Create(
                "Margin",
                typeof(Thickness),
                typeof(ListPageItemViewCell),
                new Thickness(0),
                BindingMode.TwoWay);

        public Thickness Margin
        {
            get { return (Thickness)GetValue(MarginProperty); }
            set
            {
                if (Margin == value)
                    return;

                SetValue(MarginProperty, value);
                OnPropertyChanged("Margin");
            }
        }

        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(
                "HorizontalTextAlignment",
                typeof(TextAlignment),
                typeof(ListPageItemViewCell),
                TextAlignment.Start,
                BindingMode.TwoWay);

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set
            {
                if (HorizontalTextAlignment == value)
                    return;

                SetValue(HorizontalTextAlignmentProperty, value);
                OnPropertyChanged("HorizontalTextAlignment");
            }
        }

        /// <summary>
        /// 20.0 rather than 20 keeps the default a double, matching the declared type.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(
                "FontSize",
                typeof(double),
                typeof(ListPageItemViewCell),
                20.0,
                BindingMode.TwoWay);

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set
            {
                if (FontSize == value)
                    return;

                SetValue(FontSizeProperty, value);
                OnPropertyChanged("FontSize");
            }
        }

        public static readonly BindableProperty FontAttributesProperty =
            BindableProperty.Create(
                "FontAttributes",
                typeof(FontAttributes),
                typeof(ListPageItemViewCell),
                FontAttributes.None,
                BindingMode.TwoWay);

        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set
            {
                if (FontAttributes == value)
                    return;

                SetValue(FontAttributesProperty, value);
                OnPropertyChanged("FontAttributes");
            }
        }

        /// <summary>
        /// String == compares contents, so assigning a different instance holding the same text
        /// returns early.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(
                "FontFamily",
                typeof(string),
                typeof(ListPageItemViewCell),
                "",
                BindingMode.TwoWay);

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set
            {
                if (FontFamily == value)
                    return;

                SetValue(FontFamilyProperty, value);
                OnPropertyChanged("FontFamily");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Pushes one changed property onto the child element that displays it, keyed by the name
        /// passed in by the setters or by BindableObject.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            // The base call raises PropertyChanged for listeners before the child element is
            // updated.
            base.OnPropertyChanged(propertyName);

            // A null name, or one belonging to the base cell, matches no case and does nothing;
            // each case reads the current property value rather than an argument, so a second call
            // for the same name only rewrites the same value.
            switch (propertyName)
            {
                case "TextColor":
                    theText.TextColor = TextColor;
                    break;
                case "HorizontalTextAlignment":
                    theText.HorizontalTextAlignment = HorizontalTextAlignment;
                    break;
                case "BackgroundColor":
                    theBackground.BackgroundColor = BackgroundColor;
                    break;
                case "SeparatorColor":
                    theSeparator.Color = SeparatorColor;
                    break;
                case "OutlineColor":
                    theBackground.OutlineColor = OutlineColor;
                    break;
                case "OutlineWidth":
                    theBackground.OutlineWidth = OutlineWidth;
                    break;
                case "CornerRadius":
                    theBackground.CornerRadius = CornerRadius;
                    break;
                case "ShowDisclosureIcon":
                    break;
                case "DisclosureColor":
                    break;
                case "Margin":
                    theBackground.Margin = Margin;
                    break;
                case "FontSize":
                    theText.FontSize = FontSize;
                    break;
                case "FontAttributes":
                    theText.FontAttributes = FontAttributes;
                    break;
            }
        }

        /// <summary>
        /// Reapplies the stored values whenever the cell receives a new binding context.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Runs after the base call so that the new context is in place before the children are
            // written.
            SetProperties();
        }

        /// <summary>
        /// Writes current values without any equality check, so it also applies defaults that were
        /// never passed through a setter; the setter path fires only on a change, so without this
        /// the children would keep their XAML values until a property changed.
        /// </summary>
        private void SetProperties()
        {
            theText.TextColor = TextColor;
            theBackground.BackgroundColor = BackgroundColor;
            theSeparator.Color = SeparatorColor;
            theBackground.OutlineColor = OutlineColor;
            theBackground.OutlineWidth = OutlineWidth;
            theBackground.CornerRadius = CornerRadius;
            // FontFamily reaches theText only through this method.
            theText.FontFamily = FontFamily;
        }
        #endregion
    }
}
