/*
 * Static access point to the service provider, which stays null until something assigns it.
 */
using Microsoft.Extensions.DependencyInjection;

namespace obtavia.mobile.Core.IOC;

public static class ServiceContainer
{
    public static IServiceProvider ServiceProvider { get; set; } = null!;
}
