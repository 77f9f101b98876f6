/*
 * Declares one parameterless asynchronous Execute step used for login.
 */
namespace obtavia.mobile.Core.LoginTasks;

public interface IAsyncLoginTask
{
    Task Execute();
}
