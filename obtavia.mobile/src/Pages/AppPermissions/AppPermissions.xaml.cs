/*
 * Code-behind for a MAUI page that builds its XAML view and declares an empty nested input model.
 */
using Microsoft.Maui.Controls;

namespace obtavia.mobile.Pages.AppPermissions
{
    public partial class AppPermissions : ContentPage
    {

        public AppPermissions()
        {
            InitializeComponent();
        }

        public class InputModel
        {
        }
    }
}
