namespace SyteTra.Core.Enums
{
	/// <summary>
	/// The type of page to display.
	/// </summary>
	public enum SyteTraPageType
	{
		/// <summary>
		/// The home page.
		/// </summary>
		HomePage,

		/// <summary>
		/// A native SyteTra page.
		/// </summary>
		SyteTraPage,

		/// <summary>
		/// A webpage from the Internet.
		/// </summary>
		WebPage,

		/// <summary>
		/// A native map page.
		/// </summary>
		MapPage,

		/// <summary>
		/// A custom page.
		/// </summary>
		Custom,

		/// <summary>
		/// Add new members after this one; inserting earlier shifts the integer values of later
		/// members.
		/// </summary>
		OpenUri
	}
}
