using Microsoft.Extensions.DependencyInjection;

namespace obtavia.mobile.Pages;

/// <summary>
/// This is a dummy class just for marking that a page exists here.
/// </summary>
public class PageMarker
{
}
