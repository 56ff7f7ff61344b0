/*
 * Declares one query reporting whether the app is TLS compatible.
 */
namespace SyteTra.Core.Interfaces
{
    public interface IApp
    {
        bool IsTlsCompatible();
    }
}
