/*
 * Holds a settable Android Activity reference behind the IMainActivityContainer interface.
 */
using Android.App;

namespace obtavia.mobile.Core.AndroidRelated
{
    public class MainActivityContainer : IMainActivityContainer
    {
        public Activity Value { get; set; }
    }
}
