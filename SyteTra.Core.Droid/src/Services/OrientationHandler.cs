/*
 * Sets the requested orientation of SyteTraMainActivity.Current. That activity's OnCreate must
 * have run first, because Current is null until then and either call would throw.
 */
using Android.Content.PM;
using SyteTra.Core.Droid;
using SyteTra.Core.Interfaces;

[assembly: Xamarin.Forms.Dependency(typeof(OrientationHandler))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// Turns the app's activity to landscape or portrait.
    /// </summary>
    public class OrientationHandler : IOrientationHandler
    {
        public void ForceLandscape() => SyteTraMainActivity.Current.RequestedOrientation = ScreenOrientation.Landscape;

        public void ForcePortrait() => SyteTraMainActivity.Current.RequestedOrientation = ScreenOrientation.Portrait;
    }
}
