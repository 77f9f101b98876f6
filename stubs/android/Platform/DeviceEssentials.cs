// Stand-in for the Essentials a phone gives: each reports on the device what the phone would do.
using System.Text.Json;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Storage;

namespace StandIn;

public static class DeviceEssentials
{
    public sealed class Browser : IBrowser
    {
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            DeviceHost.Report($"browser opened at {uri}");
            return Task.FromResult(true);
        }
    }

    public sealed class Launcher : ILauncher
    {
        /// <summary>
        /// Every URI counts as openable here, while Android checks for an installed app that
        /// handles it.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri)
        {
            DeviceHost.Report($"opened {uri}");
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest request)
        {
            DeviceHost.Report($"file opened: {request.File!.FullPath}");
            return Task.FromResult(true);
        }

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    public sealed class Map : IMap
    {
        public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) => TryOpenAsync(latitude, longitude, options);

        public Task OpenAsync(Placemark placemark, MapLaunchOptions options) => TryOpenAsync(placemark, options);

        public Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options)
        {
            DeviceHost.Report($"map opened at {latitude},{longitude} ({options.Name})");
            return Task.FromResult(true);
        }

        public Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            DeviceHost.Report($"map opened at {placemark.Thoroughfare}, {placemark.Locality}, {placemark.AdminArea} {placemark.PostalCode} ({options.Name})");
            return Task.FromResult(true);
        }
    }

    public sealed class PhoneDialer : IPhoneDialer
    {
        /// <summary>
        /// This is fixed at true, whereas MAUI asks Android whether any app handles a dial intent.
        /// </summary>
        public bool IsSupported => true;

        public void Open(string number) => DeviceHost.Report($"dialer opened with {number.Trim()}");
    }

    public sealed class Share : IShare
    {
        public Task RequestAsync(ShareTextRequest request) => report(request.Text!);

        public Task RequestAsync(ShareFileRequest request) => report(request.File!.FullPath);

        public Task RequestAsync(ShareMultipleFilesRequest request) => report(string.Join(", ", request.Files!.Select(f => Path.GetFileName(f.FullPath))));

        static Task report(string what)
        {
            DeviceHost.Report($"share sheet: {what}");
            return Task.CompletedTask;
        }
    }

    /// <summary>The device's keystore: values kept in a file of the device's own folder.</summary>
    public sealed class SecureStorage : ISecureStorage
    {
        static string file => Path.Combine(DeviceHost.DataDirectory, "keystore.json");

        public Task<string?> GetAsync(string key) => Task.FromResult(load().GetValueOrDefault(key));

        public Task SetAsync(string key, string value) => save(d => d[key] = value);

        public bool Remove(string key)
        {
            var removed = load().ContainsKey(key);
            save(d => d.Remove(key));
            return removed;
        }

        public void RemoveAll() => save(d => d.Clear());

        static Dictionary<string, string?> load() =>
            File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string?>>(File.ReadAllText(file))! : new();

        static Task save(Action<Dictionary<string, string?>> change)
        {
            var values = load();
            change(values);
            Directory.CreateDirectory(DeviceHost.DataDirectory);
            File.WriteAllText(file, JsonSerializer.Serialize(values));
            return Task.CompletedTask;
        }
    }

    public sealed class AppInfo : IAppInfo
    {
        public AppInfo(string packageName, string version)
        {
            PackageName = packageName;
            VersionString = version;
        }

        public string PackageName { get; }
        /// <summary>
        /// The name repeats the package name, where MAUI on Android gives the app's label.
        /// </summary>
        public string Name => PackageName;
        public string VersionString { get; }
        public Version Version => Version.Parse(VersionString);
        /// <summary>
        /// This is the same text as the version, where Android's build string is the version code.
        /// </summary>
        public string BuildString => VersionString;
        /// <summary>
        /// This is always light, where MAUI reads the phone's current theme.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
        public void ShowSettingsUI() => DeviceHost.Report("settings opened");
    }

    /// <summary>The app's private storage, under the device's folder.</summary>
    public sealed class FileSystem : IFileSystem
    {
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(DeviceHost.DataDirectory, "cache")).FullName;
        public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(DeviceHost.DataDirectory, "files")).FullName;
        /// <summary>
        /// Every package file is missing here, and the exception is thrown at the call rather than
        /// carried in the task; MAUI opens the file from the app's assets.
        /// </summary>
        public Task<Stream> OpenAppPackageFileAsync(string filename) => throw new FileNotFoundException(filename);
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
    }

    public sealed class DeviceInfo : IDeviceInfo
    {
        public string Model => "console phone";
        public string Manufacturer => "stand-in";
        public string Name => "console phone";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }
}
