using System.Globalization;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Converters;

/// <summary>
/// Converter for bool values to stroke thickness values
/// Returns 2 if True, 0 if False
/// Supports passing a custom thickness as converter parameter
/// </summary>
public class BoolToStrokeThicknessConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        if (value is bool boolValue && boolValue)
        {
            // If parameter is provided, use it as the thickness, otherwise use default 2
            if (parameter is double widthValue)
                return widthValue;
            
            // Only a double parameter overrides the default. A parameter of another type, such as
            // a string, falls back to 2.
            return 2.0;
        }
        
        // Null or non-bool input is treated like false, so no stroke is drawn.
        return 0.0;
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        throw new NotImplementedException();
    }
}
