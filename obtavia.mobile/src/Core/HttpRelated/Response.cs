namespace obtavia.mobile.Core.HttpRelated;

/// <summary>
/// What a portal call gave back: the response data, or none when the call failed.
/// </summary>
public class Response<T>
{
    public T? ResponseDto { get; set; }

    public bool IsValid() => ResponseDto is not null;
}
