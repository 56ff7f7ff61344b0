/*
 * Declares forcing the screen into landscape or portrait orientation.
 */
namespace SyteTra.Core.Interfaces
{
	public interface IOrientationHandler
	{
		void ForceLandscape();

		void ForcePortrait();
    }
}
