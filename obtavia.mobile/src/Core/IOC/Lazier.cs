using Microsoft.Extensions.DependencyInjection;

namespace obtavia.mobile.Core.IOC;

/// <summary>
/// A Lazy that resolves T from the container on first use.
/// </summary>
public class Lazier<T> : Lazy<T> where T : notnull
{
    public Lazier(IServiceProvider serviceProvider)
        : base(() => serviceProvider.GetRequiredService<T>())
    {
    }
}
