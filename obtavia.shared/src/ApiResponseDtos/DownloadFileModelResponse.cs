/*
 * Member-less reply type that DocumentExtensionDownload names as its Response.
 */
namespace obtavia.shared.ApiResponseDtos
{
    public class DownloadFileModelResponse
    {
        public DownloadFileModelResponse()
        {
        }
    }
}
