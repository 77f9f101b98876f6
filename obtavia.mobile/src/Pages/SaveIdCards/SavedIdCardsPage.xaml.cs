/*
 * Shows the saved ID card images from the configured card folder, each under a blue header with
 * its file name, or a single centered message when the folder has none. The list is rebuilt on
 * every appearance and cleared on every disappearance. When the flyout shell is the main page, the
 * back button resets the flyout to the dashboard instead of doing the default back action.
 */
using obtavia.mobile.Core.FileIO;
using obtavia.mobile.Core.Navigation;
using obtavia.mobile.Core.Settings;
using obtavia.mobile.Shells;
using obtavia.shared.MobileAppRelated.WebAppInputModels;

namespace obtavia.mobile.Pages.SaveIdCards;

public partial class SavedIdCardsPage : ContentPage, IDefineViewModel<SavedIdCardsViewModel>
{
	private readonly ISaveAndLoad saveAndLoad;
	private readonly AppSettings appSettings;
	private readonly IPageNavigator pageNavigator;

	public SavedIdCardsPage(ISaveAndLoad saveAndLoad, AppSettings appSettings, IPageNavigator pageNavigator)
	{
		this.saveAndLoad = saveAndLoad ?? throw new ArgumentNullException(nameof(saveAndLoad));
		this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
		this.pageNavigator = pageNavigator ?? throw new ArgumentNullException(nameof(pageNavigator));
		InitializeComponent();
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		// The list is read fresh each time the page appears, so cards saved since the last visit
		// show up. ToList stops the files being enumerated twice, once by Any and once by the
		// loop.
		var idCardsAvailable = saveAndLoad.GetFileNames(appSettings.IdCardFolder).ToList();
		if (!idCardsAvailable.Any())
		{
			idCards.VerticalOptions = LayoutOptions.Center;
			idCards.Children.Add(new Frame
			{
				Padding=10,
				Content = new Label
				{
					Text = "No Id Cards are available for your plans. You may just need to log out and back in again for the card(s) to appear here."
				}
			});
		}
		else
		{
			// Sorting by name keeps the order stable. Each header drops the extension, so "Plan
			// A.png" shows as "Plan A", and each name is also used directly as the image source.
			foreach (var idCard in idCardsAvailable.OrderBy(x => x))
			{
				idCards.Children.Add(new Frame
				{
					Padding = 5,
					BackgroundColor = Color.FromArgb("#406dbe"),
					Content = new Label
					{
						Text = Path.GetFileNameWithoutExtension(idCard),
						HorizontalOptions = LayoutOptions.Center,
						FontSize = 16,
						FontAttributes = FontAttributes.Bold,
						TextColor = Colors.White,
						BackgroundColor = Colors.Transparent,
					},
				});
				idCards.Children.Add(new Image
				{
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.Fill,
					Aspect = Aspect.AspectFit,
					Source = idCard,
					Margin = new Thickness(0, 50, 0, 50)
				});
			}
		}
	}

	protected override void OnDisappearing()
	{
		base.OnDisappearing();
		// This clear is needed because OnAppearing only appends. Without it, coming back to the
		// page would show every card twice.
		idCards.Children.Clear();
	}

	protected override bool OnBackButtonPressed()
	{
		// Returning true consumes the back press after the flyout is reset. Returning false lets
		// the platform's default back behaviour run.
		if (Application.Current.MainPage is FlyoutAppShell)
		{
			pageNavigator.UpdateMainPageFlyout(new MyDashboardInputModel());
			return true;
		}
		return false;
	}
}
