/*
 * Plain holder for an integer error code plus a title and message.
 */
namespace SyteTra.Core.Models.Forms
{
    public class FormError
    {
        public int ErrorCode { get; set; }
        public string ErrorTitle { get; set; }
        public string ErrorMessage { get; set; }
    }
}
