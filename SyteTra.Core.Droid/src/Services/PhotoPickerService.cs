using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SyteTra.Core.Droid;
using PhoneState;

[assembly: Xamarin.Forms.Dependency(typeof(PhotoPickerService))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// Picks a photo from the phone's gallery (folder Pictures in its data folder): the newest one;
    /// null, as when the user backs out, when there is none.
    /// </summary>
    public class PhotoPickerService : IPhotoPickerService
    {
        public Task<Stream> GetImageStreamAsync()
        {
            var gallery = new DirectoryInfo(Path.Combine(Phone.DataFolder, "Pictures"));
            var newest = gallery.Exists ? gallery.GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault() : null;
            return Task.FromResult<Stream>(newest?.OpenRead());
        }
    }
}
