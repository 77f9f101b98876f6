// Stand-in for MAUI's Android platform layer: the window's MauiContext, the handlers, the frame pass that shows
// pages (as MAUI's Android renderers do), and the Essentials implementations a phone gives.
using System.Reflection;
using Android.App;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Animations;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Storage;

namespace StandIn;

public static class AndroidPlatform
{
    public static Window? CurrentWindow { get; private set; }

    public static IMauiContext? Context { get; private set; }

    /// <summary>Before the app is built: the UI thread's dispatcher and the device's Essentials.</summary>
    public static void Install(Assembly appAssembly)
    {
        DispatcherProvider.SetCurrent(DeviceHost.Loop);
        System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(new NetworkActivity());
        // The version is the assembly's informational version cut at the first plus sign
        // (1.2.3+abc gives 1.2.3), or 1.0.0 when the assembly has none; MAUI's Android AppInfo
        // reads the package's version name instead.
        var version = appAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0] ?? "1.0.0";
        set(typeof(Browser), "SetDefault", new DeviceEssentials.Browser());
        set(typeof(Launcher), "SetDefault", new DeviceEssentials.Launcher());
        set(typeof(Map), "SetDefault", new DeviceEssentials.Map());
        set(typeof(PhoneDialer), "SetDefault", new DeviceEssentials.PhoneDialer());
        set(typeof(Share), "SetDefault", new DeviceEssentials.Share());
        set(typeof(SecureStorage), "SetDefault", new DeviceEssentials.SecureStorage());
        set(typeof(AppInfo), "SetCurrent", new DeviceEssentials.AppInfo(appAssembly.GetName().Name!, version));
        set(typeof(FileSystem), "SetCurrent", new DeviceEssentials.FileSystem());
        set(typeof(DeviceInfo), "SetCurrent", new DeviceEssentials.DeviceInfo());
    }

    static void set(Type facade, string hook, object implementation) =>
        facade.GetMethod(hook, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new[] { implementation });

    /// <summary>Creates the activity's window over the app's services plus the platform's own, as MAUI's activity does.</summary>
    public static Window CreateWindow(IPlatformApplication platformApplication)
    {
        Context = new MauiContext(new PlatformServices(platformApplication.Services));
        var window = (Window)platformApplication.Application.CreateWindow(new ActivationState(Context));
        window.ToHandler(Context);
        CurrentWindow = window;
        DeviceHost.Loop.OnFrame = Frame;
        return window;
    }

    /// <summary>
    /// The frame: the shown page gets its handlers and its shell content, and appears once the window is active;
    /// again while appearing changes the page.
    /// </summary>
    public static void Frame()
    {
        for (var pass = 0; pass < 5; pass++)
        {
            if (showPage() is { } shown && shown == ShownPage)
                return;
        }
    }

    static Page? showPage()
    {
        if (CurrentWindow?.Page is not Page page || Context is null)
            return null;
        attach(page);
        if (page is Shell shell && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
            content.GetOrCreateContent();
        var shown = ShownPage;
        if (shown is null)
            return null;
        attach(shown);
        if (CurrentWindow.IsActivated)
            shown.SendAppearing();
        return shown;
    }

    /// <summary>The page on screen: the top of the shell's stack, or the window's page.</summary>
    public static Page? ShownPage => CurrentWindow?.Page is Shell shell ? shell.CurrentPage : CurrentWindow?.Page;

    static void attach(Element element)
    {
        if (element is IView view && element.Handler is null)
            view.ToHandler(Context!);
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            attach(child);
    }

    sealed class PlatformServices : IServiceProvider, IKeyedServiceProvider
    {
        const string displayAlertKey = "Microsoft.Maui.Controls.DisplayAlert";
        readonly IServiceProvider app;
        readonly Dictionary<Type, object> own;

        public PlatformServices(IServiceProvider app)
        {
            this.app = app;
            own = new()
            {
                [typeof(IMauiHandlersFactory)] = new HandlersFactory(),
                [typeof(IDispatcher)] = DeviceHost.Loop,
                [typeof(IAnimationManager)] = new AnimationManager(new NoDisplayTicker()),
            };
        }

        public object? GetService(Type serviceType) => own.TryGetValue(serviceType, out var service) ? service : app.GetService(serviceType);

        public object? GetKeyedService(Type serviceType, object? serviceKey) =>
            serviceType == typeof(Func<Page, AlertArguments, Task<bool>>) && Equals(serviceKey, displayAlertKey)
                ? new Func<Page, AlertArguments, Task<bool>>(displayAlert)
                : (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

        public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No keyed service {serviceType}");

        /// <summary>The alert dialog: the device's user picks a button.</summary>
        static async Task<bool> displayAlert(Page page, AlertArguments arguments)
        {
            var buttons = arguments.Accept is null ? new[] { arguments.Cancel } : new[] { arguments.Accept, arguments.Cancel };
            // The alert becomes a pending prompt that settles when the device's user answers it
            // through DeviceHost.Answer, rather than a native dialog; with no accept button the
            // result is false.
            var answer = await DeviceHost.Ask("alert", arguments.Title, arguments.Message, buttons);
            return arguments.Accept is not null && answer == arguments.Accept;
        }
    }

    /// <summary>A console phone has no display refresh, so animations never advance.</summary>
    sealed class NoDisplayTicker : Ticker
    {
        public override void Start() { }
        public override void Stop() { }
    }

    sealed class HandlersFactory : IMauiHandlersFactory
    {
        public Type? GetHandlerType(Type iview) => GetHandler(iview)?.GetType();

        /// <summary>
        /// Every view except a web view gets a handler with empty mappers over a bare object, so no
        /// property reaches a native control; MAUI picks the handler registered for the view's
        /// type.
        /// </summary>
        public IElementHandler? GetHandler(Type type) =>
            typeof(IWebView).IsAssignableFrom(type) ? new AndroidWebViewHandler()
            : typeof(IView).IsAssignableFrom(type) ? new PlainViewHandler()
            : new PlainElementHandler();

        public IElementHandler? GetHandler<T>() where T : IElement => GetHandler(typeof(T));

        /// <summary>
        /// This throws, whereas MAUI's factory returns its handler collection.
        /// </summary>
        public IMauiHandlersCollection GetCollection() => throw new NotSupportedException();

        public object? GetService(Type serviceType) => null;
    }

    /// <summary>The native side of any view the pages show; the screen is read from the MAUI elements themselves.</summary>
    sealed class PlainViewHandler : Microsoft.Maui.Handlers.ViewHandler<IView, object>
    {
        public PlainViewHandler() : base(new PropertyMapper<IView, IViewHandler>(), new CommandMapper<IView, IViewHandler>()) { }
        protected override object CreatePlatformView() => new();
    }

    sealed class PlainElementHandler : Microsoft.Maui.Handlers.ElementHandler<IElement, object>, Microsoft.Maui.Handlers.IWindowHandler
    {
        public PlainElementHandler() : base(new PropertyMapper<IElement, IElementHandler>(), new CommandMapper<IElement, IElementHandler>()) { }
        protected override object CreatePlatformElement() => new();
        IWindow Microsoft.Maui.Handlers.IWindowHandler.VirtualView => (IWindow)VirtualView;
        object Microsoft.Maui.Handlers.IWindowHandler.PlatformView => PlatformView;
    }
}
