using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Layouts;

namespace obtavia.mobile.Core.IOC;

/// <summary>
/// Holds deep-link state between launch and login.
/// </summary>
public interface IDeepLinkState
{
    /// <summary>
    /// Nullable: null means no push notification command is pending.
    /// </summary>
    public string? PushNotificationCommandString { get; set; }
    bool ShouldUseBiometrics { get; set; }
}
