using System.ComponentModel;
using System.Windows.Input;
using Newtonsoft.Json.Linq;

namespace SyteTra.Core.Interfaces {
	/// <summary>
	/// Every member is settable, and implementers raise PropertyChanged so bound views pick up
	/// changes. JsonData holds a Newtonsoft JToken, so an object, array or plain
	/// value can be attached.
	/// </summary>
	public interface IMapPinViewModel : INotifyPropertyChanged {
		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		string Title { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		string Description { get; set; }

		/// <summary>
		/// Gets or sets the latitude.
		/// </summary>
		/// <value>The latitude.</value>
		double Latitude { get; set; }

		/// <summary>
		/// Gets or sets the longitude.
		/// </summary>
		/// <value>The longitude.</value>
		double Longitude { get; set; }

		/// <summary>
		/// Gets or sets the link.
		/// </summary>
		/// <value>The link.</value>
		string Link { get; set; }

		/// <summary>
		/// Gets or sets the JSON data.
		/// </summary>
		/// <value>The JSON data.</value>
		JToken JsonData { get; set; }

		/// <summary>
		/// Gets or sets the command.
		/// </summary>
		/// <value>The command.</value>
		ICommand Command { get; set; }
	}
}
