namespace obtavia.mobile.Core.Effects;

/// <summary>
/// Turns on in the platform's web view what the portal pages need.
/// </summary>
public class DORVODORWebViewEffect : RoutingEffect
{
}
