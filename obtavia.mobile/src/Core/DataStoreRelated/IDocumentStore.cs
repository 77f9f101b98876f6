namespace obtavia.mobile.Core.DataStoreRelated;

/// <summary>
/// Keeps one document per type; documents are read and changed only inside a unit of work.
/// </summary>
public interface IDocumentStore
{
    void UnitOfWork(Action<IDocumentSession> work);
    Task UnitOfWorkAsync(Func<IDocumentSession, Task> work);
}
