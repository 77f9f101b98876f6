/*
 * Declares a contract that maps input models or their types to URIs, with Get as the default
 * request type, and maps URIs back to models.
 */
using System;

namespace obtavia.shared.MobileAppRelated
{
    public interface IMobileUrlRegistry
    {
        Uri UriFor(object inputModel, HttpRequestType httpRequestType = HttpRequestType.Get);
        Uri UriFor<TInputModel>(HttpRequestType httpRequestType = HttpRequestType.Get);
        Uri GetAbsoluteUri(string relativeUrl);
        ResolveResult GetInputModel(Uri uri);
    }
}
