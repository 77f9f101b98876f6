// Stand-in for the phone's display and touch screen: reads the shown page as text and finds what a tap hits.
using System.Text;
using Microsoft.Maui.Controls.Internals;
using StandIn;

public static class Screens
{
    static Shell? flyout => AndroidPlatform.CurrentWindow?.Page is Shell { FlyoutBehavior: not FlyoutBehavior.Disabled } shell ? shell : null;

    /// <summary>The visible views of the shown page (and of the open flyout's footer), in order.</summary>
    static IEnumerable<Element> visible(Element? element)
    {
        // Only IsVisible hides a view here; views scrolled off screen or covered by others still
        // count as shown.
        if (element is null || element is VisualElement { IsVisible: false })
            yield break;
        yield return element;
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            foreach (var descendant in visible(child))
                yield return descendant;
    }

    static IEnumerable<Element> shown() => visible(AndroidPlatform.ShownPage).Concat(visible(flyout?.FlyoutFooter as Element));

    public static T? Find<T>(Func<T, bool> match) where T : Element => shown().OfType<T>().FirstOrDefault(match);

    public static Android.Webkit.WebView? WebView() => Find<WebView>(_ => true)?.Handler?.PlatformView as Android.Webkit.WebView;

    static bool same(string? text, string wanted) => string.Equals(text?.Trim(), wanted, StringComparison.OrdinalIgnoreCase);

    /// <summary>A tap on the toolbar item, button, tappable label or flyout item with that text.</summary>
    public static bool Tap(string text)
    {
        if (AndroidPlatform.ShownPage?.ToolbarItems.FirstOrDefault(t => same(t.Text, text)) is { } toolbarItem)
        {
            ((IMenuItemController)toolbarItem).Activate();
            return true;
        }
        // Buttons and toolbar items are found without checking IsEnabled, so a tap reaches a
        // disabled one, which a real touch would not.
        if (Find<Button>(b => same(b.Text, text)) is { } button)
        {
            ((IButtonController)button).SendClicked();
            return true;
        }
        if (Find<Label>(l => same(l.Text, text) && l.GestureRecognizers.OfType<TapGestureRecognizer>().Any()) is { } label)
        {
            var tap = label.GestureRecognizers.OfType<TapGestureRecognizer>().First();
            // Only the recognizer's Command runs; its Tapped event, which a real tap also raises,
            // is not fired.
            tap.Command?.Execute(tap.CommandParameter);
            return true;
        }
        if (flyout?.Items.FirstOrDefault(i => same(i.Title, text)) is { } item)
        {
            if (item is IMenuItemController menu)
                menu.Activate();
            else
                flyout.CurrentItem = item;
            return true;
        }
        return false;
    }

    public static string Render()
    {
        var page = AndroidPlatform.ShownPage;
        var text = new StringBuilder($"== {page?.Title}\n");
        if (page?.ToolbarItems.Count > 0)
            text.AppendLine("toolbar: " + string.Join(" ", page.ToolbarItems.Select(t => $"[{t.Text}]")));
        foreach (var element in shown())
        {
            switch (element)
            {
                case Label { Text: { Length: > 0 } label }:
                    text.AppendLine($"label: {label.Trim()}");
                    break;
                case Button button:
                    text.AppendLine($"button: {button.Text}");
                    break;
                case Switch toggle:
                    text.AppendLine($"switch: {(toggle.IsToggled ? "on" : "off")}");
                    break;
                case Entry entry:
                    text.AppendLine($"entry: {entry.Placeholder} = {entry.Text}");
                    break;
                case WebView { Handler.PlatformView: Android.Webkit.WebView web }:
                    text.AppendLine($"web: {web.Url} ({web.Title})");
                    if (web.Text.Length > 0)
                        text.AppendLine($"  text: {web.Text}");
                    foreach (var field in web.Fields)
                        text.AppendLine($"  field: {field}");
                    foreach (var link in web.Links)
                        text.AppendLine($"  link: {link.Text}");
                    break;
            }
        }
        if (flyout is not null)
            text.AppendLine("flyout: " + string.Join(" | ", flyout.Items.Select(i => i.Title)));
        return text.ToString();
    }
}
