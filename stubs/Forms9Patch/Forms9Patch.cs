// Stand-in for Forms9Patch (extra Xamarin.Forms controls and services): a Label with Lines and
// MinFontSize, the keyboard shown/hidden events, and images loaded from embedded resources by id.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Forms9Patch
{
    public class Label : Xamarin.Forms.Label
    {
        // Lines above zero caps the label at that many lines; zero or less leaves it unlimited.
        public static readonly Xamarin.Forms.BindableProperty LinesProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(Lines), typeof(int), typeof(Label), 0,
                propertyChanged: (b, o, n) => ((Label)b).MaxLines = (int)n > 0 ? (int)n : -1);

        public static readonly Xamarin.Forms.BindableProperty MinFontSizeProperty =
            Xamarin.Forms.BindableProperty.Create(nameof(MinFontSize), typeof(double), typeof(Label), -1.0);

        public int Lines
        {
            get => (int)GetValue(LinesProperty);
            set => SetValue(LinesProperty, value);
        }

        public double MinFontSize
        {
            get => (double)GetValue(MinFontSizeProperty);
            set => SetValue(MinFontSizeProperty, value);
        }
    }

    // Follows the stand-in phone's soft keyboard (Phone.KeyboardVisible).
    public static class KeyboardService
    {
        static KeyboardService()
        {
            PhoneState.Phone.KeyboardChanged += (sender, e) =>
                (PhoneState.Phone.KeyboardVisible ? Shown : Hidden)?.Invoke(null, EventArgs.Empty);
        }

        public static event EventHandler Shown;
        public static event EventHandler Hidden;
    }

    public static class ImageSource
    {
        // The id has no extension: the first embedded resource named id + ".<ext>" is used, looked up
        // in the calling assembly first, then in every other loaded assembly. Null when none matches.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Xamarin.Forms.ImageSource FromMultiResource(string id)
        {
            var caller = Assembly.GetCallingAssembly();
            var assemblies = new[] { caller }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a != caller && !a.IsDynamic));
            foreach (var assembly in assemblies)
            {
                var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.StartsWith(id + ".", StringComparison.Ordinal));
                if (name != null)
                    return Xamarin.Forms.ImageSource.FromResource(name, assembly);
            }
            return null;
        }
    }
}
