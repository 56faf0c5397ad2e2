/*
 * Maps a bool to one of two fixed display labels and converts back by exact match on the true
 * label.
 */
using System.Globalization;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Converters;

/// <summary>
/// Converter for Bool values to on/off string for display
/// </summary>
public class BoolToOnOffStringConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        if (value is bool boolValue)
        {
            return boolValue ? "Вкл" : "Выкл";
        }

        // Non-bool input, including null, shows the same label as false.
        return "Выкл";
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        if (value is string stringValue)
        {
            // Any other string converts back to false.
            return stringValue == "Вкл";
        }

        return false;
    }
}
