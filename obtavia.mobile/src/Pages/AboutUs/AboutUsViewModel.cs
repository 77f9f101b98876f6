/*
 * Backs the About Us page with four commands. They open a postal address in the device map app,
 * dial a phone number, or open the app-support or privacy-policy page in the system browser. Web
 * addresses come from the injected URL registry, built from empty input models as GET requests,
 * and each tap is logged before anything else happens.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using obtavia.mobile.Core.AsyncRelated.AsyncCommand;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.WebPageInputModels;
namespace obtavia.mobile.Pages.AboutUs
{
    public class AboutUsViewModel
    {
        private readonly ILogger<AboutUsViewModel> logger;
        private readonly IMobileUrlRegistry mobileUrlRegistry;
        public AboutUsViewModel(ILogger<AboutUsViewModel> logger, IMobileUrlRegistry mobileUrlRegistry)
        {
            // Both dependencies are required, and a null argument throws ArgumentNullException
            // before any command is created.
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.mobileUrlRegistry = mobileUrlRegistry ?? throw new ArgumentNullException(nameof(mobileUrlRegistry));

            // The commands are assigned in the constructor, so they exist by the time the page
            // binds to them.
            LaunchMapCommand = new AsyncCommand<string>(launchMap);
            CallTelephoneCommand = new Command<string>(callTelephone);
            TapAppSupportCommand = new AsyncCommand(onTapAppSupportCommand);
            TapPrivacyPolicyCommand = new AsyncCommand(onTapPrivacyPolicyCommand);
        }
        #region launch map
        public AsyncCommand<string> LaunchMapCommand { get; set; }
        private async Task launchMap(string address)
        {
            // The parameter is expected as "street|city|state|postal", e.g. "1 Main
            // St|Springfield|IL|62701" becomes Thoroughfare "1 Main St", Locality "Springfield",
            // AdminArea "IL" and PostalCode "62701". Fewer than four parts throws
            // IndexOutOfRangeException here, outside the try block below.
            string[] addressParts = address.Split('|');
            logger.LogInformation("About Us / Map button clicked for " + addressParts[0]);
            Placemark placemark = new Placemark
            {
                CountryName = "United States",
                Thoroughfare = addressParts[0],
                Locality = addressParts[1],
                AdminArea = addressParts[2],
                PostalCode = addressParts[3]
            };

            // Any failure to launch the map is caught and logged here; nothing is shown to the user.
            try
            {
                await Map.Default.OpenAsync(placemark, new MapLaunchOptions { Name = "Contoso Plan Partners Ltd" });
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Exception when trying to open the map.");
            }
        }
        #endregion
        #region call telephone
        public Command<string> CallTelephoneCommand { get; set; }
        private void callTelephone(string phoneNumber)
        {
            logger.LogInformation("About Us / Call telephone button clicked " + phoneNumber);
            IPhoneDialer phoneDialler = PhoneDialer.Default;
            // On devices without a dialer the tap does nothing beyond the log entry.
            if (phoneDialler.IsSupported)
            {
                phoneDialler.Open(phoneNumber);
            }
        }
        #endregion
        #region app support
        public AsyncCommand TapAppSupportCommand { get; set; }
        private async Task onTapAppSupportCommand()
        {
            logger.LogInformation("About Us / App Support button clicked");
            FullWebsiteHomeInputModel fullWebsiteHomeInputModel = new();
            // The registry builds the support page address from the model and the GET request
            // type.
            Uri fullUrl = mobileUrlRegistry.UriFor(fullWebsiteHomeInputModel, HttpRequestType.Get);
            // SystemPreferred uses the platform's in-app browser where available. Unlike the map
            // launch, exceptions here are not caught.
            await Browser.OpenAsync(fullUrl, BrowserLaunchMode.SystemPreferred);
        }
        #endregion
        #region privacy policy
        public AsyncCommand TapPrivacyPolicyCommand { get; set; }
        private async Task onTapPrivacyPolicyCommand()
        {
            logger.LogInformation("About Us / Privacy Policy button clicked");
            PrivacyPolicyInputModel privacyPolicyInputModel = new();
            // Same flow as app support, and only the input model differs.
            Uri fullUrl = mobileUrlRegistry.UriFor(privacyPolicyInputModel, HttpRequestType.Get);
            await Browser.OpenAsync(fullUrl, BrowserLaunchMode.SystemPreferred);
        }
        #endregion
    }
}
