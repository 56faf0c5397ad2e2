/*
 * Maps a bool to one of two fixed display labels, true to the first and false to the second, and
 * any non-bool, including null, to a third fallback label.
 */
using System.Globalization;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Converters;

/// <summary>
/// Converter for Bool values to gender string for display
/// </summary>
public class BoolToGenderStringConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        if (value is bool boolValue)
        {
            return boolValue ? "Мужской" : "Женский";
        }

        return "Не указан";
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        if (value is string stringValue)
        {
            // Only an exact match of the true label converts back to true; every other string or
            // non-string gives false.
            return stringValue == "Мужской";
        }

        return false;
    }
}
