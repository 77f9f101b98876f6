/*
 * Sends log entries to App Center Analytics as events named after the log level. Each event
 * carries the message, the category, the two combined, a timestamp and the exception as
 * properties. AddAppCenterLogger registers the provider. On first resolution, the provider starts
 * App Center with Analytics and Crashes, unless the app is in debug mode. It also attaches the
 * stored user account id to crash reports. The provider caches one logger per category name, and
 * every logger inherits the provider's single enabled flag.
 */
using System.Collections.Concurrent;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Hosting;
using obtavia.mobile.Core.DataStoreRelated;
using obtavia.mobile.Core.Entities;
using obtavia.mobile.Core.Settings;
using obtavia.mobile.Core.Utils;

namespace obtavia.mobile.Core.Logging;

public class AppCenterLogger : ILogger
{
    private readonly bool isEnabled;
    private readonly string categoryName;

    public AppCenterLogger(bool isEnabled, string categoryName)
    {
        this.isEnabled = isEnabled;
        // A null category is rejected at construction, so every event has a category value.
        this.categoryName = categoryName ?? throw new ArgumentNullException(nameof(categoryName));
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        // IsEnabled ignores the level, so either every level is sent or none is.
        if (!this.IsEnabled(logLevel))
            return;

        try
        {
            // Formatting and tracking run on a thread-pool task, so the logging call returns
            // without waiting for App Center.
            Task.Run(() =>
            {
                var msgFormat = formatter(state, exception);

                // The event name is the level's enum name, for example "Warning". The "Exception"
                // property holds null when no exception was passed.
                Analytics.TrackEvent(logLevel.ToString(), new Dictionary<string, string>
                {
                    { "Message", msgFormat },
                    { "CategoryName", categoryName },
                    { "CategoryNameAndMessage", $"{categoryName} -- {msgFormat}" },
                    { "UTCDate", SystemTime.Now().ToString() },
                    { "Exception", exception?.ToString()! }
                });
            });
        }
        catch (Exception)
        {
            // Don't allow any exceptions from logging to propogate.
        }
    }

    public bool IsEnabled(LogLevel logLevel)
    {
        return this.isEnabled;
    }

    public IDisposable BeginScope<TState>(TState state)
        where TState : notnull
    {
        return null!;
    }
}

public static class AppCenterLoggerExtensions
{
    public static MauiAppBuilder AddAppCenterLogger(this MauiAppBuilder source)
    {
        // The concrete provider is registered first so that the factory below resolves that same
        // singleton instance.
        source.Services.AddSingleton<AppCenterLoggerProvider>();
        
        // TryAddEnumerable adds this ILoggerProvider entry only once, even if AddAppCenterLogger
        // is called twice. Initialize runs inside the factory, when logging first resolves the
        // provider.
        source.Services.TryAddEnumerable(ServiceDescriptor.Singleton<ILoggerProvider, AppCenterLoggerProvider>(
            provider =>
            {
                var appCenterLoggerProvider = provider.GetRequiredService<AppCenterLoggerProvider>();
                appCenterLoggerProvider.Initialize();
                return appCenterLoggerProvider;
            }));

        return source;
    }
}

public class AppCenterLoggerProvider : ILoggerProvider
{
    private readonly IDocumentStore documentStore;
    /// <summary>
    /// Fixed at construction from AppSettings.InDebugMode, so debug builds neither start App Center
    /// nor send events.
    /// </summary>
    private readonly bool isEnabled = !AppSettings.InDebugMode;
    private readonly ConcurrentDictionary<string, AppCenterLogger> loggers;

    public AppCenterLoggerProvider(IDocumentStore documentStore)
    {
        this.documentStore = documentStore ?? throw new ArgumentNullException(nameof(documentStore));
        // Category names compare case-insensitively, so "Main.Page" and "main.page" share one
        // logger.
        this.loggers = new(StringComparer.OrdinalIgnoreCase);
    }

    public void Initialize()
    {
        if (!this.isEnabled)
            return;

        // Starts App Center with a per-platform key string for iOS and Android, enabling the
        // Analytics and Crashes modules.
        AppCenter.Start(
            "ios=<your-ios-app-secret>;" +
            "android=<your-android-app-secret>;",
            typeof(Analytics),
            typeof(Crashes));

        // Invoked when a crash report is sent. It reads the UserAccount in a unit of work and
        // attaches a text file named ErrorFile.txt containing "User=" followed by the server
        // account id.
        Crashes.GetErrorAttachments = _ =>
        {
            string? userId = null;
            documentStore.UnitOfWork(session =>
            {
                UserAccount userAccount = session.Get<UserAccount>();
                userId = userAccount.ServerUserAccountId.ToString();
            });

            return new[] { ErrorAttachmentLog.AttachmentWithText($"User={userId}", "ErrorFile.txt") };
        };
    }

    public ILogger CreateLogger(string categoryName)
    {
        // GetOrAdd returns the cached logger for a category, creating it only on the first
        // request.
        return loggers.GetOrAdd(categoryName, name => new AppCenterLogger(isEnabled, name));
    }

    public void Dispose()
    {
    }
}
