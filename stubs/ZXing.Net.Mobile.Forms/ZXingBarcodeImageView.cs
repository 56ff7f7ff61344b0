// Stand-in for ZXing.Net.Mobile.Forms ZXingBarcodeImageView (barcode image control): encodes BarcodeValue with
// ZXing.Net and shows it as a PNG drawn with SkiaSharp.
using System.IO;
using SkiaSharp;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Encoding happens right on the view, on each property change and when the parent is set,
    /// whereas the library's view encodes in a platform renderer.
    /// </summary>
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeValueProperty =
            BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), null,
                propertyChanged: Redraw);

        public static readonly BindableProperty BarcodeFormatProperty =
            BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView),
                BarcodeFormat.QR_CODE, propertyChanged: Redraw);

        public static readonly BindableProperty BarcodeOptionsProperty =
            BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView),
                null, propertyChanged: Redraw, defaultValueCreator: b => new EncodingOptions());

        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        static void Redraw(BindableObject bindable, object oldValue, object newValue) =>
            ((ZXingBarcodeImageView)bindable).Draw();

        // Options are often changed in place after the value is set; like a renderer created when the view
        // joins the page, draw again then.
        protected override void OnParentSet()
        {
            base.OnParentSet();
            Draw();
        }

        void Draw()
        {
            if (string.IsNullOrEmpty(BarcodeValue))
            {
                Source = null;
                return;
            }

            var writer = new BarcodeWriterPixelData { Format = BarcodeFormat, Options = BarcodeOptions };
            var pixels = writer.Write(BarcodeValue);
            var info = new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Unpremul);
            byte[] png;
            using (var image = SKImage.FromPixelCopy(info, pixels.Pixels))
            using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                png = data.ToArray();

            Source = ImageSource.FromStream(() => new MemoryStream(png));
        }
    }
}
