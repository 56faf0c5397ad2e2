using System.Globalization;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Converters;

/// <summary>
/// Converter for Bool values to gender index for Picker
/// </summary>
public class BoolToGenderIndexConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        if (value is bool boolValue)
        {
            return boolValue ? 0 : 1; // 0 - Male, 1 - Female
        }

        // Null or non-bool input maps to index 0, the same as true.
        return 0;
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        if (value is int intValue)
        {
            // Any index other than 0, including -1 for no selection, converts back to false.
            return intValue == 0; // 0 - Male (true), 1 - Female (false)
        }

        return false;
    }
}
