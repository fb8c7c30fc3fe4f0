using System.Globalization;

namespace Common.Utils;

/// <summary>
/// Parses text with the invariant culture; blank or invalid text gives the default.
/// </summary>
public static class ParserUtils
{
    public static double ParseDoubleOrDefault(string? value, double defaultValue)
    {
        return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : defaultValue;
    }

    public static int ParseIntOrDefault(string? value, int defaultValue)
    {
        return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : defaultValue;
    }

    public static decimal ParseDecimalOfDefault(string? value, decimal defaultValue)
    {
        return decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : defaultValue;
    }

    /// <summary>
    /// The text must match the format exactly; the result is in UTC.
    /// </summary>
    public static DateTime ParseDateTimeOrDefault(string? value, DateTime defaultValue, string format)
    {
        return DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture,
            DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var result) ? result : defaultValue;
    }
}
