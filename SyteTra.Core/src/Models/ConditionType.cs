/*
 * Lists comparison conditions; Newtonsoft serializes them as member names, not numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SyteTra.Core.Models
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum ConditionType
	{
		IsEqual,
		IsNotEqual,
		IsEmpty,
		IsNotEmpty,
		IsGreaterThan,
		IsLessThan
	}
}
