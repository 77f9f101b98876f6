namespace obtavia.mobile.Core.FileIO;

/// <summary>
/// Opens a file in the app the device chooses for it.
/// </summary>
public interface IFileLauncher
{
    Task LaunchAsync(FileInfo fileSource);
}
