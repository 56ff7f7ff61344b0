using System.Collections.Generic;
using Plugin.PushNotification.Abstractions;
using Xamarin.Forms;

namespace SyteTra.Core.Services
{
	/// <summary>
	/// Every callback is left empty, so received, opened and failed notifications are all ignored.
	/// </summary>
	public class PushHandlerService : IPushNotificationHandler
	{
		public PushHandlerService ()
		{
		}

        public void OnError(string error)
        {
            
        }

        public void OnOpened(NotificationResponse response)
        {
            
        }

        public void OnReceived(IDictionary<string, object> parameters)
        {
            
        }
    }
}
