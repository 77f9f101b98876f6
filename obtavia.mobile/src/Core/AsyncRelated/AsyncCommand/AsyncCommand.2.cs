/*
 * Wraps a Func<T, Task> as an ICommand that is always enabled. The untyped ICommand members cast
 * their parameter to T and pass it to the typed members.
 */
namespace obtavia.mobile.Core.AsyncRelated.AsyncCommand;

/// <summary>
/// A command that runs an awaitable action on its typed parameter.
/// </summary>
public class AsyncCommand<T> : IAsyncCommand<T>
{
    private readonly Func<T, Task> execute;

    public AsyncCommand(Func<T, Task> execute)
    {
        this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
    }

    /// <summary>
    /// The accessors are empty because the enabled state never changes, so handlers are neither
    /// stored nor raised.
    /// </summary>
    public event EventHandler? CanExecuteChanged { add { } remove { } }

    public bool CanExecute(T parameter) => true;

    public Task ExecuteAsync(T parameter) => execute(parameter);

    bool System.Windows.Input.ICommand.CanExecute(object? parameter) => CanExecute((T)parameter!);

    async void System.Windows.Input.ICommand.Execute(object? parameter) => await ExecuteAsync((T)parameter!);
}
