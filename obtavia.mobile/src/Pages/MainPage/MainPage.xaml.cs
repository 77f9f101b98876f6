/*
 * Runs the main page's fingerprint sign-in pulse and its ID card button. When the page appears and
 * password login is hidden, it starts a repeating pulse animation. The pulse stops when the page
 * disappears or when the view model turns password login on. Event handlers are attached in
 * OnAppearing and detached in OnDisappearing.
 */
using System.ComponentModel;
using Microsoft.Extensions.Logging;
using obtavia.mobile.Core.ExtensionMethods;
using obtavia.mobile.Core.Navigation;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;

namespace obtavia.mobile.Pages.MainPage;

public partial class MainPage : IUseViewModel<MainPageViewModel>, INavigationPage
{
    /// <summary>
    /// Commit and both AbortAnimation calls must use this same handle, or the pulse is not found
    /// and stopped.
    /// </summary>
    private const string PulseFingerprintHandle = "pulseFingerprintAnimation";
    
    private readonly ILogger<MainPage> logger;
    private readonly IPageNavigator pageNavigator;

    public MainPage(ILogger<MainPage> logger,
        IPageNavigator pageNavigator)
    {
        // if ViewModel Injection is added before InitializeComponent, ViewModel won't be set for ContentView elements, which are defined in XAML 
        InitializeComponent();

        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        ViewIdCardButton.Clicked += viewIdCardButtonOnClicked;
        ViewModelInjected.PropertyChanged += ViewModel_PropertyChanged;

        // When password login is shown, the handlers are still attached, but both the pulse and
        // the view model's OnAppearing are skipped.
        if (ViewModelInjected.ShowPasswordLogin) return;

        var animation = new Animation();
        var grow = new Animation(v => SignInWithFingerprint.Scale = v, 1, 1.3);
        var shrink = new Animation(v => SignInWithFingerprint.Scale = v, 1.3, 1);
        
        // In one 1600 ms cycle, the control grows from scale 1 to 1.3 over 800 ms, then shrinks
        // back to 1 over the next 800 ms.
        animation.Add(0, 0.5, grow);
        animation.Add(0.5, 1, shrink);
        
        
        animation.Commit(
            SignInWithFingerprint, PulseFingerprintHandle, 16, 1600, null,
            finished: (_, _) =>
            {
                // Sets the child animations' "_finishedTriggered" field back to false after each
                // cycle, before repeat starts the next one.
                grow.SetPrivateField("_finishedTriggered", false);
                shrink.SetPrivateField("_finishedTriggered", false);
               
            },
            repeat: () => true
        );

        await ViewModelInjected.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        
        // Fingerprint Pulse
        SignInWithFingerprint.AbortAnimation(PulseFingerprintHandle);
        
        ViewIdCardButton.Clicked -= viewIdCardButtonOnClicked;
        ViewModelInjected.PropertyChanged -= ViewModel_PropertyChanged;
    }
    
    async void viewIdCardButtonOnClicked(object? sender, EventArgs eventArgs)
    {
        logger.LogInformation($"Main Page / View ID Card");
        await pageNavigator.PushAsync(new SavedIdCardsPageInputModel());
    }
    
    void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs? e)
    {
        if (e.PropertyName != nameof(ViewModelInjected.ShowPasswordLogin)) return;

        // Only turning password login on stops the pulse; turning it off again does not restart
        // it.
        if (ViewModelInjected.ShowPasswordLogin)
        {
            // Fingerprint Pulse
            SignInWithFingerprint.AbortAnimation(PulseFingerprintHandle);
        }
    }

    public MainPageViewModel ViewModelInjected { get; set; }
}
