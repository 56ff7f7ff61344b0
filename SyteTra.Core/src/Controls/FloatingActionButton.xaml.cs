/*
 * Floating action button built as a ContentView whose XAML content includes an element named
 * circleImage. It exposes Text, TextColor, NormalColor, FontSize and Command as bindable
 * properties so pages can set or bind them. The constructor makes circleImage bind against this
 * control, so the inner element reads these properties directly. Each setter returns early when
 * the value is unchanged; otherwise it stores the value and then raises PropertyChanged.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FloatingActionButton : ContentView
    {
        /// <summary>
        /// No default value is given, so Text stays null until assigned.
        /// </summary>
        public static readonly BindableProperty TextProperty =
           BindableProperty.Create(
              propertyName: "Text",
              returnType: typeof(string),
              declaringType: typeof(FloatingActionButton)
            );

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                // string.Equals treats two nulls as equal, so assigning null while Text is still
                // unset returns early and raises nothing.
                if (string.Equals(Text, value))
                {
                    return;
                }
                SetValue(TextProperty, value);
                OnPropertyChanged(nameof(Text));
            }
        }
        /// <summary>
        /// Defaults to white when no color is set.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
           BindableProperty.Create(
              propertyName: "TextColor",
              returnType: typeof(Color),
              declaringType: typeof(FloatingActionButton),
              defaultValue: Color.White
            );

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set
            {
                if (TextColor == value)
                {
                    return;
                }
                SetValue(TextColorProperty, value);
                OnPropertyChanged(nameof(TextColor));
            }
        }
        /// <summary>
        /// Defaults to white, the same default as TextColor.
        /// </summary>
        public static readonly BindableProperty NormalColorProperty =
           BindableProperty.Create(
              propertyName: "NormalColor",
              returnType: typeof(Color),
              declaringType: typeof(FloatingActionButton),
              defaultValue: Color.White
            ); 

        public Color NormalColor
        {
            get { return (Color)GetValue(NormalColorProperty); }

            set
            {
                if (NormalColor == value)
                {
                    return;
                }
                SetValue(NormalColorProperty, value);
                OnPropertyChanged(nameof(NormalColor));
            }
        }
        /// <summary>
        /// Typed as int with a default of 12, so fractional sizes cannot be stored.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
           BindableProperty.Create(
              propertyName: "FontSize",
              returnType: typeof(int),
              declaringType: typeof(FloatingActionButton),
              defaultValue: 12
            );
        public int FontSize
        {
            get { return (int)GetValue(FontSizeProperty); }
            set
            {
                if (FontSize == value)
                {
                    return;
                }
                SetValue(FontSizeProperty, value);
                OnPropertyChanged(nameof(FontSize));
            }
        }
        
        /// <summary>
        /// Uses nameof so the registered name always matches the CLR property below.
        /// </summary>
        public static BindableProperty CommandProperty =
BindableProperty.Create(
propertyName: nameof(Command),
returnType: typeof(ICommand),
declaringType: typeof(FloatingActionButton));

        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                // The static object Equals returns true for two nulls or equal instances, so
                // reassigning the same command raises no change notification.
                if (Equals(Command, value))
                {
                    return;
                }

                SetValue(CommandProperty, value);
                OnPropertyChanged(nameof(Command));
            }
        }

        public FloatingActionButton()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates circleImage; earlier it would be
            // null. Only circleImage gets this context, so the control's own BindingContext still
            // comes from its parent and outside bindings keep working.
            circleImage.BindingContext = this;
        }
    }
}
