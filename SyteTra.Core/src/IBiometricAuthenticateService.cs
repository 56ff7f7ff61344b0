/*
 * Declares async biometric checks, an availability query, and a call naming the authentication
 * type.
 */
using System.Threading.Tasks;

namespace SyteTra.Core
{
    public interface IBiometricAuthenticateService
    {
        Task<bool> DoBiometricsAsync();

        string GetAuthenticationType();

        Task<bool> AuthenticateUserIDWithTouchID();

        bool fingerprintEnabled();

        Task<bool> isBiometricsAvailableAsync();
    }
}
