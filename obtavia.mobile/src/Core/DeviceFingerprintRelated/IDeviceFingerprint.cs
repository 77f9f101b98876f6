/*
 * Lets callers test whether biometrics are available and run a prompt without touching the plugin
 * directly.
 */
using Plugin.Fingerprint.Abstractions;

namespace obtavia.mobile.Core.DeviceFingerprintRelated;

/// <summary>
/// The device's biometric check.
/// </summary>
public interface IDeviceFingerprint
{
    Task<bool> IsAvailableAsync();
    Task<FingerprintAuthenticationResult> AuthenticateAsync(string title, string reason, string cancel, string fallback);
}
