using System.Globalization;
using Microsoft.Maui.Controls;

namespace LordaVel.Infrastructure.Base.Converters;

/// <summary>
/// Converter for Horizontal size changes
/// </summary>
public class HalfWidthConverter : IValueConverter
{
    public object? Convert(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        if (value is double width)
        {
            // Отнимаем padding контейнера (по 8px с каждой стороны = 16px)
            // и делим на 2 для двух колонок
            double padding = 16;
            // Example: width 400 gives (400 - 16) / 2 = 192. Widths below 16 give a negative
            // result.
            return (width - padding) / 2;
        }
        return 0;
    }

    public object? ConvertBack(object? value, Type? targetType, object? parameter, CultureInfo? culture)
    {
        throw new NotImplementedException();
    }
}
