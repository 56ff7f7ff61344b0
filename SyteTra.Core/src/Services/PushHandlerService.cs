using System.Collections.Generic;
using Plugin.PushNotification.Abstractions;
using Xamarin.Forms;

namespace SyteTra.Core.Services
{
	/// <summary>
	/// An opened notification is handed to NotificationReceivedEvent; received and failed ones are ignored.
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
            CoreApp.PublishNotificationEvent(response.Data);
        }

        public void OnReceived(IDictionary<string, object> parameters)
        {
            
        }
    }
}
