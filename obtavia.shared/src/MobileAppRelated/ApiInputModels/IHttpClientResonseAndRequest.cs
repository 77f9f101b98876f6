/*
 * Declares a contract exposing a readable and writable response of a generic type.
 */
namespace obtavia.shared.MobileAppRelated.ApiInputModels
{
    public interface IHttpClientResonseAndRequest<TReponse>
    {
        TReponse Response { get; set; }
    }
}
