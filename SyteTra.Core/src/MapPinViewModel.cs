/*
 * Holds the display text, coordinates, link, JSON payload and command of one map pin, as
 * IMapPinViewModel requires. Every setter returns early when the new value equals the stored one.
 * Otherwise it stores the value and raises PropertyChanged with that property's name, so bindings
 * see only actual changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SyteTra.Core.Interfaces;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace SyteTra.Core {
	public class MapPinViewModel : IMapPinViewModel {
		string title;

		public string Title {
			get { return title; }
			set {
				if (string.Equals(title, value)) {
					return;
				}

				title = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
			}
		}

		string description;

		public string Description {
			get { return description; }
			set {
				if (string.Equals(description, value)) {
					return;
				}

				description = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Description)));
			}
		}

		double latitude;

		public double Latitude {
			get { return latitude; }
			set {
				// This uses ==, so setting NaN again still raises the event every time, because
				// NaN never equals itself. A 0.0 replacing -0.0 is ignored and the stored sign
				// stays.
				if (latitude == value) {
					return;
				}

				latitude = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Latitude)));
			}
		}

		double longitude;

		public double Longitude {
			get { return longitude; }
			set {
				// The same == rules apply as for latitude: NaN always counts as a change, and
				// zeros of either sign count as equal.
				if (longitude == value) {
					return;
				}

				longitude = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Longitude)));
			}
		}

		string link;

		public string Link {
			get { return link; }
			set {
				if (string.Equals(link, value)) {
					return;
				}

				link = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Link)));
			}
		}

		JToken jsonData;

		public JToken JsonData {
			get { return jsonData; }
			set {
				// object.Equals decides whether a new token is unchanged; the tokens are not
				// compared with JToken.DeepEquals.
				if (Equals(jsonData, value)) {
					return;
				}

				jsonData = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(JsonData)));
			}
		}

		ICommand command;
		public ICommand Command {
			get { return command; }
			set {
				if (Equals(command, value)) {
					return;
				}

				command = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Command)));
			}
		}

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Reads the delegate once and raises nothing when no handler is attached.
		/// </summary>
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) {
			PropertyChangedEventHandler handler = PropertyChanged;
			handler?.Invoke(this, eventArgs);
		}
	}
}
