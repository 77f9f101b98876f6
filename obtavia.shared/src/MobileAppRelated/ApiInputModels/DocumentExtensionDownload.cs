/*
 * Request for one file download. In the GET URL from UriFor, Id, DocumentExtensionId and FileName
 * become query parameters, and Response is left out.
 */
using System;
using obtavia.shared.ApiResponseDtos;

namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public class DocumentExtensionDownload : IHttpClientResonseAndRequest<DownloadFileModelResponse>
    {
        public Guid Id { get; set; }
        public Guid DocumentExtensionId { get; set; }
        public string FileName { get; set; }
        public DownloadFileModelResponse Response { get; set; }
    }
}
