/*
 * Checks MobileUrlRegistry in both directions against a fixed base address. GetInputModel sorts an
 * absolute address into an endpoint type and an input model, and UriFor builds an address back
 * from a model. The sorted helper first turns a relative path into an absolute one with
 * GetAbsoluteUri, then asserts the endpoint type before returning the model, so each case is
 * written relative to the base.
 */
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.ApiInputModels;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;
using obtavia.shared.MobileAppRelated.WebPageInputModels;
using obtavia.shared.Settings;

namespace obtavia.tests;

public class MobileUrlRegistryTests
{
    /// <summary>
    /// The registry takes its base address only from this interface; every expected address below
    /// starts with it.
    /// </summary>
    class BaseUri : IBaseObtaViaUri
    {
        public Uri BaseObtaViaUriValue { get; } = new("http://127.0.0.1:5080/");
    }

    readonly MobileUrlRegistry registry = new(new BaseUri());

    [Fact]
    public void GetInputModel_sorts_each_kind_of_address_into_its_endpoint_type()
    {
        Assert.IsType<SavedIdCardsPageInputModel>(sorted("native/saved-id-cards", EndpointType.NativePage));
        Assert.IsType<MainPageInputModel>(sorted("default/login?ReturnUrl=x", EndpointType.NativePage));
        // A page inside an area is sent to the area's mobile home with its query kept:
        // letters?id=7 becomes my-claims/mobile?id=7.
        var area = Assert.IsType<WebViewPageInputModel>(sorted("my-claims/letters?id=7", EndpointType.WebApp));
        Assert.Equal("http://127.0.0.1:5080/my-claims/mobile?id=7", area.WebUri.ToString());
        Assert.IsType<PrivacyPolicyInputModel>(sorted("default/privacy-policy", EndpointType.KnownInternalUrl));
        Assert.IsType<DocumentExtensionDownload>(sorted("partials/document-extension-download/file?Id=1", EndpointType.ApiEndpoint));
        // An internal address with no entry yields UnknownInternalUrl and no model.
        Assert.Null(sorted("reports/yearly", EndpointType.UnknownInternalUrl));
        Assert.Equal(EndpointType.ExternalUrl, registry.GetInputModel(new Uri("https://example.org/")).EndpointType);
    }

    [Fact]
    public void UriFor_puts_the_model_s_own_simple_values_in_the_query_and_none_on_a_post()
    {
        var token = Guid.NewGuid();
        Assert.Equal($"http://127.0.0.1:5080/default/mobile/visit-full-website?Token={token}&Url=http%3A%2F%2Fexample.org%2Fa%3Fb%3D1",
            registry.UriFor(new VisitFullWebsiteRequestInputModel { Token = token, Url = "http://example.org/a?b=1" }).ToString());
        // Built for a POST, the same model gives the bare path with no query.
        Assert.Equal("http://127.0.0.1:5080/default/mobile/visit-full-website",
            registry.UriFor(new VisitFullWebsiteRequestInputModel { Token = token, Url = "x" }, HttpRequestType.Post).ToString());
        // The expected query holds only UserAccountId and Platform. The old token, set to a single
        // space, does not appear.
        Assert.Equal($"http://127.0.0.1:5080/api/mobile-push-notification-token-update_v2?UserAccountId={Guid.Empty}&Platform=Android",
            registry.UriFor(new PushNotificationTokenUpdate { Platform = "Android", PushNotificationOldToken = " " }).ToString());
        Assert.Equal("http://127.0.0.1:5080/default/login", registry.UriFor<MainPageInputModel>().ToString());
        // A model with no registered address makes UriFor throw KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => registry.UriFor(new AppAccess_v8()));
    }

    [Fact]
    public void GetInputModel_keeps_a_page_with_its_own_area_entry_and_matches_the_dashboard_only_exactly()
    {
        var deeper = registry.GetAbsoluteUri("my-claims/mobile/detail?id=7");
        // A deeper page under an area's mobile path is kept as it is, not cut back to the area's
        // home.
        Assert.Equal(deeper, Assert.IsType<WebViewPageInputModel>(sorted("my-claims/mobile/detail?id=7", EndpointType.WebApp)).WebUri);
        Assert.Equal(registry.GetAbsoluteUri("/"), Assert.IsType<WebViewPageInputModel>(sorted("", EndpointType.WebApp)).WebUri);
        Assert.Equal(registry.GetAbsoluteUri("support-case"), Assert.IsType<WebViewPageInputModel>(sorted("support-case", EndpointType.WebApp)).WebUri);
        // Matching the login address ignores letter case.
        Assert.IsType<MainPageInputModel>(sorted("DEFAULT/Login", EndpointType.NativePage));
        // A longer path under a known address is not matched to it.
        Assert.Null(sorted("default/privacy-policy/older", EndpointType.UnknownInternalUrl));
    }

    object sorted(string relative, EndpointType expected)
    {
        var result = registry.GetInputModel(registry.GetAbsoluteUri(relative));
        Assert.Equal(expected, result.EndpointType);
        return result.InputModel;
    }
}
