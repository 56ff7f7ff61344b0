/*
 * Declares one async call returning a picked image as a stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace SyteTra.Core
{
	public interface IPhotoPickerService
	{
		Task<Stream> GetImageStreamAsync();
	}
}
