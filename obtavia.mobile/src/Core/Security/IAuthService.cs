/*
 * Logs in with an auth token, a biometrics flag and a push command string, and returns a bool.
 */
namespace obtavia.mobile.Core.Security;

public interface IAuthService
{
    Task<bool> LoginWithToken(string authToken, bool biometricsEnabled, string pushNotificationCommandString);
}
