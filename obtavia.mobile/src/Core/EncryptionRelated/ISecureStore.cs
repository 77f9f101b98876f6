namespace obtavia.mobile.Core.EncryptionRelated;

/// <summary>
/// Values kept encrypted on the device.
/// </summary>
public interface ISecureStore
{
    Task Store(string key, string value);
    Task<string?> Retrieve(string key);
    void Delete(string key);
    Task<bool> IsAvailable();
}
