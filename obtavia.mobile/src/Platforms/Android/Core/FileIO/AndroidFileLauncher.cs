/*
 * Opens a local file through the MAUI launcher, giving the launcher the file's full path and using
 * its name as the request title.
 */
using obtavia.mobile.Core.FileIO;

namespace obtavia.mobile.Platforms.Android.Core.FileIO;

public class AndroidFileLauncher : IFileLauncher
{
    public async Task LaunchAsync(FileInfo fileSource)
        => await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Microsoft.Maui.ApplicationModel.OpenFileRequest
        {
            Title = fileSource.Name,
            File = new Microsoft.Maui.Storage.ReadOnlyFile(fileSource.FullName),
        });
}
