/*
 * Provides a share command that sends every file in the configured ID card folder to the platform
 * share sheet as one request. The file list is read when the command runs, so the request matches
 * what is on disk at that moment.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using obtavia.mobile.Core.AsyncRelated.AsyncCommand;
using obtavia.mobile.Core.FileIO;
using obtavia.mobile.Core.Settings;

namespace obtavia.mobile.Pages.SaveIdCards;

public class SavedIdCardsViewModel
{
	private readonly AppSettings appSettings;
	private readonly ISaveAndLoad saveAndLoad;
	private readonly ILogger<SavedIdCardsViewModel> logger;

	public SavedIdCardsViewModel(AppSettings appSettings, ISaveAndLoad saveAndLoad, ILogger<SavedIdCardsViewModel> logger)
    {
		this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
		this.saveAndLoad = saveAndLoad ?? throw new ArgumentNullException(nameof(saveAndLoad));
		this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        // The command is created once here, and the getter-only property always returns that same
        // instance for binding.
        ShareCommand = new AsyncCommand(shareIdCards);
    }
	public AsyncCommand ShareCommand { get; }

	private async Task shareIdCards()
	{
		logger.LogInformation("View Id Card / Share ID Cards button clicked");
		var shareDoc = new ShareMultipleFilesRequest
		{
			Title = "Share Id Cards",
			Files = saveAndLoad.GetFileNames(appSettings.IdCardFolder).Select(x => new ShareFile(x)).ToList()
		};
		await Share.RequestAsync(shareDoc);
	}
}
