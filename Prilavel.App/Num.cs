/*
 * Converts between Turkish-formatted number text and decimal values for the views' input boxes and
 * grid columns.
 */
using System.Globalization;

namespace Prilavel.App;

public static class Num
{
    public static decimal Dec(string s)
    {
        if (string.IsNullOrWhiteSpace(s)) return 0m;
        // TR biçimi (1.250,50): nokta binlik, virgül ondalık.
        s = s.Replace(" ", "").Replace(".", "").Replace(',', '.');
        // Blank or unparseable text yields 0 instead of an error, so callers store 0 for a bad
        // entry.
        return decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : 0m;
    }

    /// <summary>
    /// Groups thousands with dots and keeps at most two decimals, e.g. 1250.5 shows as "1.250,5 ₺".
    /// </summary>
    public static string Para(decimal v) => v.ToString("#,##0.##", new CultureInfo("tr-TR")) + " ₺";

    public static string Say(decimal v) => v.ToString("#,##0.##", new CultureInfo("tr-TR"));
}
