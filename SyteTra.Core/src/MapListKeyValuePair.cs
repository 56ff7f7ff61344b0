/*
 * Holds one bindable list entry: a title, a text value, a color and a command. Each setter returns
 * early when the new value equals the stored one. Otherwise it stores the value and raises
 * PropertyChanged, so bound views refresh only on real changes.
 */
namespace SyteTra.Core {
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Windows.Input;
	using Xamarin.Forms;

	public class MapListKeyValuePair : INotifyPropertyChanged {
		string title;
		public string Title {
			get { return title; }
			set {
				// Ordinal comparison, and null equals null, so setting an already null title
				// raises nothing.
				if (string.Equals(title, value)) {
					return;
				}

				title = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
			}
		}

		string data;
		public string Data {
			get { return data; }
			set {
				if (string.Equals(data, value)) {
					return;
				}

				data = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Data)));
			}
		}

		Color color;
		public Color Color {
			get { return color; }
			set {
				// Colors are compared by value, so assigning a color with the same components
				// raises no event.
				if (Color.Equals(color, value)) {
					return;
				}

				color = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Color)));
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

		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) {
			PropertyChangedEventHandler handler = PropertyChanged;
			// Reads the delegate once and raises nothing when no handler is attached.
			handler?.Invoke(this, eventArgs);
		}
	}
}
