using System.Reflection;
using Xamarin.Forms;

namespace SyteTra.Core.Extensions
{
    /// <summary>
    /// Turns an embedded image id such as "CyroRex.Resources.bg_basic" or
    /// "SyteTra.Core.Resources.icon_refresh" into an image. The id is used as it is when a resource
    /// has exactly that name (ids that already end in ".png"), otherwise ".png" is added. App
    /// images live in CoreApp.StateAssembly and shared images in this assembly; whichever holds
    /// the resource is used.
    /// </summary>
    public static class EmbeddedImage
    {
        public static ImageSource FromId(string id)
        {
            // Nothing to show for an empty id.
            if (string.IsNullOrEmpty(id))
                return null;

            var assemblies = new[] { CoreApp.StateAssembly, typeof(EmbeddedImage).GetTypeInfo().Assembly };

            foreach (var assembly in assemblies)
            {
                if (assembly == null)
                    continue;

                if (assembly.GetManifestResourceInfo(id) != null)
                    return ImageSource.FromResource(id, assembly);

                if (assembly.GetManifestResourceInfo(id + ".png") != null)
                    return ImageSource.FromResource(id + ".png", assembly);
            }

            // No assembly holds the image, so no image is shown.
            return null;
        }
    }
}
