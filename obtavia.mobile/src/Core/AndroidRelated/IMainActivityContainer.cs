/*
 * Holds the Android activity that native dialogs are shown against.
 */
using Android.App;

namespace obtavia.mobile.Core.AndroidRelated
{
    public interface IMainActivityContainer
    {
        Activity Value { get; set; }
    }
}
