/*
 * Lets the user pick a photo through a picker service from the app container, shows it in
 * SelectedImage and broadcasts it as a Base64 string under the "PhotoSelected" message. The picked
 * stream is read into a byte array once, so the displayed image and the message use the same
 * bytes.
 */
using System;
using Xamarin.Forms;
using SyteTra.Core.Services;
using System.IO;
using System.Threading.Tasks;


using Microsoft.Practices.Unity;
using SyteTra.Logging.Interfaces;
using SyteTra.Core.Interfaces;
using SyteTra.Core.Models;

namespace SyteTra.Core.Controls.Forms
{
    public partial class QuestionPhoto : ContentView
    {
        public QuestionPhoto()
        {
            InitializeComponent();
        }

        public async void SelectPhotoCommand(object sender, EventArgs e)
        {
            var log = CoreApp.Container.Resolve<ILogService>();
            log.LogDebug(nameof(GameCheckService) + "." + nameof(SelectPhotoCommand), "Clicked Select Photo");

            var imageStream = await GetImage();

            // A null stream ends the handler before any success log or message.
            if (imageStream == null)
                return;
            byte[] imgBytes = ReadStream(imageStream);
            // The factory makes a new MemoryStream over the bytes on each call, so the image can
            // be read more than once.
            SelectedImage.Source = ImageSource.FromStream(() => new MemoryStream(imgBytes));
            log.LogDebug(nameof(GameCheckService) + "." + nameof(SelectPhotoCommand), "Successfully Selected Photo");
           
            MessagingCenter.Send<QuestionPhoto, string>(this, "PhotoSelected", Convert.ToBase64String(imgBytes));
        }

        private async Task<Stream> GetImage() => await CoreApp.Container.Resolve<IPhotoPickerService>().GetImageStreamAsync();

        private byte[] ReadStream(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                // Copies in 16384-byte chunks until Read returns 0.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
