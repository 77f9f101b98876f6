/*
 * ICommand extended with an awaitable execute and a can-execute check that take a typed parameter.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace obtavia.mobile.Core.AsyncRelated.AsyncCommand
{
    public interface IAsyncCommand<in T> : ICommand
    {
        Task ExecuteAsync(T parameter);

        bool CanExecute(T parameter);
    }
}
