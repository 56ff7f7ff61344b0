/*
 * Declares turning a customer ID into a QR code string.
 */
namespace SyteTra.Core.Interfaces
{
    public interface IBarcodeService
    {
 		string GenerateQRCode( string customerID );
	}
}
