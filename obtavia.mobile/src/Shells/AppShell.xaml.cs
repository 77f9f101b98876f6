/*
 * Shell that shows one given page instance through its ShellContent template.
 */
namespace obtavia.mobile.Shells;

public partial class AppShell : Shell
{
    public AppShell(Page page)
    {
        InitializeComponent();

        ShellContent.ContentTemplate = new DataTemplate(() => page);
    }
}
