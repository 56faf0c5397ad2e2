/*
 * Converts DateTime values for System.Text.Json: reading parses the JSON string with
 * DateTime.Parse, and writing emits an invariant-culture string.
 */
namespace LordaVel.Helpers;

public class CustomDateTimeConverter : System.Text.Json.Serialization.JsonConverter<DateTime>
{
    /// <summary>
    /// Written values carry no fractional seconds and no offset or zone designator.
    /// </summary>
    private readonly string _format = "yyyy-MM-ddTHH:mm:ss";
    
    public override DateTime Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
    {
        return DateTime.Parse(reader.GetString()!);
    }
    
    public override void Write(System.Text.Json.Utf8JsonWriter writer, DateTime value, System.Text.Json.JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString(_format, System.Globalization.CultureInfo.InvariantCulture));
    }
}
