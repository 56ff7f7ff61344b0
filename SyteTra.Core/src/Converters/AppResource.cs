using Xamarin.Forms;

namespace SyteTra.Core.Converters
{
    /// <summary>
    /// Reads a value (here: colours) from the app resources in App.xaml.
    /// </summary>
    internal static class AppResource
    {
        /// <summary>
        /// A missing key gives the default colour rather than an exception inside a binding.
        /// </summary>
        public static object Get(string key)
        {
            object value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;

            return Color.Default;
        }
    }
}
