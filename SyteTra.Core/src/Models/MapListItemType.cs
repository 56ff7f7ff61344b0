/*
 * Names three kinds of map list item: text, phone and yes/no.
 */
namespace SyteTra.Core.Models
{
	public enum MapListItemType
	{
		Text,
		Phone,
		YesNo
	}
}
