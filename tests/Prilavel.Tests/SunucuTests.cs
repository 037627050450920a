/*
 * Starts the data server from Sunucu.Olustur on a fresh temporary SQLite file and drives it
 * through ApiDataStore: a failed login, a case-insensitive login, a chain of writes, reads checked
 * against a direct SqliteDataStore on the same file, and a call with an unknown token.
 */
using System.Text.Json;
using Prilavel.App;
using Prilavel.Core;
using Prilavel.DataServer;
using Xunit;

namespace Prilavel.Tests;

/// <summary>Sunucu modu: ApiDataStore, veri sunucusu stand-in'ine geçici bir veritabanı üzerinden bağlanır.</summary>
public class SunucuTests
{
    /// <summary>
    /// IncludeFields puts public fields into the JSON text as well, so two results can be compared
    /// as plain strings.
    /// </summary>
    private static string J(object o) => JsonSerializer.Serialize(o, new JsonSerializerOptions { IncludeFields = true });

    [Fact]
    public async Task ApiDataStore_GirisVeVeriIsleri()
    {
        var db = Path.Combine(Path.GetTempPath(), $"prilavel_sunucu_{Guid.NewGuid():N}.db");
        // The database path is the only argument without "--" or "://", so Olustur takes it as the
        // file. Port 0 lets the system pick a free port, which is why the address is read from
        // app.Urls after StartAsync.
        await using var app = Sunucu.Olustur(new[] { db, "--urls", "http://127.0.0.1:0" });
        await app.StartAsync();
        var url = app.Urls.First();

        var hata = Assert.Throws<Exception>(() => ApiDataStore.Login(url, "admin", "yanlis"));
        Assert.Equal("Kullanıcı adı veya şifre hatalı.", hata.Message);
        // "ADMIN" matches because /login compares user names with OrdinalIgnoreCase; the empty
        // database was seeded with admin/admin.
        var (token, me) = ApiDataStore.Login(url, "ADMIN", "admin");
        Assert.Equal(("admin", Rol.Admin), (me.KullaniciAdi, me.Rol));

        IDataStore api = new ApiDataStore(url, token);
        int sid = api.AddSantiye(new Santiye { Ad = "Şantiye", Isveren = "İşveren" });
        api.SetAktif(sid);
        Assert.Equal("Şantiye", api.GetAktifSantiye()!.Ad);
        int k = api.AddKalfa(new Kalfa { SantiyeId = sid, Ad = "Ali", TeminatOrani = 0.05m });
        int p = api.AddPersonel(new Personel { SantiyeId = sid, Ad = "Usta", KalfaId = k });
        api.SetPuantaj(p, new DateOnly(2025, 3, 3), PuantajDurum.Tam);
        api.SetPrimGun(p, 2025, 3, 2.5m);
        int poz = api.AddIsKalemi(new IsKalemi { SantiyeId = sid, Ad = "Kalıp", Birim = "m2" });
        api.SetKalfaFiyat(k, poz, 400);
        api.AddImalat(new Imalat { Tarih = new DateOnly(2025, 3, 4), IsKalemiId = poz, KalfaId = k, Miktar = 12.5m });

        var yerel = new SqliteDataStore(db);
        Assert.Equal(J(yerel.HakedisHesapla(sid, 2025, 3)), J(api.HakedisHesapla(sid, 2025, 3)));
        // 12.5 m2 at a price of 400 gives 5000.
        Assert.Equal(5000m, api.HakedisHesapla(sid, 2025, 3).Single().ImalatTutari);
        Assert.Equal(new[] { (p, 2.5m) }, api.GetPrimGunler(sid, 2025, 3));
        Assert.Equal(new[] { (2025, 3) }, api.GetDonemler(sid));
        Assert.Equal(12.5m, api.GetImalatToplamlari(sid)[poz]);
        Assert.Equal(PuantajDurum.Tam, api.GetPuantajAy(sid, 2025, 3).Single().Durum);
        // /rpc sets SqliteDataStore.GirenAd to the session's user before each call, so the record
        // carries "admin".
        Assert.Equal("admin", api.GetImalatlar(sid, 2025, 3).Single().GirenKullanici);

        var yanlis = new ApiDataStore(url, "yanlis-token");
        // An unknown token gets 401 from /rpc, which the test expects to surface as an error
        // starting with "Sunucu hatası".
        Assert.StartsWith("Sunucu hatası", Assert.Throws<Exception>(() => yanlis.GetSantiyeler()).Message);
        await app.StopAsync();
    }
}
