namespace obtavia.mobile.Core.FileIO;

/// <summary>
/// Files the app keeps on the device.
/// </summary>
public interface ISaveAndLoad
{
    /// <summary>
    /// The full paths of the files in folder; none when it does not exist.
    /// </summary>
    IEnumerable<string> GetFileNames(string folder);
}
