/*
 * Carries an error code and an error message as two plain settable strings, with no change
 * notification.
 */
namespace SyteTra.Core.Models
{
  public class BaseLicenseObject
  {
    public string errorCode { get; set; }

    public string errorMessage { get; set; }
  }
}
