/*
 * A login task that fetches the list of the member's ID card documents, then empties the ID card
 * folder and downloads each card into it. The folder is wiped only after the list arrives, so a
 * failed list call keeps the old cards. The account's button flag then records whether any file
 * ended up in the folder.
 */
using Microsoft.Extensions.Logging;
using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.Entities;
using obtavia.mobile.Core.HttpRelated;
using obtavia.mobile.Core.Settings;
using obtavia.shared.ApiResponseDtos;
using obtavia.shared.MobileAppRelated.ApiInputModels;

namespace obtavia.mobile.Core.LoginTasks;

/// <summary>
/// Replaces the saved ID cards with the member's current ones, so they can be shown without signing in.
/// </summary>
public class SortOrder_0010_DownloadIdCard : IAsyncLoginTask
{
    private readonly IHttpClient httpClient;
    private readonly IDocumentStore documentStore;
    private readonly AppSettings appSettings;
    private readonly ILogger<SortOrder_0010_DownloadIdCard> logger;

    public SortOrder_0010_DownloadIdCard(IHttpClient httpClient, IDocumentStore documentStore, AppSettings appSettings, ILogger<SortOrder_0010_DownloadIdCard> logger)
    {
        this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        this.documentStore = documentStore ?? throw new ArgumentNullException(nameof(documentStore));
        this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task Execute()
    {
        var response = await httpClient.Get<IdCardApplicationDocumentIdsResponse>(new IdCardApplicationDocumentIds());
        if (!response.IsValid())
            return;

        if (Directory.Exists(appSettings.IdCardFolder))
            Directory.Delete(appSettings.IdCardFolder, true);
        Directory.CreateDirectory(appSettings.IdCardFolder);

        // Each card goes through GetDownload, whose failures are logged and alerted but do not
        // stop the loop, so the remaining cards are still fetched.
        foreach (var idCard in response.ResponseDto!.Dtos)
        {
            logger.LogInformation("IdCard / Downloading {FileName}", idCard.FileName);
            // Path.GetFileName keeps only the last segment of the server's file name, so a name
            // that contains folders still lands directly in the ID card folder.
            await httpClient.GetDownload<DownloadFileModelResponse>(new DocumentExtensionDownload
            {
                Id = idCard.ApplicationDocumentId,
                DocumentExtensionId = idCard.DocumentExtensionId,
                FileName = idCard.FileName
            }, Path.Combine(appSettings.IdCardFolder, Path.GetFileName(idCard.FileName)));
        }

        // The flag is set from the files actually present, not from the number of successful
        // responses, so a partly failed run still shows the button when any card was written.
        documentStore.UnitOfWork(session =>
            session.Get<UserAccount>().ShouldShowIdCardButton = Directory.EnumerateFiles(appSettings.IdCardFolder).Any());
    }
}
