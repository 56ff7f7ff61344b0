/*
 * Carries a submission's outcome: customer ID, confirmation number, and an error code with its
 * message.
 */
namespace SyteTra.Core
{
    public class GameCheckResult
    {
        public int CustomerID { get; set; }
        public string ConfirmationNumber { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
