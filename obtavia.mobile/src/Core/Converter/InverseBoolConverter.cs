/*
 * Negates a bound bool in both directions; any value that is not exactly true, null included,
 * becomes true.
 */
using System.Globalization;

namespace obtavia.mobile.Core.Converter;

public class InverseBoolConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not true;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => value is not true;
}
