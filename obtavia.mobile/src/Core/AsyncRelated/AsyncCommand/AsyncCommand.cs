/*
 * Wraps a Func<Task> as an ICommand whose enabled state comes from an optional predicate, and is
 * true when there is none. The ICommand members ignore their parameter.
 */
namespace obtavia.mobile.Core.AsyncRelated.AsyncCommand;

/// <summary>
/// A command that runs an awaitable action, enabled while canExecute holds.
/// </summary>
public class AsyncCommand : IAsyncCommand
{
    private readonly Func<Task> execute;
    private readonly Func<bool>? canExecute;

    public AsyncCommand(Func<Task> execute, Func<bool>? canExecute = null)
    {
        this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        this.canExecute = canExecute;
    }

    public event EventHandler? CanExecuteChanged;

    public bool CanExecute() => canExecute?.Invoke() ?? true;

    public Task ExecuteAsync() => execute();

    /// <summary>
    /// Bound controls read canExecute again only when this is called, so callers raise it after the
    /// state the predicate reads has changed.
    /// </summary>
    public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

    bool System.Windows.Input.ICommand.CanExecute(object? parameter) => CanExecute();

    async void System.Windows.Input.ICommand.Execute(object? parameter) => await ExecuteAsync();
}
