using Microsoft.Maui.Storage;

namespace obtavia.mobile.Core.EncryptionRelated;

/// <summary>
/// The device's secure storage.
/// </summary>
public class SecureStore : ISecureStore
{
    public Task Store(string key, string value) => SecureStorage.Default.SetAsync(key, value);

    public Task<string?> Retrieve(string key) => SecureStorage.Default.GetAsync(key);

    public void Delete(string key) => SecureStorage.Default.Remove(key);

    /// <summary>
    /// False where the device gives no secure storage.
    /// </summary>
    public async Task<bool> IsAvailable()
    {
        try
        {
            await SecureStorage.Default.GetAsync(nameof(IsAvailable));
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
