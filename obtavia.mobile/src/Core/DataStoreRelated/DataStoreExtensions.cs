using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;
using obtavia.mobile.Core.SerializationRelated;

namespace obtavia.mobile.Core.DataStoreRelated;

public static class DataStoreExtensions
{
    /// <summary>
    /// One store for the app, kept in the "documents" folder of the app's data directory.
    /// </summary>
    public static MauiAppBuilder AddDataStore(this MauiAppBuilder source)
    {
        source.Services.AddSingleton<IDocumentStore>(provider => new DocumentStore(
            provider.GetRequiredService<ISerializationManager>(),
            Path.Combine(FileSystem.AppDataDirectory, "documents")));

        return source;
    }
}
