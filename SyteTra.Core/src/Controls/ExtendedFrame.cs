/*
 * A Frame that adds a bindable fill colour and outline width, both raising PropertyChanged when
 * set to a new value. Each instance starts transparent with corners rounded to 15.
 */
using Xamarin.Forms;

namespace SyteTra.Core.Controls
{
	public class ExtendedFrame : Frame
	{
		public static readonly BindableProperty FillColorProperty =
			BindableProperty.Create<ExtendedFrame, Color> (p => p.FillColor, Color.Transparent);

		public static readonly BindableProperty OutlineWidthProperty =
			BindableProperty.Create<ExtendedFrame, double> (p => p.OutlineWidth, 1.0);

		public Color FillColor {
			get => (Color)GetValue (FillColorProperty);
			set {
				// Returning on an equal value skips both the store and the change notification.
				if (FillColor == value) {
					return;
				}

				SetValue (FillColorProperty, value);
				OnPropertyChanged ();
			}
		}

		public double OutlineWidth {
			get => (double)GetValue (OutlineWidthProperty);
			set {
				if (OutlineWidth == value) {
					return;
				}

				SetValue (OutlineWidthProperty, value);
				OnPropertyChanged ();
			}
		}

		public ExtendedFrame ()
		{
			FillColor = Color.Transparent;
			CornerRadius = 15;
		}
	}

}
