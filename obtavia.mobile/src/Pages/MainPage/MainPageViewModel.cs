/*
 * Drives the main sign-in page. Each time the page appears it clears device cookies, refreshes
 * biometric availability and enrollment from the stored user account and the secure store, asks
 * for missing permissions, and shows the ID card button when saved card files exist. Both sign-in
 * paths first compare the installed app version with the server's oldest supported version.
 * Biometric sign-in then logs in with the token kept in the secure store. Password sign-in instead
 * opens the login web view, handing the biometric choice and push command over through the shared
 * deep link state. The enrollment switch and the password fallback write the fingerprint flag to
 * the user account inside a document store unit of work.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Plugin.Fingerprint.Abstractions;
using obtavia.mobile.Core.Alerts;
using obtavia.mobile.Core.AsyncRelated.AsyncCommand;
using obtavia.mobile.Core.Cookies;
using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.DeviceFingerprintRelated;
using obtavia.mobile.Core.EncryptionRelated;
using obtavia.mobile.Core.Entities;
using obtavia.mobile.Core.FileIO;
using obtavia.mobile.Core.HttpRelated;
using obtavia.mobile.Core.IOC;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Core.PermissionsRelated;
using obtavia.mobile.Core.Security;
using obtavia.mobile.Core.Settings;
using obtavia.mobile.Pages.AboutUs;
using obtavia.shared;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.ApiInputModels;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;
using IDeviceInfo = obtavia.mobile.Core.DeviceInfoRelated.IDeviceInfo;

namespace obtavia.mobile.Pages.MainPage
{
    public class MainPageViewModel : INotifyPropertyChanged, IUseInputModel<MainPageInputModel>
    {
        /// <summary>
        /// Each dependency is checked for null here, so a missing registration fails when the view
        /// model is built rather than at first use.
        /// </summary>
        public MainPageViewModel(
            ILogger<MainPageViewModel> logger,
            IAlerter alerter,
            IDeviceFingerprint deviceFingerprint,
            ISecureStore secureStore,
            IAuthService authService,
            IPermissionInfo permissionInfo,
            IPageNavigator pageNavigator,
            ISaveAndLoad saveAndLoad,
            AppSettings appSettings,
            IDeviceInfo deviceInfo,
            IDocumentStore documentStore,
            IHUD hud,
            IHttpClient httpClient,
            IMobileUrlRegistry registry,
            IDeepLinkState deepLinkState,
            ICookieStore cookieStore)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.alerter = alerter ?? throw new ArgumentNullException(nameof(alerter));
            this.deviceFingerprint = deviceFingerprint ?? throw new ArgumentNullException(nameof(deviceFingerprint));
            this.secureStore = secureStore ?? throw new ArgumentNullException(nameof(secureStore));
            this.authService = authService ?? throw new ArgumentNullException(nameof(authService));
            this.permissionInfo = permissionInfo ?? throw new ArgumentNullException(nameof(permissionInfo));
            this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
            this.saveAndLoad = saveAndLoad ?? throw new ArgumentNullException(nameof(saveAndLoad));
            this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            this.deviceInfo = deviceInfo ?? throw new ArgumentNullException(nameof(deviceInfo));
            this.documentStore = documentStore ?? throw new ArgumentNullException(nameof(documentStore));
            this.hud = hud ?? throw new ArgumentNullException(nameof(hud));
            this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
            this.deepLinkState = deepLinkState ?? throw new ArgumentNullException(nameof(deepLinkState));
            this.cookieStore = cookieStore ?? throw new ArgumentNullException(nameof(cookieStore));

            // The biometric command is given canUseFingerprint as its can-execute check, and the
            // IsFingerprintEnrolled setter calls RaiseCanExecuteChanged so bound controls re-query
            // it.
            SignInWithFingerprintCommand = new(signInWithFingerprintCommand, canUseFingerprint);
            SignInCommand = new(signIn);
            FingerprintSwitchToggledCommand = new(fingerprintEnrollToggled);
            TapLoginWithPasswordCommand = new(usePasswordLogin);
            AboutUsCommand = new(navigateToAboutUsPage);
        }

        /// <summary>
        /// Both sign-in paths read PushNotificationCommand from this without a null check, so it
        /// must be set before either command runs.
        /// </summary>
        public MainPageInputModel InputModelInjected { get; set; }

        #region Property Stuff
        private readonly ILogger<MainPageViewModel> logger;
        private readonly IAlerter alerter;
        private readonly IDeviceFingerprint deviceFingerprint;
        private readonly ISecureStore secureStore;
        private readonly IAuthService authService;
        private readonly IPermissionInfo permissionInfo;
        private readonly IPageNavigator pageNavigator;
        private readonly ISaveAndLoad saveAndLoad;
        private readonly AppSettings appSettings;
        private readonly IDeviceInfo deviceInfo;
        private readonly IDocumentStore documentStore;
        private readonly IHUD hud;
        private readonly IHttpClient httpClient;
        private readonly IMobileUrlRegistry registry;
        private readonly IDeepLinkState deepLinkState;
        private readonly ICookieStore cookieStore;
        /// <summary>
        /// Stops PermissionsCheck from starting a second request if it is entered again before
        /// RequestPermissions completes.
        /// </summary>
        private bool isAlreadyRequestingPermissions = false;

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this with no
        /// argument; IsBusy also passes a name explicitly to refresh a derived property.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool showPasswordLogin;

        public bool ShowPasswordLogin
        {
            get => showPasswordLogin;
            set
            {
                showPasswordLogin = value;
                OnPropertyChanged();
            }
        }

        private bool shouldUseFingerprint;

        public bool ShouldUseFingerprint
        {
            get => shouldUseFingerprint;
            set
            {
                shouldUseFingerprint = value;
                OnPropertyChanged();
            }
        }

        private bool isFingerprintEnrolled;

        public bool IsFingerprintEnrolled
        {
            get => isFingerprintEnrolled;
            // Changed only by updateFingerprintValues and when the user declines the enrollment
            // prompt.
            private set
            {
                isFingerprintEnrolled = value;
                ShouldUseFingerprint = value; //We know this is value if the isFingerprintEnrolled is true!
                OnPropertyChanged();
                // Re-evaluates canUseFingerprint so the biometric sign-in command enables or
                // disables along with enrollment.
                SignInWithFingerprintCommand.RaiseCanExecuteChanged();
            }
        }

        private bool isViewIdCardButtonVisible;

        public bool IsViewIdCardButtonVisible
        {
            get => isViewIdCardButtonVisible;
            set
            {
                isViewIdCardButtonVisible = value;
                OnPropertyChanged();
            }
        }

        private bool isFingerprintAvailable;

        public bool IsFingerprintAvailable
        {
            get => isFingerprintAvailable;
            set
            {
                isFingerprintAvailable = value;
                OnPropertyChanged();
            }
        }

        private bool isBusy;

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                OnPropertyChanged();
                // IsSignInButtonVisible is computed from IsBusy and has no setter of its own, so
                // its change must be announced here.
                OnPropertyChanged(nameof(IsSignInButtonVisible));
            }
        }

        private string? tapLoginButtonText;

        public string TapLoginButtonText
        {
            // The backing field starts out null; the ! only suppresses the nullable warning and
            // does not supply a value.
            get => tapLoginButtonText!;
            private set
            {
                tapLoginButtonText = value;
                OnPropertyChanged();
            }
        }

        private bool isViewLogEntriesButtonVisible;

        public bool IsViewLogEntriesButtonVisible
        {
            get => isViewLogEntriesButtonVisible;
            set
            {
                isViewLogEntriesButtonVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsSignInButtonVisible => !IsBusy;
        /// <summary>
        /// Read from the device info service on every access rather than cached.
        /// </summary>
        public string VersionNumber => deviceInfo.GetAppVersion();

        #endregion

        /// <summary>
        /// True when the configured ID card folder holds at least one file; an empty folder hides
        /// the button.
        /// </summary>
        public bool ShouldShowIdCardButton()
        {
            var fileNames = saveAndLoad.GetFileNames(appSettings.IdCardFolder);
            return fileNames.Any();
        }

        public async Task OnAppearing()
        {
            //This is to clear out any lingering cookies from the device. Sometimes when the logout process fails
            //cookies are not cleared.
            //so we want to just completely clear them whenever the main page loads
            //if you need to log out you log back into the app and will get a new token in the haeders
            //huge risk of stupid doubled sessions.
            cookieStore.ClearDeviceCookies();

            // Fingerprint values are settled before any permission request is awaited, so the
            // biometric and password options are set first.
            await updateFingerprintValues();
            await PermissionsCheck();
            // Checked again after the request because the user may just have granted permissions;
            // the ID card folder is read only once they are satisfied.
            if (permissionInfo.ArePermissionsSatisfied())
            {
                IsViewIdCardButtonVisible = ShouldShowIdCardButton();
            }
        }

        public AsyncCommand SignInWithFingerprintCommand { get; }
        /// <summary>
        /// Only a successful biometric check, a stored token and a successful token login return
        /// without an alert. A user cancel, or a Failed result carrying the cancel label, returns
        /// quietly. Every other outcome shows messageToUser, reveals password login and clears
        /// IsBusy.
        /// </summary>
        private async Task signInWithFingerprintCommand()
        {
            // Assigned inside the HUD callback and read after the loading scope ends; it stays
            // false unless the version check returns true.
            var isAppSupported = false;
            await hud.ShowLoadingScopedAsync
            (
                async ctsToken =>
                {
                    logger.LogInformation("Main Page / Sign in with Biometric button clicked");
                    IsBusy = true;
                    isAppSupported = await isSupportedVersion(ctsToken);
                }
            );

            // Stops on an invalid response or an out-of-date app; isSupportedVersion has already
            // shown the update prompt when the version is too old.
            if (!isAppSupported)
            {
                IsBusy = false;
                return;
            }

            // Default text, replaced below only for the too-many-attempts and fallback results.
            var messageToUser = "Your Biometric authentication failed, please login with your username and password.";
            var loggedInSuccess = false;

            try
            {
                var result = await deviceFingerprint.AuthenticateAsync("DORVODOR Portal Authentication", "Authenticate with Biometrics (Face ID or Fingerprint)", "Cancel", "Enter Password");

                if (result.Authenticated)
                {
                    var token = await secureStore.Retrieve(Constants.DORVODORMobileAuthTokenName);
                    // A missing token falls through to the switch, where a result with no matching
                    // case keeps the default message and ends in the alert.
                    if (token is not null)
                    {
                        loggedInSuccess = await authService.LoginWithToken(token, shouldUseFingerprint, InputModelInjected.PushNotificationCommand);
                        if (!loggedInSuccess)
                        {
                            // Throwing sends the failed token login to the catch, which logs it
                            // and leaves loggedInSuccess false, so the alert and password login
                            // follow.
                            throw new Exception("The saved token was not valid or failed login.");
                        }
                        // A successful login returns here without showing an alert or changing
                        // IsBusy.
                        return;
                    }
                }
                switch (result.Status)
                {
                    //The authentication was cancelled by the user.
                    case FingerprintAuthenticationResultStatus.Canceled:
                        IsBusy = false;
                        return;
                    //Authentication failed, fingerprint wasn't recognized.
                    case FingerprintAuthenticationResultStatus.Failed:
                        // A Failed result whose error text equals the "Cancel" label passed to
                        // AuthenticateAsync is treated like a user cancel and ends silently.
                        if (result.ErrorMessage == "Cancel")
                        {
                            IsBusy = false;
                            return;
                        }
                        break;
                    //The authentication failed too many times. Biometric authentication has been deactivated across the entire phone, not just this app.
                    case FingerprintAuthenticationResultStatus.TooManyAttempts:
                        messageToUser = "Your Biometric authentication was not successful, and has been tried too many times. Please login with your username and password.";
                        break;
                    //The user has requested for fallback authentication.
                    case FingerprintAuthenticationResultStatus.FallbackRequested:
                        messageToUser = "You have requested to enter your password instead of using Biometric authentication, please login with your username and password.";
                        break;
                }

            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Exception when trying to sign in with Biometric authentication.");
            }

            // Reached for unrecognised biometrics, too many attempts, fallback, a missing token or
            // any exception.
            if (!loggedInSuccess)
            {
                await alerter.DisplayAlert("Biometric Authentication", messageToUser, "Ok");
                ShowPasswordLogin = true;
                IsBusy = false;
            }
        }

        public AsyncCommand SignInCommand { get; }
        /// <summary>
        /// Copies the current biometric choice and the injected push notification command into the
        /// shared deep link state before navigating; the web view input model itself carries only
        /// the login URI and two flags.
        /// </summary>
        private async Task signIn()
        {
            var isAppSupported = false;
            await hud.ShowLoadingScopedAsync
            (
                async ctsToken =>
                {
                    logger.LogInformation("Main Page / Click sign in");
                    IsBusy = true;
                    isAppSupported = await isSupportedVersion(ctsToken);
                }
            );

            if (!isAppSupported)
            {
                IsBusy = false;
                return;
            }

            deepLinkState.ShouldUseBiometrics = shouldUseFingerprint;
            deepLinkState.PushNotificationCommandString = InputModelInjected.PushNotificationCommand;

            // The URI comes from the registry entry for MainPageInputModel with a GET request
            // type.
            await pageNavigator.PushAsync(new WebViewPageInputModel()
            {
                WebUri = registry.UriFor<MainPageInputModel>(HttpRequestType.Get),
                RefreshWebPageOnAppearing = false,
                IsLoginView = true
            });
            // IsBusy is cleared once PushAsync completes, not when the web login finishes.
            IsBusy = false;
        }


        public AsyncCommand<ToggledEventArgs> FingerprintSwitchToggledCommand { get; set; }
        /// <summary>
        /// Turning the switch on only asks for confirmation and does not set IsFingerprintEnabled;
        /// declining resets IsFingerprintEnrolled, which also turns ShouldUseFingerprint off.
        /// Turning it off while the stored flag is set clears the flag, deletes the saved token and
        /// refreshes the fingerprint values. A switch value that already matches the stored flag
        /// changes nothing.
        /// </summary>
        private async Task fingerprintEnrollToggled(ToggledEventArgs eventArgs)
        {
            await documentStore.UnitOfWorkAsync
            (
                async session =>
                {
                    //Must get a new user account instance, as this page is needed to instaiate to even override spinner for webview
                    var userAccount = session.Get<UserAccount>();
                    if (userAccount.IsFingerprintEnabled == eventArgs.Value)
                    {
                        //view has changed just return
                        return;
                    }

                    if (eventArgs.Value == true)
                    {
                        if (!await alerter.DisplayAlert("Biometrics Confirm", "With this option selected, after a successful login with your password, you will be able to login using Biometric Authentication. Please confirm this is what you would like to do.", "Confirm", "Decline"))
                        {
                            IsFingerprintEnrolled = false;
                        }
                    }
                    else
                    {
                        //Need to clear the fingerprint storage if it was ever enabled
                        if (userAccount.IsFingerprintEnabled)
                        {
                            userAccount.IsFingerprintEnabled = false;
                            secureStore.Delete(Constants.DORVODORMobileAuthTokenName);
                            // Re-reads availability and the token so enrollment and
                            // ShowPasswordLogin reflect the deleted token.
                            await updateFingerprintValues();
                        }
                    }
                }
            );
        }

        public AsyncCommand TapLoginWithPasswordCommand { get; set; }
        /// <summary>
        /// Shows password login and clears IsFingerprintEnabled in the stored account. It then runs
        /// the same flow as SignInCommand, including the version check.
        /// </summary>
        private async Task usePasswordLogin()
        {
            ShowPasswordLogin = true;
            await documentStore.UnitOfWorkAsync
            (
                session =>
                {
                    //Must get a new user account instance, as this page is needed to instaiate to even override spinner for webview
                    var userAccount = session.Get<UserAccount>();
                    userAccount.IsFingerprintEnabled = false;

                    // The lambda does no asynchronous work, so it returns a completed task.
                    return Task.CompletedTask;
                }
            );
            await signIn();
        }

        public AsyncCommand AboutUsCommand { get; set; }

        private async Task navigateToAboutUsPage()
        {
            await pageNavigator.PushAsync(new AboutUsPage.InputModel());
        }

        public async Task PermissionsCheck()
        {
            if (permissionInfo.ArePermissionsSatisfied() || isAlreadyRequestingPermissions)
            {
                return;
            }

            // The flag is raised before the await and lowered after it, so a call that arrives
            // while the request is pending returns at the check above.
            isAlreadyRequestingPermissions = true;
            await permissionInfo.RequestPermissions();
            isAlreadyRequestingPermissions = false;
        }

        /// <summary>
        /// Mirrors IsFingerprintEnrolled, so biometric sign-in can run only when enrollment was
        /// computed as true and not since declined.
        /// </summary>
        private bool canUseFingerprint()
        {
            return IsFingerprintEnrolled;
        }

        /// <summary>
        /// Availability needs both device biometrics and the secure store; enrollment also needs
        /// the account's IsFingerprintEnabled flag. For example, with biometrics and store
        /// available but the flag off, available is true, enrolled is false and password login is
        /// shown.
        /// </summary>
        private async Task updateFingerprintValues()
        {
            await documentStore.UnitOfWorkAsync
            (
                async session =>
                {
                    var userAccount = session.Get<UserAccount>();
                    var deviceFingerPrintAvailable = await deviceFingerprint.IsAvailableAsync();
                    var secureStoreAvailable = await secureStore.IsAvailable();

                    IsFingerprintAvailable = deviceFingerPrintAvailable && secureStoreAvailable;
                    IsFingerprintEnrolled = deviceFingerPrintAvailable && userAccount.IsFingerprintEnabled && secureStoreAvailable;

                    string? fingerprintToken = null;
                    try
                    {
                        //In case there has never beena value entered into Fingerprint storage
                        fingerprintToken = await secureStore.Retrieve(Constants.DORVODORMobileAuthTokenName);
                    }
                    catch { }

                    // Password login is shown unless enrolled and a non-blank token is stored; a
                    // failed Retrieve leaves the token null and so shows it. The backing field
                    // read here was already set through IsFingerprintEnrolled above.
                    ShowPasswordLogin = !isFingerprintEnrolled || string.IsNullOrWhiteSpace(fingerprintToken);
                }
            );
        }

        /// <summary>
        /// Fetches the server's oldest supported versions through the cached HTTP call, picks the
        /// Android or iOS value by platform and compares it with the installed version. An invalid
        /// response or an out-of-date app returns false. A server version that does not parse
        /// leaves oldestCompatibleVersion null and lets the app through.
        /// </summary>
        private async Task<bool> isSupportedVersion(CancellationToken ctsToken)
        {
            var currentVersion = deviceInfo.GetAppVersion();

            var response =
                await httpClient.GetCached<MobileAppVersionSupportedResponse>
                (
                    new MobileAppVersionSupported(),
                    shouldAlertOnErrors: true,
                    token: ctsToken
                );
            if (!response.IsValid())
            {
                return false;
            }

            Version? oldestCompatibleVersion;
            string appStoreLink;
            // Every platform other than Android uses the iOS minimum and store link.
            if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android)
            {
                Version.TryParse(response.ResponseDto!.OldestAndroidMobileVersionSupported, out oldestCompatibleVersion);
                appStoreLink = appSettings.AndroidAppStoreLink;
            }
            else
            {
                Version.TryParse(response.ResponseDto!.OldestiOSMobileVersionSupported, out oldestCompatibleVersion);
                appStoreLink = appSettings.iOSAppStoreLink;
            }
            // Version's < operator treats a null left side as smaller than any non-null version,
            // so an installed version that does not parse counts as out of date.
            Version.TryParse(currentVersion, out var appVersion);

            // For example, installed 1.2.0 against a minimum of 1.3 compares minor 2 below 3, so
            // the update prompt shows.
            if (oldestCompatibleVersion is not null && appVersion < oldestCompatibleVersion)
            {
                if (await alerter.DisplayAlert("App out of date", "Your version of this app is unsupported and needs to update in order for you to login, please update this application from app store", "GO TO STORE", "Close"))
                {
                    await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(appStoreLink));
                }

                // Returns false whether or not the store was opened, so the sign-in attempt stops
                // either way.
                return false;
            }

            return true;
        }
    }
}
