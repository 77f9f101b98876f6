/*
 * Asks the portal's API for a one-use token, then opens the registry's visit URL, which carries
 * the token and the target URL, in the system browser. NavigateToWebsiteHome sends the home page's
 * URL down the same path.
 */
using obtavia.mobile.Core.HttpRelated;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.ApiInputModels;
using obtavia.shared.MobileAppRelated.WebPageInputModels;

namespace obtavia.mobile.Core.Navigation;

/// <summary>
/// Opens the full website in the browser, signed in through a one-use token.
/// </summary>
public class VisitFullWebsiteNavigator : IVisitFullWebsiteNavigator
{
    private readonly IHttpClient httpClient;
    private readonly IMobileUrlRegistry mobileUrlRegistry;

    public VisitFullWebsiteNavigator(IHttpClient httpClient, IMobileUrlRegistry mobileUrlRegistry)
    {
        this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        this.mobileUrlRegistry = mobileUrlRegistry ?? throw new ArgumentNullException(nameof(mobileUrlRegistry));
    }

    public Task NavigateToWebsiteHome() => NavigateTo(mobileUrlRegistry.UriFor(new FullWebsiteHomeInputModel()));

    public async Task NavigateTo(Uri uri)
    {
        var response = await httpClient.Get<VisitFullWebsiteTokenRequestResponse>(new VisitFullWebsiteTokenRequest());
        // An invalid token response ends the call quietly. Nothing opens and no error is raised
        // here.
        if (!response.IsValid())
            return;

        // The target is passed as a string inside the input model, and the registry builds the
        // final URL from it.
        var visitUri = mobileUrlRegistry.UriFor(new VisitFullWebsiteRequestInputModel { Token = response.ResponseDto!.Token, Url = uri.ToString() });
        await Browser.OpenAsync(visitUri, BrowserLaunchMode.SystemPreferred);
    }
}
