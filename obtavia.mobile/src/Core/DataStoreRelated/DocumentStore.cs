using System.Collections.Concurrent;
using obtavia.mobile.Core.SerializationRelated;

namespace obtavia.mobile.Core.DataStoreRelated;

/// <summary>
/// A document store kept as one JSON file per type in the app's data folder. Get hands out the same
/// instance for the life of the app, so a document read in one unit of work and changed in a later one is
/// still written; every unit of work writes back the changed documents when its body ends.
/// </summary>
public class DocumentStore : IDocumentStore, IDocumentSession
{
    private readonly ISerializationManager serializationManager;
    private readonly string folder;
    private readonly ConcurrentDictionary<Type, object> documents = new();
    private readonly ConcurrentDictionary<Type, string> writtenJson = new();

    public DocumentStore(ISerializationManager serializationManager, string folder)
    {
        this.serializationManager = serializationManager ?? throw new ArgumentNullException(nameof(serializationManager));
        this.folder = folder ?? throw new ArgumentNullException(nameof(folder));
    }

    public Task CompletedTask => Task.CompletedTask;

    public void UnitOfWork(Action<IDocumentSession> work)
    {
        try
        {
            work(this);
        }
        finally
        {
            writeChanged();
        }
    }

    public async Task UnitOfWorkAsync(Func<IDocumentSession, Task> work)
    {
        try
        {
            await work(this);
        }
        finally
        {
            writeChanged();
        }
    }

    public T Get<T>() where T : class, new()
    {
        return (T)documents.GetOrAdd(typeof(T), type =>
        {
            var path = pathFor(type);
            if (!File.Exists(path))
                return new T();

            var json = File.ReadAllText(path);
            writtenJson[type] = json;
            return serializationManager.Deserialize<T>(json);
        });
    }

    public void Save<T>(T document) where T : class
    {
        var id = typeof(T).GetProperty("Id");
        if (id?.PropertyType == typeof(Guid) && (Guid)id.GetValue(document)! == Guid.Empty)
            id.SetValue(document, Guid.NewGuid());

        documents[typeof(T)] = document;
    }

    private void writeChanged()
    {
        Directory.CreateDirectory(folder);
        foreach (var (type, document) in documents)
        {
            var json = serializationManager.Serialize(document);
            if (writtenJson.TryGetValue(type, out var written) && written == json)
                continue;

            File.WriteAllText(pathFor(type), json);
            writtenJson[type] = json;
        }
    }

    private string pathFor(Type type) => Path.Combine(folder, type.Name + ".json");
}
