/*
 * Passes the availability check and the biometric prompt to the fingerprint plugin's shared
 * instance, along with the prompt's title, reason and the cancel and fallback button texts.
 */
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

namespace obtavia.mobile.Core.DeviceFingerprintRelated;

/// <summary>
/// The biometric check through the fingerprint plugin.
/// </summary>
public class DeviceFingerprint : IDeviceFingerprint
{
    public Task<bool> IsAvailableAsync() => CrossFingerprint.Current.IsAvailableAsync();

    public Task<FingerprintAuthenticationResult> AuthenticateAsync(string title, string reason, string cancel, string fallback) =>
        CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration(title, reason)
        {
            CancelTitle = cancel,
            FallbackTitle = fallback
        });
}
