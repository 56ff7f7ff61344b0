namespace SyteTra.Core.Interfaces
{
	/// <summary>
	/// A single synchronous lookup; the address comes back as a string.
	/// </summary>
	public interface IIPService
	{
		/// <summary>
		/// Gets the IP address of the current device.
		/// </summary>
		/// <returns>The IP address.</returns>
		string GetIPAddress();
	}
}
