/*
 * Turns a city name and a date into a one-line Turkish weather summary using two HTTP calls:
 * geocoding to get coordinates, then a daily forecast for that single day. Empty input, no
 * geocoding match or no daily data return an empty string. Network, timeout and JSON errors are
 * not caught here; CiktilarView's caller catches them.
 */
using System.Globalization;
using System.Net.Http;
using System.Text.Json;

namespace Prilavel.App;

// Rapordaki Hava alanı için şehir ve tarihe göre günlük hava özeti.
// Ücretsiz, anahtarsız: Open-Meteo (open-meteo.com).
public static class Weather
{
    /// <summary>
    /// One shared client serves every call; a request exceeding 12 seconds is cancelled and throws.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(12) };

    public static async Task<string> GetirAsync(string sehir, DateOnly tarih)
    {
        if (string.IsNullOrWhiteSpace(sehir)) return "";
        // 1) şehri koordinata çevir (en iyi eşleşen)
        var g = await Http.GetStringAsync(
            $"https://geocoding-api.open-meteo.com/v1/search?name={Uri.EscapeDataString(sehir)}&count=1&language=tr&format=json");
        using var gd = JsonDocument.Parse(g);
        // Both a missing "results" property and an empty array mean the city was not found.
        if (!gd.RootElement.TryGetProperty("results", out var results) || results.GetArrayLength() == 0)
            return "";
        var first = results[0];
        // Only the first, best-ranked match is used; GetProperty throws if a field is absent.
        double lat = first.GetProperty("latitude").GetDouble();
        double lon = first.GetProperty("longitude").GetDouble();

        // 2) o günün özeti
        var tarihT = tarih.ToString("yyyy-MM-dd");
        var f = await Http.GetStringAsync(
            $"https://api.open-meteo.com/v1/forecast?latitude={lat.ToString(CultureInfo.InvariantCulture)}" +
            $"&longitude={lon.ToString(CultureInfo.InvariantCulture)}" +
            $"&daily=weather_code,temperature_2m_max,temperature_2m_min&timezone=auto" +
            $"&start_date={tarihT}&end_date={tarihT}");
        using var fd = JsonDocument.Parse(f);
        var r = fd.RootElement;
        if (!r.TryGetProperty("daily", out var daily)) return "";
        var codes = daily.GetProperty("weather_code");
        if (codes.GetArrayLength() == 0) return "";
        int code = codes[0].GetInt32();
        double max = daily.GetProperty("temperature_2m_max")[0].GetDouble();
        double min = daily.GetProperty("temperature_2m_min")[0].GetDouble();
        // Example: max 18.4 and min 9.2 give (27.6)/2 = 13.8, rounded to 14, producing "Açık, 14°C
        // (9°–18°)" for code 0.
        double ort = Math.Round((max + min) / 2);
        return $"{Aciklama(code)}, {ort}°C ({Math.Round(min)}°–{Math.Round(max)}°)";
    }

    /// <summary>
    /// Maps WMO weather codes from the forecast API to Turkish labels; any unlisted code shows "—".
    /// </summary>
    private static string Aciklama(int c) => c switch
    {
        0 => "Açık",
        1 => "Az bulutlu",
        2 => "Parçalı bulutlu",
        3 => "Çok bulutlu / kapalı",
        45 or 48 => "Sisli",
        51 or 53 or 55 => "Çisenti",
        56 or 57 => "Dondurucu çisenti",
        61 or 63 or 65 => "Yağmurlu",
        66 or 67 => "Dondurucu yağmur",
        71 or 73 or 75 => "Karlı",
        77 => "Kar taneli",
        80 or 81 or 82 => "Sağanak yağışlı",
        85 or 86 => "Kar sağanağı",
        95 => "Gök gürültülü",
        96 or 99 => "Dolu / gök gürültülü",
        _ => "—"
    };
}
