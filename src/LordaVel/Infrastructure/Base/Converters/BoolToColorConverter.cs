using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace LordaVel.Infrastructure.Base.Converters;

/// <summary>
/// Converter for bool values to Color values
/// Returns green if True, transparent if False
/// Supports passing a custom color as converter parameter
/// </summary>
public class BoolToColorConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        if (value is bool boolValue && boolValue)
        {
            // If parameter is provided, use it as the color, otherwise use default green
            if (parameter is Color color)
                return color;
            
            // A parameter of any other type, such as a plain string, is ignored and green is used.
            return Colors.Green;
        }
        
        // Null or non-bool input is treated like false, so the element gets no visible color.
        return Colors.Transparent;
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        throw new NotImplementedException();
    }
}
