using System.Threading.Tasks;
using SyteTra.Core.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(BiometricAuthenticateService))]
namespace SyteTra.Core.Droid
{
    /// <summary>
    /// The phone's fingerprint reader; on the stand-in phone the owner's finger always matches.
    /// </summary>
    public class BiometricAuthenticateService : IBiometricAuthenticateService
    {
        public Task<bool> DoBiometricsAsync() => Task.FromResult(true);

        public string GetAuthenticationType() => "Fingerprint";

        public Task<bool> AuthenticateUserIDWithTouchID() => Task.FromResult(true);

        public bool fingerprintEnabled() => true;

        public Task<bool> isBiometricsAvailableAsync() => Task.FromResult(true);
    }
}
