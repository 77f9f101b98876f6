using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.ApiInputModels;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;
using obtavia.shared.MobileAppRelated.WebPageInputModels;
using obtavia.shared.Settings;

namespace obtavia.tests;

public class MobileUrlRegistryTests
{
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
        var area = Assert.IsType<WebViewPageInputModel>(sorted("my-claims/letters?id=7", EndpointType.WebApp));
        Assert.Equal("http://127.0.0.1:5080/my-claims/mobile?id=7", area.WebUri.ToString());
        Assert.IsType<PrivacyPolicyInputModel>(sorted("default/privacy-policy", EndpointType.KnownInternalUrl));
        Assert.IsType<DocumentExtensionDownload>(sorted("partials/document-extension-download/file?Id=1", EndpointType.ApiEndpoint));
        Assert.Null(sorted("reports/yearly", EndpointType.UnknownInternalUrl));
        Assert.Equal(EndpointType.ExternalUrl, registry.GetInputModel(new Uri("https://example.org/")).EndpointType);
    }

    object sorted(string relative, EndpointType expected)
    {
        var result = registry.GetInputModel(registry.GetAbsoluteUri(relative));
        Assert.Equal(expected, result.EndpointType);
        return result.InputModel;
    }
}
