namespace obtavia.mobile.Core.DataStoreRelated;

/// <summary>
/// The documents a unit of work reads and saves.
/// </summary>
public interface IDocumentSession
{
    /// <summary>
    /// The store's one instance of T: the saved one, or a new one when none was ever saved.
    /// </summary>
    T Get<T>() where T : class, new();

    /// <summary>
    /// Makes document the store's instance of its type; an empty Guid Id is given a new identity.
    /// </summary>
    void Save<T>(T document) where T : class;

    Task CompletedTask { get; }
}
