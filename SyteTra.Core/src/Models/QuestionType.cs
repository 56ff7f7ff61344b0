/*
 * Lists the input kinds a question can take, from dropdowns to photos. The JSON converter writes
 * each as its name string instead of a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SyteTra.Core.Models
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum QuestionType
	{
		Dropdown,
		Checkbox,
		Number,
		Text,
		YesNo,
		InfoOnly,
		SingleImage,
		County,
		LandType,
		WMA,
		State,
		Location,
		Address,
		License,
		Date,
		GPSCoordinates,
		Photo
	}
}
