/*
 * Pairs a DTO name string with an untyped value for extra form data.
 */
namespace SyteTra.Core.Models.Forms
{
    public class AdditionalDataElement
    {
        public string DtoName { get; set; }
        public object Value { get; set; }
    }
}
