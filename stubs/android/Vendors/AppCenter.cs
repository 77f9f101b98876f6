// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes (not served here): start and track calls are
// recorded on the device, nothing is sent.
using StandIn;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Started { get; private set; }

        /// <summary>
        /// The appSecret is ignored and nothing is sent here, unlike the real AppCenter.Start.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Started = true;
            DeviceHost.Report($"AppCenter started with {string.Join(", ", services.Select(s => s.Name))}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string>? properties = null)
        {
            // Only the CategoryNameAndMessage property is reported; the real TrackEvent sends
            // every property.
            if (AppCenter.Started)
                DeviceHost.Report($"AppCenter event {name}: {(properties is not null && properties.TryGetValue("CategoryNameAndMessage", out var message) ? message : "")}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorReport
    {
    }

    public class ErrorAttachmentLog
    {
        public string Text { get; private init; } = "";
        public string FileName { get; private init; } = "";

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) => new() { Text = text, FileName = fileName };
    }

    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public static class Crashes
    {
        public static GetErrorAttachmentsCallback? GetErrorAttachments { get; set; }
    }
}
