/*
 * ICommand extended with an awaitable execute and a can-execute check that take no parameter.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace obtavia.mobile.Core.AsyncRelated.AsyncCommand
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();

        bool CanExecute();
    }
}
