using Microsoft.Extensions.Logging;

namespace obtavia.mobile.Core.ExtensionMethods;

public static class ShellItemExtensions
{
    /// <summary>
    /// The item whose content has the route; Shell wraps each ShellContent in an implicit item. Null, and a
    /// log line, when no item has it.
    /// </summary>
    public static ShellItem? GetChangeItem(this ShellItem current, IList<ShellItem> items, string route, ILogger logger)
    {
        var item = items.FirstOrDefault(x => x.Items.SelectMany(section => section.Items).Any(content => content.Route == route));
        if (item is null)
            logger.LogInformation("Flyout / No item has the route {Route}; staying on {Current}", route, current?.Title);

        return item;
    }
}
