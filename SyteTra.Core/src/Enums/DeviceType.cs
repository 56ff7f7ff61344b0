/*
 * Names the two mobile platforms the app distinguishes between.
 */
namespace SyteTra.Core.Enums
{
	public enum DeviceType
	{
		Android,
		iOS
	}
}
