// Veri sunucusu yerine geçen küçük stand-in: ApiDataStore'un çağırdığı /login ve /rpc uçları,
// verilen SQLite dosyası üzerinde Core'un SqliteDataStore'u ile.
// Başlatma: dotnet run --project stubs/DataServer -- data.db --urls http://127.0.0.1:5000
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using Prilavel.Core;

namespace Prilavel.DataServer;

public static class Sunucu
{
    private static readonly JsonSerializerOptions Opt = new() { IncludeFields = true, PropertyNameCaseInsensitive = true };
    private static readonly object Kilit = new();

    public static void Main(string[] args) => Olustur(args).Run();

    /// <summary>İlk argüman veritabanı dosyası; --urls adresi ASP.NET'in kendi ayarından okunur.</summary>
    public static WebApplication Olustur(string[] args)
    {
        var dbYol = args.FirstOrDefault(a => !a.StartsWith("--") && !a.Contains("://")) ?? "data.db";
        args = args.Where(a => a != dbYol).ToArray(); // "/yol" komut satırı ayarı sanılmasın
        var store = new SqliteDataStore(dbYol);
        store.Initialize();
        if (store.GetKullanicilar().Count == 0)
            store.AddKullanici(new Kullanici { KullaniciAdi = "admin", Sifre = "admin", Rol = Rol.Admin, AcikEkranlar = "" });

        var oturumlar = new ConcurrentDictionary<string, string>();
        var app = WebApplication.CreateBuilder(args).Build();

        app.MapPost("/login", async (HttpContext ctx) =>
        {
            using var doc = await JsonDocument.ParseAsync(ctx.Request.Body);
            string ad = doc.RootElement.GetProperty("user").GetString() ?? "";
            string sifre = doc.RootElement.GetProperty("pass").GetString() ?? "";
            var u = store.GetKullanicilar().FirstOrDefault(k =>
                string.Equals(k.KullaniciAdi, ad, StringComparison.OrdinalIgnoreCase) && k.SifreDogru(sifre));
            if (u is null) return Results.Unauthorized();
            var token = Guid.NewGuid().ToString("N");
            oturumlar[token] = u.KullaniciAdi;
            return Results.Text(JsonSerializer.Serialize(new { token, user = u }, Opt), "application/json");
        });

        app.MapPost("/rpc", async (HttpContext ctx) =>
        {
            if (!oturumlar.TryGetValue(ctx.Request.Headers["X-Token"].ToString(), out var kullanici))
                return Results.Unauthorized();
            using var doc = await JsonDocument.ParseAsync(ctx.Request.Body);
            var ad = doc.RootElement.GetProperty("method").GetString();
            var argJson = doc.RootElement.TryGetProperty("args", out var a) ? a.EnumerateArray().ToArray() : [];
            var m = typeof(IDataStore).GetMethods()
                .FirstOrDefault(x => x.Name == ad && x.GetParameters().Length == argJson.Length);
            if (m is null) return Results.BadRequest("Bilinmeyen metot: " + ad);
            try
            {
                var prm = m.GetParameters().Select((p, i) => argJson[i].Deserialize(p.ParameterType, Opt)).ToArray();
                object? sonuc;
                lock (Kilit)
                {
                    SqliteDataStore.GirenAd = kullanici;
                    sonuc = m.Invoke(store, BindingFlags.DoNotWrapExceptions, null, prm, null);
                }
                return m.ReturnType == typeof(void) ? Results.Ok()
                    : Results.Text(JsonSerializer.Serialize(sonuc, m.ReturnType, Opt), "application/json");
            }
            catch (Exception ex)
            {
                return Results.Text(ex.Message, statusCode: 500);
            }
        });
        return app;
    }
}
