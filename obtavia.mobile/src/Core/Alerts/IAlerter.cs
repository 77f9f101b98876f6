/*
 * Contract for alert dialogs: one with a single dismiss button, and one that returns the user's
 * accept-or-cancel choice.
 */
using System.Threading.Tasks;

namespace obtavia.mobile.Core.Alerts
{
    public interface IAlerter
    {
        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
    }
}
