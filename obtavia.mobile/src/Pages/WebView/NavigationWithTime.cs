/*
 * Records a URL with the local time it was created, so callers can ask whether that URL was seen
 * less than a given span ago.
 */
namespace obtavia.mobile.Pages.WebView;

public class NavigationWithTime
{
    private string url;
    private DateTime createdDate;

    public NavigationWithTime(string url)
    {
        this.url = url;
        createdDate = DateTime.Now;
    }

    public DateTime CreatedDate => createdDate;

    public string Url => url;

    public bool IsWithinTime(TimeSpan timeSpan)
    {
        return DateTime.Now - createdDate < timeSpan;
    }
}
