/*
 * Data for a dashboard button: title, icon, tap action and a messages flag. The virtual members
 * let subclasses supply fixed values.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace obtavia.mobile.Core.AppAccessRelated.DashboardButtons
{
    public class DashboardButton
    {
        public virtual string Title { get; set; }

        public virtual FontImageSource IconSource { get; set; }

        public bool IsMyMessages { get; set; }

        public virtual Func<Task> OnTapAction { get; set; }
    }
}
