/*
 * Declares async calls that set a user token and obtain a session token from a biometrics model.
 */
using System.Threading.Tasks;
using SyteTra.Core.Models;

namespace SyteTra.Core.Interfaces
{
    public interface IBiometricsService
    {
        Task<BiometricsModel> SetUserToken(BiometricsModel dto);

		Task<BiometricsResponse> GetSessionToken(BiometricsModel biometricModel);
	}
}
