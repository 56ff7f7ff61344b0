// The Android renderer of the core's CustomMap, as far as the core uses it: a tap on the shown map
// (Phone.TapMap) is handed to the core as its "SendPosition" message.
using PhoneState;
using SyteTra.Core.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SyteTra.Core.Droid.Renderers
{
    public class CustomMapRenderer : ICustomMapRenderer
    {
        static CustomMapRenderer _attached;

        /// <summary>Starts passing the phone's map taps on (once per process).</summary>
        public static void Attach()
        {
            if (_attached != null)
                return;
            _attached = new CustomMapRenderer();
            Phone.MapTapped += (latitude, longitude) => _attached.SendPosition(new Position(latitude, longitude));
        }

        public void SendPosition(Position pos)
        {
            MessagingCenter.Send<ICustomMapRenderer, Position>(this, "SendPosition", pos);
        }
    }
}
