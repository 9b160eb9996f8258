/*
 * Converts dates to and from JSON as numeric seconds counted from a fixed UTC reference, and
 * writes GUIDs as upper-case strings in a format taken from the string table. Both converters are
 * registered in one shared options instance, along with camel-case property names and omission of
 * null values when writing.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using App.Resources;

namespace Board;

internal sealed class ReferenceDateConverter : JsonConverter<DateTime>
{
    /// <summary>
    /// Read adds the stored double to this reference, so 86400 reads back as 2001-01-02 00:00 UTC
    /// with Utc kind. Write converts the value to UTC first, then subtracts, so fractional seconds
    /// survive as far as a double allows.
    /// </summary>
    private static readonly DateTime Reference = new(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    public override DateTime Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
        => Reference.AddSeconds(reader.GetDouble());
    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
        => writer.WriteNumberValue((value.ToUniversalTime() - Reference).TotalSeconds);
}

internal sealed class GuidConverter : JsonConverter<Guid>
{
    public override Guid Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
        => Guid.Parse(reader.GetString()!);
    public override void Write(Utf8JsonWriter writer, Guid value, JsonSerializerOptions options)
        => writer.WriteStringValue(value.ToString(StringTable.CachedString940()).ToUpperInvariant());
}

internal static class JsonOptions
{
    public static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new ReferenceDateConverter(), new GuidConverter() }
    };
}
