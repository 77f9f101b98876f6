// Stand-in for Plugin.Fingerprint (not served here): the biometric prompt is answered by the device's user.
using Android.App;
using Plugin.Fingerprint.Abstractions;
using StandIn;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;
        public FingerprintAuthenticationResultStatus Status { get; set; }
        public string? ErrorMessage { get; set; }
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }
        public string Reason { get; }
        public string? CancelTitle { get; set; }
        public string? FallbackTitle { get; set; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        static Func<Activity>? activityResolver;

        public static IFingerprint Current { get; } = new DeviceFingerprint();

        public static void SetCurrentActivityResolver(Func<Activity> resolver) => activityResolver = resolver;

        sealed class DeviceFingerprint : IFingerprint
        {
            /// <summary>
            /// Always true in this stub; the real plugin checks for sensor hardware and enrolled
            /// biometrics.
            /// </summary>
            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(true);

            /// <summary>Shows the prompt over the current activity; the answer is ok, fail, cancel, fallback or toomany.</summary>
            public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config, CancellationToken cancellationToken = default)
            {
                if (activityResolver?.Invoke() is null)
                    throw new InvalidOperationException("No current activity: call CrossFingerprint.SetCurrentActivityResolver.");
                // The cancellationToken is ignored here, so cancelling does not close the prompt
                // as it does in the real plugin; any answer other than the five listed maps to
                // Failed.
                var answer = await DeviceHost.Ask("finger", config.Title, $"{config.Reason} [{config.CancelTitle} | {config.FallbackTitle}]", "ok", "fail", "cancel", "fallback", "toomany");
                return answer switch
                {
                    "ok" => new() { Status = FingerprintAuthenticationResultStatus.Succeeded },
                    "cancel" => new() { Status = FingerprintAuthenticationResultStatus.Canceled, ErrorMessage = config.CancelTitle },
                    "fallback" => new() { Status = FingerprintAuthenticationResultStatus.FallbackRequested, ErrorMessage = config.FallbackTitle },
                    "toomany" => new() { Status = FingerprintAuthenticationResultStatus.TooManyAttempts, ErrorMessage = "Too many attempts" },
                    _ => new() { Status = FingerprintAuthenticationResultStatus.Failed, ErrorMessage = "Not recognized" },
                };
            }
        }
    }
}
