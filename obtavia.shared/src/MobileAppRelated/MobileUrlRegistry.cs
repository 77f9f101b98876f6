/*
 * Maps request and page model types to absolute URLs on the configured site, and maps URLs back to
 * a model instance and an endpoint kind. The constructor fills five type-to-URI tables from the
 * base URI. UriFor looks a model's type up in those tables and, for GET, appends the model's
 * simple properties as a query string. GetInputModel normalises an incoming URL and tries native
 * pages, web-app areas, exact known pages and API endpoints in that order, then falls back to
 * internal or external. find and findExact do the matching and return new, empty model instances.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Collections.Concurrent;
using System.Collections.Generic;
using obtavia.shared.Settings;
using obtavia.shared.MobileAppRelated.ApiInputModels;
using obtavia.shared.MobileAppRelated.WebPageInputModels;
using obtavia.shared.MobileAppRelated.WebAppInputModels;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;

namespace obtavia.shared.MobileAppRelated
{
    public class MobileUrlRegistry : IMobileUrlRegistry
    {
        /// <summary>
        /// Resolved against the base URI, "/" gives the host root, not the base's path. It also
        /// serves as the area for a web-app URL that has no first segment.
        /// </summary>
        public static string RootUrl = "/";

        private readonly IBaseObtaViaUri baseObtaViaUri;

        /// <summary>
        /// Each table maps a model type to one absolute URI. No type appears in two tables, so
        /// UriFor's lookup order never has to choose between entries.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Uri> apiUris;
        private readonly ConcurrentDictionary<Type, Uri> nativePageUris;
        private readonly ConcurrentDictionary<Type, Uri> webMobileAppUris;
        private readonly ConcurrentDictionary<Type, Uri> webPageUris;
        /// <summary>
        /// Filled from webMobileAppUris: each web-app type maps to the area URL built from its
        /// first path segment, so any URL in that area resolves to that type.
        /// </summary>
        private readonly ConcurrentDictionary<Type, Uri> webAppBaseUris;

        public MobileUrlRegistry(IBaseObtaViaUri baseObtaViaUri)
        {
            // Must be assigned before the tables below, because GetAbsoluteUri reads this field; a
            // null argument throws here.
            this.baseObtaViaUri = baseObtaViaUri ?? throw new ArgumentNullException(nameof(baseObtaViaUri));

            this.apiUris = new ConcurrentDictionary<Type, Uri>
            {
                [typeof(SignIn_v6)] = GetAbsoluteUri("default/login/mobile/login_v6"),
                [typeof(Logout)] = GetAbsoluteUri("default/mobile/logout_v2"),
                [typeof(IdCardApplicationDocumentIds)] = GetAbsoluteUri("account-manager/mobile/id-card_v2"),
                [typeof(DocumentExtensionDownload)] = GetAbsoluteUri("partials/document-extension-download/file"),
                [typeof(AppAccess_v9)] = GetAbsoluteUri("account-manager/mobile/app-access_v9"),
                [typeof(DashboardInfoInputModel)] = GetAbsoluteUri("company-website/home/mobile/get-dashboard-information_v2"),
                [typeof(PushNotificationTokenUpdate)] = GetAbsoluteUri("api/mobile-push-notification-token-update_v2"),
                [typeof(MobileAppVersionSupported)] = GetAbsoluteUri("api/mobile-app-version-supported_v2"),
                [typeof(PushNotificationTokenAddNew)] = GetAbsoluteUri("account-manager/mobile/mobile-push-notification-token-add-new_v2"),
                [typeof(DashboardLinks)] = GetAbsoluteUri("account-manager/mobile/dashboard-links_v2"),
                [typeof(VisitFullWebsiteTokenRequest)] = GetAbsoluteUri("default/mobile/visit-full-website_v2"),
                [typeof(MyMessagesData)] = GetAbsoluteUri("my-messages/mobile/my-messages-data")
            };

            // default/login is also in webPageUris. GetInputModel checks this table first, so that
            // URL resolves to MainPageInputModel as a NativePage.
            this.nativePageUris = new ConcurrentDictionary<Type, Uri>
            {
                [typeof(SavedIdCardsPageInputModel)] = GetAbsoluteUri("native/saved-id-cards"),
                [typeof(MainPageInputModel)] = GetAbsoluteUri("default/login")
            };

            this.webMobileAppUris = new ConcurrentDictionary<Type, Uri>
            {
                [typeof(MyDashboardInputModel)] = GetAbsoluteUri(RootUrl),
                [typeof(MyAccountHomeInputModel)] = GetAbsoluteUri("account-manager/mobile"),
                [typeof(MyMessagesHomeInputModel)] = GetAbsoluteUri("my-messages/mobile"),
                [typeof(ContactUsInputModel)] = GetAbsoluteUri("support-case/mobile"),
                [typeof(MyBenefitsHomeInputModel)] = GetAbsoluteUri("my-benefits/mobile"),
                [typeof(MyClaimsHomeInputModel)] = GetAbsoluteUri("my-claims/mobile"),
                [typeof(MyWorkHistoryHomeInputModel)] = GetAbsoluteUri("my-work-history/mobile"),
                [typeof(MyAccountBalancesHomeInputModel)] = GetAbsoluteUri("my-account-balances"),
                [typeof(PriceTransparencyInputModel)] = GetAbsoluteUri("price-transparency"),
                [typeof(MyRetirementHomeInputModel)] = GetAbsoluteUri("my-retirement/mobile"),
                [typeof(SupportCaseInputModel)] = GetAbsoluteUri("support-case")
            };

            // FullWebsiteHomeInputModel maps to the base URI itself, not to a path under it.
            this.webPageUris = new ConcurrentDictionary<Type, Uri>
            {
                [typeof(WebLoginInputModel)] = GetAbsoluteUri("default/login"),
                [typeof(ForgotPasswordInputModel)] = GetAbsoluteUri("default/forgot-password"),
                [typeof(ForgotEmailAddressInputModel)] = GetAbsoluteUri("register-or-recover-account"),
                [typeof(FullWebsiteHomeInputModel)] = this.baseObtaViaUri.BaseObtaViaUriValue,
                [typeof(PrivacyPolicyInputModel)] = GetAbsoluteUri("default/privacy-policy"),
                [typeof(VisitFullWebsiteRequestInputModel)] = GetAbsoluteUri("default/mobile/visit-full-website")
            };

            this.webAppBaseUris = new ConcurrentDictionary<Type, Uri>();
            foreach (var item in this.webMobileAppUris
                .ToDictionary(pair => pair.Key, pair => pair.Value.Segments.Length > 1 ? pair.Value.Segments[1] : RootUrl)
                .ToDictionary(pair => pair.Key, pair => GetAbsoluteUri(pair.Value)))
            {
                this.webAppBaseUris[item.Key] = item.Value;
            }
        }

        public Uri UriFor(object inputModel, HttpRequestType httpRequestType = HttpRequestType.Get)
        {
            // A null inputModel throws here.
            var inputModelType = inputModel.GetType();
            Uri resultUri;
            // The final lookup uses the indexer, which throws KeyNotFoundException when the type
            // is in no table.
            if (!apiUris.TryGetValue(inputModelType, out resultUri)
                && !nativePageUris.TryGetValue(inputModelType, out resultUri)
                && !webMobileAppUris.TryGetValue(inputModelType, out resultUri))
            {
                resultUri = webPageUris[inputModelType];
            }

            // For POST the registered URL is returned as is, with no query string.
            if (httpRequestType == HttpRequestType.Post)
            {
                return resultUri;
            }

            // Only properties declared on the model's own type become parameters, and only if they
            // are primitive, string, Guid or Guid?. Inherited properties, decimal, DateTime and
            // object properties such as Response are skipped, and null or whitespace values are
            // dropped. Example: PushNotificationTokenAddNew with Platform "iOS" and a null token
            // yields ...token-add-new_v2?Platform=iOS.
            var queryParameters = inputModelType.GetTypeInfo().DeclaredProperties
                .Where(x => x.PropertyType.GetTypeInfo().IsPrimitive || x.PropertyType == typeof(string) || x.PropertyType == typeof(Guid) || x.PropertyType == typeof(Guid?))
                .Select(x => new KeyValuePair<string, string>(x.Name, x.GetValue(inputModel)?.ToString()))
                .Where(x => !string.IsNullOrWhiteSpace(x.Value))
                .ToList();

            // Values go through WebUtility.UrlEncode, so a FileName of "a b.pdf" becomes
            // FileName=a+b.pdf. With no parameters the registered URI itself is returned.
            return queryParameters.Any() 
                ? new Uri($"{resultUri}?" + string.Join("&", queryParameters.Select(x => x.Key + "=" + WebUtility.UrlEncode(x.Value))))
                : resultUri;
        }

        /// <summary>
        /// TInputModel needs a public parameterless constructor. String properties of the new
        /// instance are null and so stay out of the query.
        /// </summary>
        public Uri UriFor<TInputModel>(HttpRequestType httpRequestType = HttpRequestType.Get) => UriFor(Activator.CreateInstance<TInputModel>(), httpRequestType);

        /// <summary>
        /// The first check that matches wins, so the order below decides overlaps between tables.
        /// For the unknown-internal and external cases InputModel stays null.
        /// </summary>
        public ResolveResult GetInputModel(Uri uri)
        {
            var result = new ResolveResult();
            Uri actualUri = uri;

            // Adds a trailing slash and drops the query and fragment so prefix and equality checks
            // line up. For example, ".../my-claims/mobile?x=1" becomes ".../my-claims/mobile/".
            if (!uri.AbsoluteUri.EndsWith("/"))
            {
                actualUri = string.IsNullOrWhiteSpace(uri.Query) && string.IsNullOrEmpty(uri.Fragment)
                    ? new Uri(uri.AbsoluteUri + "/")
                    : new Uri(uri.GetLeftPart(UriPartial.Path).TrimEnd('/') + "/");
            }

            // Lower-cases the whole URL, query included, before matching. The registered relative
            // paths are lower-case, so mixed-case links still match them.
            actualUri = new Uri(actualUri.AbsoluteUri.ToLowerInvariant());

            result.InputModel = find(nativePageUris, actualUri);
            if (result.InputModel != null)
            {
                result.EndpointType = EndpointType.NativePage;
                return result;
            }

            result.InputModel = find(webAppBaseUris, actualUri);
            if (result.InputModel != null)
            {
                result.InputModel = find(webMobileAppUris, actualUri) == null 
                    ? new WebViewPageInputModel { WebUri = new Uri((UriFor(result.InputModel, HttpRequestType.Get)?.ToString() ?? "") + uri.Query) }
                    : new WebViewPageInputModel { WebUri = uri }
                ;

                result.EndpointType = EndpointType.WebApp;
                return result;
            }

            // Known pages match only exactly, so a sub-path of default/privacy-policy falls
            // through to the later checks.
            result.InputModel = findExact(webPageUris, actualUri);
            if (result.InputModel != null)
            {
                result.EndpointType = EndpointType.KnownInternalUrl;
                return result;
            }

            // Reached only when no web-app area matched, so API paths under account-manager/ or
            // my-messages/ resolve as WebApp above.
            result.InputModel = find(apiUris, actualUri);
            if (result.InputModel != null)
            {
                result.EndpointType = EndpointType.ApiEndpoint;
                return result;
            }

            // Tests the original uri, not the normalised one.
            if (this.baseObtaViaUri.BaseObtaViaUriValue.IsBaseOf(uri))
            {
                result.EndpointType = EndpointType.UnknownInternalUrl;
                return result;
            }

            result.EndpointType = EndpointType.ExternalUrl;
            return result;
        }

        public Uri GetAbsoluteUri(string relativeUrl) => new Uri(this.baseObtaViaUri.BaseObtaViaUriValue, relativeUrl);

        /// <summary>
        /// Tries an exact match first, then the longest registered URL that is a path prefix of
        /// uri. Root entries are left out of the prefix step, because the root contains every URL
        /// on the host. With a trailing slash an entry covers only paths inside it:
        /// .../my-claims/mobile/ matches .../my-claims/mobile/list/ but not .../my-claims/mobiles/.
        /// Ordering by length makes support-case/mobile win over support-case for
        /// .../support-case/mobile/x/.
        /// </summary>
        private object find(ConcurrentDictionary<Type, Uri> dictionary, Uri uri)
        {
            var exactUrlResult = findExact(dictionary, uri);
            if (exactUrlResult != null)
            {
                return exactUrlResult;
            }

            var inputModelType = dictionary
                .Where(x => x.Value.LocalPath != "/")
                .Where(x => x.Value.AbsoluteUri.EndsWith("/")
                    ? x.Value.IsBaseOf(uri)
                    : new Uri(x.Value.AbsoluteUri + "/").IsBaseOf(uri)
                    )
                .Select(x => new { x.Key, Length = x.Value.AbsoluteUri.Length })
                .OrderByDescending(x => x.Length)
                .Select(x => x.Key)
                .FirstOrDefault();

            // Each call builds a new instance with the type's parameterless constructor, so every
            // property holds its default.
            if (inputModelType != null)
                return Activator.CreateInstance(inputModelType);

            return null;
        }

        /// <summary>
        /// Two entries in one table may normalise to the same URL (the contact-us and support-case
        /// area bases do); the first is taken. Registered values get a trailing slash to match the
        /// normalised input.
        /// </summary>
        private object findExact(ConcurrentDictionary<Type, Uri> dictionary, Uri uri)
        {
            // Expects uri in GetInputModel's normalised form: lower-cased and ending in a slash.
            var inputModelType = dictionary
                .Where(x => !x.Value.AbsoluteUri.EndsWith("/")
                    ? new Uri(x.Value.AbsoluteUri + "/") == uri
                    : x.Value == uri
                    )
                .Select(x => x.Key)
                .FirstOrDefault();

            if (inputModelType != null)
                return Activator.CreateInstance(inputModelType);

            return null;
        }
    }
}
