namespace obtavia.mobile.Core.HttpRelated;

/// <summary>
/// A file downloaded to the device, with where it was written.
/// </summary>
public class DownloadResponseDto
{
    public bool Successful { get; set; }

    public string FullPath { get; set; } = "";
}
