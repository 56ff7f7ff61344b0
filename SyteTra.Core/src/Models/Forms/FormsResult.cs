/*
 * Plain holder for a confirmation number, an error code and an error message.
 */
namespace SyteTra.Core.Models.Forms
{
    public class FormsResult
    {
        public string ConfirmationNumber { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
