namespace SyteTra.Core.Models.Forms
{
	/// <summary>
	/// Enumerated values for the form type.
	/// </summary>
	public enum FormType
	{
		/// <summary>
		/// Member order fixes the integer values; add new form types at the end.
		/// </summary>
		Basic,

		LicenseLookup,

		GameCheck
	}
}
