/*
 * Carries a numeric error code and message text for license sync.
 */
namespace SyteTra.Core.Models
{
    public class LicenseSyncError
    {
        public int errorCode { get; set; }
        public string errorMessage { get; set; }
    }
}
