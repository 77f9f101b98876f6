/*
 * Maps an input model to a page, builds the page and its view model from the DI container, and
 * shows it in one of three places: the root of a new shell, the flyout shell's current item, or
 * the navigation stack. Every entry point first passes the model through toPageInputModel. A model
 * with no page of its own is replaced by a WebViewPageInputModel that carries its registry URL.
 * Page lookups are cached per model type, and misses are cached too.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using obtavia.mobile.Pages;
using obtavia.mobile.Shells;
using obtavia.shared.MobileAppRelated;
using obtavia.shared.MobileAppRelated.NativeAppInputModels;

namespace obtavia.mobile.Core.Navigation;

/// <summary>
/// Finds a page by its input model: the page that nests an InputModel class, else the page named as the
/// model without "InputModel". A web app model with no page of its own opens in the web view page.
/// </summary>
public class PageNavigator : IPageNavigator
{
    /// <summary>
    /// This cache is shared by all instances. A null value records that a model type has no page,
    /// so the assembly scan normally runs once per type; concurrent GetOrAdd calls may still run
    /// the factory more than once.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, Type?> pageTypes = new();

    private readonly IServiceProvider serviceProvider;
    private readonly IMobileUrlRegistry mobileUrlRegistry;

    public PageNavigator(IServiceProvider serviceProvider, IMobileUrlRegistry mobileUrlRegistry)
    {
        this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        this.mobileUrlRegistry = mobileUrlRegistry ?? throw new ArgumentNullException(nameof(mobileUrlRegistry));
    }

    public Task UpdateMainPage(object inputModel) => MainThread.InvokeOnMainThreadAsync(() =>
    {
        Application.Current!.MainPage = new AppShell(GetPage(inputModel));
    });

    /// <summary>
    /// An existing flyout shell is reused, so only its current item changes. Otherwise a new shell
    /// is resolved from the container and made the main page before its item is set.
    /// </summary>
    public Task UpdateMainPageFlyout(object detailInputModel) => MainThread.InvokeOnMainThreadAsync(async () =>
    {
        if (Application.Current!.MainPage is not FlyoutAppShell flyoutAppShell)
        {
            flyoutAppShell = serviceProvider.GetRequiredService<FlyoutAppShell>();
            Application.Current.MainPage = flyoutAppShell;
        }

        await flyoutAppShell.ChangeCurrentItem(toPageInputModel(detailInputModel));
    });

    public Page GetPage(object inputModel)
    {
        inputModel = toPageInputModel(inputModel);
        var pageType = findPageType(inputModel.GetType())!;
        var page = (Page)serviceProvider.GetRequiredService(pageType);
        // The order matters. The page gets its input model before the view model is resolved, and
        // the view model gets the model before it becomes BindingContext. So when
        // ViewModelInjected runs, the view model already holds its model.
        injectInputModel(page, inputModel);

        // Only the first IDefineViewModel<T> the page implements is used.
        var viewModelType = pageType.GetInterfaces()
            .FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IDefineViewModel<>))
            ?.GetGenericArguments()[0];
        if (viewModelType is not null)
        {
            var viewModel = serviceProvider.GetRequiredService(viewModelType);
            injectInputModel(viewModel, inputModel);
            page.BindingContext = viewModel;
            var useViewModel = typeof(IUseViewModel<>).MakeGenericType(viewModelType);
            if (useViewModel.IsInstanceOfType(page))
                useViewModel.GetProperty(nameof(IUseViewModel<object>.ViewModelInjected))!.SetValue(page, viewModel);
        }

        return page;
    }

    public Task PushAsync(object inputModel) => MainThread.InvokeOnMainThreadAsync(() =>
        Application.Current!.MainPage!.Navigation.PushAsync(GetPage(inputModel)));

    private object toPageInputModel(object inputModel) => findPageType(inputModel.GetType()) is null
        ? new WebViewPageInputModel { WebUri = mobileUrlRegistry.UriFor(inputModel) }
        : inputModel;

    /// <summary>
    /// The interface is closed over the model's runtime type. After a conversion, the target
    /// therefore needs IUseInputModel&lt;WebViewPageInputModel&gt; to receive the model.
    /// </summary>
    private static void injectInputModel(object target, object inputModel)
    {
        var useInputModel = typeof(IUseInputModel<>).MakeGenericType(inputModel.GetType());
        if (useInputModel.IsInstanceOfType(target))
            useInputModel.GetProperty(nameof(IUseInputModel<object>.InputModelInjected))!.SetValue(target, inputModel);
    }

    /// <summary>
    /// A type nested in a Page class maps to that class. Otherwise the "InputModel" suffix is cut
    /// and the first Page type with that simple name in the app assembly is taken, ignoring
    /// namespace: MyMessagesHomeInputModel looks for MyMessagesHome. A nested InputModel in a class
    /// that is not a Page reduces to an empty name, finds nothing and caches null.
    /// </summary>
    private static Type? findPageType(Type inputModelType) => pageTypes.GetOrAdd(inputModelType, type =>
    {
        if (type.DeclaringType is { } declaringType && typeof(Page).IsAssignableFrom(declaringType))
            return declaringType;

        var pageName = type.Name.EndsWith("InputModel") ? type.Name[..^"InputModel".Length] : type.Name;
        return typeof(PageMarker).Assembly.GetTypes().FirstOrDefault(x => x.Name == pageName && typeof(Page).IsAssignableFrom(x));
    });
}
