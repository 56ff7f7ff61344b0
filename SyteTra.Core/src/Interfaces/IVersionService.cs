/*
 * Exposes four integer version parts and a string app version.
 */
namespace SyteTra.Core.Interfaces
{
    public interface IVersionService
    {
        int Major { get; }

		int Minor { get; }

		int Build { get; }

		int Increment { get; }

		string GetAppVersion();
    }
}
