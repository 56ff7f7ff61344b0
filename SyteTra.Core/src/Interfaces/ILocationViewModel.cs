using System.ComponentModel;

namespace SyteTra.Core.Interfaces
{
	/// <summary>
	/// Only Id and Title have setters; description, coordinates, command and link are read-only
	/// here, unlike IMapPinViewModel.
	/// </summary>
	public interface ILocationViewModel
	{
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		int Id { get; set; }

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		string Title { get; set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		string Description { get; }

		/// <summary>
		/// Gets the latitude.
		/// </summary>
		/// <value>The latitude.</value>
		double Latitude { get; }

		/// <summary>
		/// Gets the longitude.
		/// </summary>
		/// <value>The longitude.</value>
		double Longitude { get; }

		/// <summary>
		/// Gets the command.
		/// </summary>
		/// <value>The command.</value>
		System.Windows.Input.ICommand Command { get; }

		/// <summary>
		/// Gets the link.
		/// </summary>
		/// <value>The link.</value>
		string Link { get; }
		
    }
}
