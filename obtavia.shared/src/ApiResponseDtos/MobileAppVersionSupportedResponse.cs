/*
 * Oldest supported Android and iOS app versions, held as plain strings with no version parsing.
 */
namespace obtavia.shared.ApiResponseDtos
{
    public class MobileAppVersionSupportedResponse
    {
        public string OldestAndroidMobileVersionSupported { get; set; }
        public string OldestiOSMobileVersionSupported { get; set; }
    }
}
