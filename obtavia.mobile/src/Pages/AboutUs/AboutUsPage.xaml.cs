/*
 * Code-behind for an about page whose constructor only builds the XAML-declared interface.
 */
using obtavia.mobile.Core.Navigation;


namespace obtavia.mobile.Pages.AboutUs;

public partial class AboutUsPage : IDefineViewModel<AboutUsViewModel>
{
    /// <summary>
    /// Holds no data and takes no constructor arguments.
    /// </summary>
    public class InputModel
    {
        public InputModel()
        {
        }
    }

    public AboutUsPage()
    {
        InitializeComponent();
    }
}
