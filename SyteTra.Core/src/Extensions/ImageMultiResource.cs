using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyteTra.Core.Extensions
{
    /// <summary>
    /// XAML markup extension for an embedded image:
    /// {ext:ImageMultiResource Source=SyteTra.Core.Resources.icon_refresh}. Source is the
    /// extension-less resource id; the lookup is EmbeddedImage.FromId.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageMultiResource : IMarkupExtension<ImageSource>
    {
        public string Source { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            return EmbeddedImage.FromId(Source);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
