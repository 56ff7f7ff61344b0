using System.ComponentModel;
using System.Windows.Input;
using Newtonsoft.Json.Linq;

namespace SyteTra.Core.Interfaces {
	/// <summary>
	/// Every member is settable, and implementers raise PropertyChanged so bound views pick up
	/// changes.
	/// </summary>
	public interface IMapPinViewModel : INotifyPropertyChanged {
		string Title { get; set; }
		string Description { get; set; }
		double Latitude { get; set; }
		double Longitude { get; set; }
		string Link { get; set; }
		JToken JsonData { get; set; }
		ICommand Command { get; set; }
	}
}
