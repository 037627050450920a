/*
 * Drives SqliteDataStore against a fresh SQLite file per test and checks what each call leaves
 * behind. Every test starts with Yeni, which creates and initializes a uniquely named database and
 * points Say at it, so Say must run after Yeni. Say counts or writes rows directly when the
 * store's own queries would not show them. Several tests set the static SqliteDataStore.GirenAd
 * and expect it back as GirenKullanici on saved rows; the assembly attribute turns off test
 * parallelization, so tests run one at a time. HakedisVerisi builds one scenario that the payment,
 * period and productivity tests all compute on.
 */
using Prilavel.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prilavel.Tests;

/// <summary>SqliteDataStore, ekranların çağırdığı gibi, geçici bir veritabanı dosyası üzerinde.</summary>
public class VeriTests
{
    /// <summary>
    /// Path of the database made by the latest Yeni call; Say opens this path, so it always targets
    /// the current test's store.
    /// </summary>
    private string _yol = "";

    private SqliteDataStore Yeni()
    {
        // The GUID in "N" format gives a new file name on each call, so no test sees another
        // test's rows.
        _yol = Path.Combine(Path.GetTempPath(), $"prilavel_{Guid.NewGuid():N}.db");
        var s = new SqliteDataStore(_yol);
        // Tests rely on Initialize having created the schema before any Add call.
        s.Initialize();
        return s;
    }

    /// <summary>Arayüzden görünmeyen artık satırlar için doğrudan sayım.</summary>
    private long Say(string sql)
    {
        // This is a second connection, separate from the store, so it sees only what the store has
        // already written to the file.
        using var c = new Microsoft.Data.Sqlite.SqliteConnection("Data Source=" + _yol);
        c.Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        // SQLite returns integer results as Int64, hence the cast to long; a statement that yields
        // no value would make this cast throw.
        return (long)cmd.ExecuteScalar()!;
    }

    private static DateOnly T(int y, int a, int g) => new(y, a, g);

    [Fact]
    public void Santiyeler_EkleGuncelleAktifSil()
    {
        var s = Yeni();
        // A new database starts with no active site.
        Assert.Null(s.GetAktifSantiye());
        int a = s.AddSantiye(new Santiye { Ad = "A", Isveren = "İşveren", Sehir = "Ankara", Aktif = true });
        int b = s.AddSantiye(new Santiye { Ad = "B", Isveren = "X" });
        s.UpdateSantiye(new Santiye { Id = b, Ad = "B2", Isveren = "Y", Sehir = "İzmir" });
        Assert.Equal(("B2", "Y", "İzmir"), s.GetSantiyeler().Where(x => x.Id == b).Select(x => (x.Ad, x.Isveren, x.Sehir)).Single());
        // Adding B and updating it does not change which site is active, so A, added with Aktif =
        // true, stays active.
        Assert.Equal(a, s.GetAktifSantiye()!.Id);

        // SetAktif is exclusive: after it, only B has Aktif set.
        s.SetAktif(b);
        Assert.Equal(new[] { b }, s.GetSantiyeler().Where(x => x.Aktif).Select(x => x.Id));
        Assert.Equal("B2", s.GetAktifSantiye()!.Ad);

        // şantiye silinince ona bağlı kayıtlar da gider, öbür şantiyeninkiler kalır
        foreach (var sid in new[] { a, b })
        {
            // Each site gets one row of every dependent kind, so the delete below can be checked
            // for both what it removes and what it keeps.
            s.AddIsKalemi(new IsKalemi { SantiyeId = sid, Ad = "Kalıp", Birim = "m2" });
            s.AddKalfa(new Kalfa { SantiyeId = sid, Ad = "K" });
            s.AddPersonel(new Personel { SantiyeId = sid, Ad = "P" });
            s.AddNot(new Not { SantiyeId = sid, Tarih = T(2025, 1, 1), Metin = "n" });
            s.AddMedya(new Medya { SantiyeId = sid, Tarih = T(2025, 1, 1), DosyaYolu = "a.jpg", Tur = "Foto" });
            s.SetXGelir(sid, 2025, 1, 100);
        }
        s.DeleteSantiye(b);
        Assert.Equal(new[] { a }, s.GetSantiyeler().Select(x => x.Id));
        // Deleting the active site leaves no active site; A is not promoted in its place.
        Assert.Null(s.GetAktifSantiye());
        Assert.Empty(s.GetIsKalemleri(b)); Assert.Empty(s.GetKalfalar(b)); Assert.Empty(s.GetPersoneller(b));
        Assert.Empty(s.GetNotlar(b)); Assert.Empty(s.GetMedya(b)); Assert.Empty(s.GetXGelirler(b));
        Assert.Single(s.GetIsKalemleri(a)); Assert.Single(s.GetKalfalar(a)); Assert.Single(s.GetPersoneller(a));
        Assert.Single(s.GetNotlar(a)); Assert.Single(s.GetMedya(a)); Assert.Single(s.GetXGelirler(a));
    }

    [Fact]
    public void IsKalemleri_EkleGuncelleSil_TumunuSilImalatVeFiyatlariGoturur()
    {
        var s = Yeni();
        int sid = s.AddSantiye(new Santiye { Ad = "A" });
        int p1 = s.AddIsKalemi(new IsKalemi { SantiyeId = sid, PozNo = "15.150", Ad = "Kalıp", Birim = "m2", ToplamMetraj = 100, XBirimFiyat = 12.5m });
        int p2 = s.AddIsKalemi(new IsKalemi { SantiyeId = sid, Ad = "Demir", Birim = "ton" });
        // SantiyeId is left unset here; the update is still expected to keep the item under sid,
        // since GetIsKalemleri(sid) finds it.
        s.UpdateIsKalemi(new IsKalemi { Id = p1, PozNo = "15.151", Ad = "Kalıp 2", Birim = "m²", ToplamMetraj = 120, XBirimFiyat = 13 });
        var k = s.GetIsKalemleri(sid).First(x => x.Id == p1);
        Assert.Equal(("15.151", "Kalıp 2", "m²", 120m, 13m), (k.PozNo, k.Ad, k.Birim, k.ToplamMetraj, k.XBirimFiyat));
        s.DeleteIsKalemi(p2);
        Assert.Equal(new[] { p1 }, s.GetIsKalemleri(sid).Select(x => x.Id));

        int kid = s.AddKalfa(new Kalfa { SantiyeId = sid, Ad = "K" });
        s.SetKalfaFiyat(kid, p1, 10);
        s.AddImalat(new Imalat { Tarih = T(2025, 3, 1), IsKalemiId = p1, KalfaId = kid, Miktar = 5 });
        // Removing all items of a site is expected to also remove the Kalfa prices and Imalat rows
        // that point at them.
        s.DeleteTumIsKalemleri(sid);
        Assert.Empty(s.GetIsKalemleri(sid));
        Assert.Empty(s.GetKalfaFiyatlar(kid));
        // Counts the whole Imalat table, so leftover rows from any site or month would show up.
        Assert.Equal(0, Say("SELECT COUNT(*) FROM Imalat"));
    }

    [Fact]
    public void Kalfalar_VeFiyatlari()
    {
        var s = Yeni();
        int sid = s.AddSantiye(new Santiye { Ad = "A" });
        int p = s.AddIsKalemi(new IsKalemi { SantiyeId = sid, Ad = "Kalıp", Birim = "m2" });
        int k = s.AddKalfa(new Kalfa { SantiyeId = sid, Ad = "Ali", Brans = "Kalıpçı", TeminatOrani = 0.05m, KesSigorta = true });
        // The update overwrites every field rather than merging: KesSigorta is not set on this
        // object and so becomes false, while KesYemek and KesKkd become true.
        s.UpdateKalfa(new Kalfa { Id = k, Ad = "Ali Usta", Brans = "Demirci", TeminatOrani = 0.1m, KesYemek = true, KesKkd = true });
        var x = s.GetKalfalar(sid).Single();
        Assert.Equal(("Ali Usta", "Demirci", 0.1m, false, true, false, true), (x.Ad, x.Brans, x.TeminatOrani, x.KesSigorta, x.KesYemek, x.KesYatak, x.KesKkd));

        s.SetKalfaFiyat(k, p, 100);
        // SetKalfaFiyat upserts on the (Kalfa, item) pair: the second call replaces 100 with 120.5
        // and leaves a single row.
        s.SetKalfaFiyat(k, p, 120.5m);
        Assert.Equal(120.5m, s.GetKalfaFiyatlar(k).Single().BirimFiyat);
        s.DeleteKalfaFiyat(k, p);
        Assert.Empty(s.GetKalfaFiyatlar(k));

        s.SetKalfaFiyat(k, p, 90);
        // Deleting a Kalfa also removes its price rows, so the query by the old id returns
        // nothing.
        s.DeleteKalfa(k);
        Assert.Empty(s.GetKalfalar(sid));
        Assert.Empty(s.GetKalfaFiyatlar(k));
    }

    [Fact]
    public void Personel_KalfaliKalfasiz_SilinincePuantajiGider()
    {
        var s = Yeni();
        int sid = s.AddSantiye(new Santiye { Ad = "A" });
        int k = s.AddKalfa(new Kalfa { SantiyeId = sid, Ad = "K" });
        int p1 = s.AddPersonel(new Personel { SantiyeId = sid, Ad = "Usta", KalfaId = k, Kategori = "Kalıp" });
        int p2 = s.AddPersonel(new Personel { SantiyeId = sid, Ad = "Mühendis", Maasli = true, AylikMaas = 50000, GunlukOverhead = 300 });
        var m = s.GetPersoneller(sid).Single(x => x.Id == p2);
        Assert.Null(m.KalfaId);
        Assert.Equal((true, 50000m, 300m), (m.Maasli, m.AylikMaas, m.GunlukOverhead));
        Assert.Equal(k, s.GetPersoneller(sid).Single(x => x.Id == p1).KalfaId);

        // An update can clear KalfaId back to null, turning the person into one with no Kalfa.
        s.UpdatePersonel(new Personel { Id = p1, Ad = "Usta", KalfaId = null, Kategori = "Genel" });
        Assert.Null(s.GetPersoneller(sid).Single(x => x.Id == p1).KalfaId);

        s.SetPuantaj(p1, T(2025, 3, 2), PuantajDurum.Tam);
        s.SetPuantaj(p2, T(2025, 3, 2), PuantajDurum.Tam);
        // Deleting a person removes their Puantaj rows too; p2's row on the same day stays.
        s.DeletePersonel(p1);
        Assert.Equal(new[] { p2 }, s.GetPersoneller(sid).Select(x => x.Id));
        Assert.Equal(new[] { p2 }, s.GetPuantajAy(sid, 2025, 3).Select(x => x.PersonelId));
    }

    [Fact]
    public void Puantaj_VePrimGunleri()
    {
        var s = Yeni();
        int a = s.AddSantiye(new Santiye { Ad = "A" }), b = s.AddSantiye(new Santiye { Ad = "B" });
        int p = s.AddPersonel(new Personel { SantiyeId = a, Ad = "P" });
        int q = s.AddPersonel(new Personel { SantiyeId = b, Ad = "Q" });
        // GirenAd is static, so it must be set before the writes whose GirenKullanici should be
        // "ali".
        SqliteDataStore.GirenAd = "ali";
        s.SetPuantaj(p, T(2025, 3, 1), PuantajDurum.Tam);
        s.SetPuantaj(p, T(2025, 3, 2), PuantajDurum.Yarim);
        s.SetPuantaj(p, T(2025, 3, 3), PuantajDurum.Tam);
        // Writing Yok deletes the day's row instead of storing it, so day 3 disappears from the
        // month.
        s.SetPuantaj(p, T(2025, 3, 3), PuantajDurum.Yok);       // boş hücre siler
        // A second write for the same person and day replaces the first: day 1 ends as Yarim with
        // one row.
        s.SetPuantaj(p, T(2025, 3, 1), PuantajDurum.Yarim);     // aynı gün yeniden: tek kayıt
        s.SetPuantaj(p, T(2025, 4, 1), PuantajDurum.Tam);
        s.SetPuantaj(q, T(2025, 3, 1), PuantajDurum.Tam);
        var ay = s.GetPuantajAy(a, 2025, 3).OrderBy(x => x.Tarih).ToList();
        // Only March rows for site A remain: day 3 was cleared, the April row falls outside the
        // month, and q belongs to site B.
        Assert.Equal(new[] { (1, PuantajDurum.Yarim), (2, PuantajDurum.Yarim) }, ay.Select(x => (x.Tarih.Day, x.Durum)));
        Assert.All(ay, x => Assert.Equal("ali", x.GirenKullanici));

        s.SetPrimGun(p, 2025, 3, 4);
        // SetPrimGun also upserts per person and month, so 6.5 replaces 4.
        s.SetPrimGun(p, 2025, 3, 6.5m);
        s.SetPrimGun(q, 2025, 3, 2);
        Assert.Equal(new[] { (p, 6.5m) }, s.GetPrimGunler(a, 2025, 3));
        Assert.Empty(s.GetPrimGunler(a, 2025, 4));
        // A zero value removes the row rather than storing zero, so the month reads back empty.
        s.SetPrimGun(p, 2025, 3, 0);
        Assert.Empty(s.GetPrimGunler(a, 2025, 3));
    }

    [Fact]
    public void ImalatEkIsAvans_AyaGoreListeSilGirenKullanici()
    {
        var s = Yeni();
        int sid = s.AddSantiye(new Santiye { Ad = "A" });
        int p = s.AddIsKalemi(new IsKalemi { SantiyeId = sid, Ad = "Kalıp", Birim = "m2" });
        int k = s.AddKalfa(new Kalfa { SantiyeId = sid, Ad = "K" });
        SqliteDataStore.GirenAd = "veli";
        int i1 = s.AddImalat(new Imalat { Tarih = T(2025, 3, 10), IsKalemiId = p, KalfaId = k, Miktar = 12.5m, Konum = "B blok" });
        s.AddImalat(new Imalat { Tarih = T(2025, 4, 1), IsKalemiId = p, KalfaId = k, Miktar = 1 });
        int e1 = s.AddEkIs(new EkIsFisi { Tarih = T(2025, 3, 11), KalfaId = k, YevmiyeSayisi = 1.5m, Bedel = 1200, Aciklama = "Söküm" });
        s.AddEkIs(new EkIsFisi { Tarih = T(2025, 2, 28), KalfaId = k, YevmiyeSayisi = 1, Bedel = 1 });
        int a1 = s.AddAvans(new Avans { Tarih = T(2025, 3, 12), KalfaId = k, Tutar = 5000, Aciklama = "Nakit" });
        s.AddAvans(new Avans { Tarih = T(2026, 3, 12), KalfaId = k, Tutar = 1 });

        // Listings filter on both year and month: the April Imalat, the February EkIs and the 2026
        // Avans are each left out, so every list holds exactly one row.
        var im = s.GetImalatlar(sid, 2025, 3).Single();
        Assert.Equal((i1, 12.5m, "B blok", "veli"), (im.Id, im.Miktar, im.Konum, im.GirenKullanici));
        // GirenTarih is filled in on save even though the Imalat object never set it.
        Assert.NotNull(im.GirenTarih);
        var ek = s.GetEkIsler(sid, 2025, 3).Single();
        Assert.Equal((e1, 1.5m, 1200m, "Söküm", "veli"), (ek.Id, ek.YevmiyeSayisi, ek.Bedel, ek.Aciklama, ek.GirenKullanici));
        var av = s.GetAvanslar(sid, 2025, 3).Single();
        Assert.Equal((a1, 5000m, "Nakit", "veli"), (av.Id, av.Tutar, av.Aciklama, av.GirenKullanici));

        s.DeleteImalat(i1); s.DeleteEkIs(e1); s.DeleteAvans(a1);
        Assert.Empty(s.GetImalatlar(sid, 2025, 3)); Assert.Empty(s.GetEkIsler(sid, 2025, 3)); Assert.Empty(s.GetAvanslar(sid, 2025, 3));
        // Deletes touch only the given ids; the April Imalat is still there.
        Assert.Single(s.GetImalatlar(sid, 2025, 4));
    }

    [Fact]
    public void Demir_GirislerCapaGoreToplanir_DevirOncekiAyinKalani()
    {
        var s = Yeni();
        int sid = s.AddSantiye(new Santiye { Ad = "A" });
        int g1 = s.AddDemirGiris(new DemirGiris { SantiyeId = sid, Tarih = T(2025, 1, 5), Cap = "Ø12", Ton = 3 });
        s.AddDemirGiris(new DemirGiris { SantiyeId = sid, Tarih = T(2025, 1, 20), Cap = "Ø12", Ton = 2.5m });
        s.AddDemirGiris(new DemirGiris { SantiyeId = sid, Tarih = T(2025, 1, 7), Cap = "Ø16", Ton = 4 });
        s.AddDemirGiris(new DemirGiris { SantiyeId = sid, Tarih = T(2025, 2, 7), Cap = "Ø16", Ton = 9 });
        Assert.Equal(3, s.GetDemirGirisler(sid, 2025, 1).Count);
        s.SetDemirKalan(sid, 2024, 12, "Ø12", 1);     // Ocak'ın devri önceki yılın Aralık'ı
        s.SetDemirKalan(sid, 2024, 11, "Ø16", 7);     // iki ay önceki sayılmaz
        s.SetDemirKalan(sid, 2025, 1, "Ø12", 9);
        // One Kalan per site, month and diameter: 1.5 replaces 9.
        s.SetDemirKalan(sid, 2025, 1, "Ø12", 1.5m);   // ay + çap başına tek kalan

        // The values below follow Islenen = Devir + Gelen − Kalan. Ø12 in January gives 1
        // (December's Kalan) + 5.5 (3 + 2.5) − 1.5 = 5. Ø16 gives 0 + 4 − 0 = 4, because
        // November's 7 is two months back.
        var oz = s.DemirOzetHesapla(sid, 2025, 1).ToDictionary(o => o.Cap);
        Assert.Equal(new[] { "Ø12", "Ø16" }, oz.Keys.OrderBy(x => x));
        Assert.Equal((1m, 5.5m, 1.5m, 5m), (oz["Ø12"].Devir, oz["Ø12"].Gelen, oz["Ø12"].Kalan, oz["Ø12"].Islenen));
        Assert.Equal((0m, 4m, 0m, 4m), (oz["Ø16"].Devir, oz["Ø16"].Gelen, oz["Ø16"].Kalan, oz["Ø16"].Islenen));

        // February carries January's Kalan forward: Ø12 has Devir 1.5 and no deliveries, so 1.5 +
        // 0 − 0 = 1.5. The diameter still appears with no February rows. Ø16 has January Kalan 0,
        // so it is 0 + 9 − 0 = 9.
        var subat = s.DemirOzetHesapla(sid, 2025, 2).ToDictionary(o => o.Cap);
        Assert.Equal((1.5m, 0m, 1.5m), (subat["Ø12"].Devir, subat["Ø12"].Gelen, subat["Ø12"].Islenen));
        Assert.Equal(9m, subat["Ø16"].Islenen);

        s.DeleteDemirGiris(g1);
        // Without the 3-ton delivery, only the 2.5 delivery of January 20 remains for Ø12.
        Assert.Equal(2.5m, s.DemirOzetHesapla(sid, 2025, 1).Single(o => o.Cap == "Ø12").Gelen);
    }

    [Fact]
    public void NotlarMedyaGelirKullanicilar()
    {
        var s = Yeni();
        int sid = s.AddSantiye(new Santiye { Ad = "A" });
        SqliteDataStore.GirenAd = "ayşe";
        s.AddNot(new Not { SantiyeId = sid, Tarih = T(2025, 3, 1), Metin = "eski" });
        int n2 = s.AddNot(new Not { SantiyeId = sid, Tarih = T(2025, 3, 5), Metin = "yeni" });
        // Notes come back newest date first.
        Assert.Equal(new[] { "yeni", "eski" }, s.GetNotlar(sid).Select(n => n.Metin));
        Assert.Equal("ayşe", s.GetNotlar(sid)[0].GirenKullanici);
        s.DeleteNot(n2);
        Assert.Equal("eski", s.GetNotlar(sid).Single().Metin);

        int m = s.AddMedya(new Medya { SantiyeId = sid, Tarih = T(2025, 3, 1), DosyaYolu = @"C:\f\a.jpg", Tur = "Foto", Etiket = "Temel" });
        Assert.Equal((@"C:\f\a.jpg", "Foto", "Temel"), s.GetMedya(sid).Select(x => (x.DosyaYolu, x.Tur, x.Etiket)).Single());
        s.DeleteMedya(m);
        Assert.Empty(s.GetMedya(sid));

        s.SetXGelir(sid, 2025, 3, 1000);
        s.SetXGelir(sid, 2025, 3, 2500);
        s.SetXGelir(sid, 2025, 1, 10);
        // SetXGelir upserts per site, year and month, so 2500 replaces 1000; rows come back
        // ordered by month.
        Assert.Equal(new[] { (1, 10m), (3, 2500m) }, s.GetXGelirler(sid).Select(x => (x.Ay, x.Tutar)));

        int u = s.AddKullanici(new Kullanici { KullaniciAdi = "ali", Sifre = "1", Rol = Rol.TeknikOfis, AcikEkranlar = "Panel,Puantaj" });
        s.UpdateKullanici(new Kullanici { Id = u, KullaniciAdi = "ali", Sifre = "2", Rol = Rol.MerkezOfis, AcikEkranlar = "Panel", SaltGoruntu = true });
        var k = s.GetKullanicilar().Single();
        Assert.Equal((Rol.MerkezOfis, "Panel", true), (k.Rol, k.AcikEkranlar, k.SaltGoruntu));
        // şifre düz metin değil tuzlu özet olarak saklanır; özeti geri yazmak onu değiştirmez
        s.UpdateKullanici(k);
        // After the round trip the stored Sifre is not the plain "2", yet "2" still verifies and
        // the old "1" does not.
        Assert.Equal((false, true, false), (k.Sifre == "2", s.GetKullanicilar().Single().SifreDogru("2"), k.SifreDogru("1")));
        s.DeleteKullanici(u);
        Assert.Empty(s.GetKullanicilar());
        // eski veritabanında düz metin kalmış şifre açılışta özetlenir
        Say("INSERT INTO Kullanici(KullaniciAdi,Sifre,Rol,AcikEkranlar) VALUES('eski','gizli',0,''); SELECT changes();");
        // Initialize is called a second time on an existing database; it is expected to keep the
        // data and convert the plain-text password.
        s.Initialize();
        var e = s.GetKullanicilar().Single();
        Assert.Equal((false, true), (e.Sifre == "gizli", e.SifreDogru("gizli")));
    }

    /// <summary>İki kalfa, bir kalem; Mart'ta imalat, ek iş ve avans.</summary>
    private (SqliteDataStore S, int Sid, int Poz, int K1, int K2) HakedisVerisi()
    {
        var s = Yeni();
        int sid = s.AddSantiye(new Santiye { Ad = "A" });
        int poz = s.AddIsKalemi(new IsKalemi { SantiyeId = sid, Ad = "Kalıp", Birim = "m2" });
        // This second item gets no Kalfa price, so its Imalat counts at a unit price of 0.
        int poz2 = s.AddIsKalemi(new IsKalemi { SantiyeId = sid, Ad = "Sıva", Birim = "m2" });
        int k1 = s.AddKalfa(new Kalfa { SantiyeId = sid, Ad = "Ali", TeminatOrani = 0.05m });
        int k2 = s.AddKalfa(new Kalfa { SantiyeId = sid, Ad = "Veli", TeminatOrani = 0.1m });
        s.SetKalfaFiyat(k1, poz, 400.33m);
        s.AddImalat(new Imalat { Tarih = T(2025, 3, 3), IsKalemiId = poz, KalfaId = k1, Miktar = 10 });
        s.AddImalat(new Imalat { Tarih = T(2025, 3, 4), IsKalemiId = poz, KalfaId = k1, Miktar = 2.5m });
        s.AddImalat(new Imalat { Tarih = T(2025, 3, 4), IsKalemiId = poz2, KalfaId = k1, Miktar = 7 });   // fiyatsız
        // The January Imalat and k2's December 2024 Avans are outside March; they matter only to
        // the period and total tests.
        s.AddImalat(new Imalat { Tarih = T(2025, 1, 4), IsKalemiId = poz, KalfaId = k1, Miktar = 4 });
        s.AddEkIs(new EkIsFisi { Tarih = T(2025, 3, 5), KalfaId = k1, YevmiyeSayisi = 2.5m, Bedel = 1200, Aciklama = "Söküm" });
        s.AddAvans(new Avans { Tarih = T(2025, 3, 6), KalfaId = k1, Tutar = 2000 });
        s.AddAvans(new Avans { Tarih = T(2024, 12, 6), KalfaId = k2, Tutar = 100 });
        return (s, sid, poz, k1, k2);
    }

    [Fact]
    public void Hakedis_KalfaFiyatiEkIsTeminatAvansNet()
    {
        var (s, sid, _, k1, k2) = HakedisVerisi();
        var h = s.HakedisHesapla(sid, 2025, 3).ToDictionary(x => x.KalfaId);
        // 12.5 × 400.33 = 5004.125; fiyatsız kalem 0
        Assert.Equal(5004.125m, h[k1].ImalatTutari);
        Assert.Equal(3000m, h[k1].EkIsTutari);
        // Teminat is taken on the Imalat amount only and rounded to two places: 5004.125 × 0.05 =
        // 250.20625, which gives 250.21. Taking it on the 8004.125 gross would give 400.21
        // instead.
        Assert.Equal(250.21m, h[k1].Teminat);
        Assert.Equal(2000m, h[k1].Avans);
        // Net = Brut (Imalat + EkIs = 8004.125) − Teminat − Avans = 5753.915.
        Assert.Equal(8004.125m - 250.21m - 2000m, h[k1].Net);
        // k2 has no March activity yet still appears with zeros; its December Avans is not carried
        // into March.
        Assert.Equal((0m, 0m, 0m), (h[k2].Brut, h[k2].Teminat, h[k2].Net));

        // The detail list, unlike the summary, holds only Kalfas with activity in the month, so
        // only k1 is in it.
        var d = s.HakedisDetayHesapla(sid, 2025, 3).Single();
        Assert.Equal(k1, d.KalfaId);
        Assert.Equal(new[] { ("Kalıp", 12.5m, 400.33m), ("Sıva", 7m, 0m) }, d.Kalemler.Select(x => (x.PozAd, x.Miktar, x.BirimFiyat)).OrderBy(x => x.PozAd));
        Assert.Equal((3000m, 250.21m, 2000m, h[k1].Net), (d.EkIsTutari, d.Teminat, d.Avans, d.Net));
        Assert.Empty(s.HakedisDetayHesapla(sid, 2025, 2));
    }

    [Fact]
    public void Hakedis_DonemlerVeImalatToplamlari()
    {
        var (s, sid, poz, _, _) = HakedisVerisi();
        // Periods are the distinct year and month pairs that have entries, in ascending order.
        // Here they come from k2's December Avans, the January Imalat and the March rows.
        Assert.Equal(new[] { (2024, 12), (2025, 1), (2025, 3) }, s.GetDonemler(sid));
        var top = s.GetImalatToplamlari(sid);
        // Totals span all months: 10 + 2.5 + 4 = 16.5 for the first item, and the priced-less item
        // holds 7.
        Assert.Equal(16.5m, top[poz]);
        Assert.Equal(2, top.Count);
    }

    [Fact]
    public void Verimlilik_ImalatYapanKalfalarinEkipAdamGunu()
    {
        var (s, sid, _, k1, k2) = HakedisVerisi();
        int u1 = s.AddPersonel(new Personel { SantiyeId = sid, Ad = "U1", KalfaId = k1 });
        int u2 = s.AddPersonel(new Personel { SantiyeId = sid, Ad = "U2", KalfaId = k1 });
        int v1 = s.AddPersonel(new Personel { SantiyeId = sid, Ad = "V1", KalfaId = k2 });
        int d = s.AddPersonel(new Personel { SantiyeId = sid, Ad = "Bağımsız" });
        // Only people under Kalfas with March Imalat count: u1 gives 2 full days and u2 one half
        // day, for 2.5. u2's April day, v1 under k2 and the person with no Kalfa add nothing.
        s.SetPuantaj(u1, T(2025, 3, 3), PuantajDurum.Tam);
        s.SetPuantaj(u1, T(2025, 3, 4), PuantajDurum.Tam);
        s.SetPuantaj(u2, T(2025, 3, 4), PuantajDurum.Yarim);
        s.SetPuantaj(u2, T(2025, 4, 4), PuantajDurum.Tam);
        s.SetPuantaj(v1, T(2025, 3, 4), PuantajDurum.Tam);
        s.SetPuantaj(d, T(2025, 3, 4), PuantajDurum.Tam);
        var v = s.VerimlilikHesapla(sid, 2025, 3).Single(x => x.PozAd == "Kalıp");
        // Gercek is total Imalat per man-day: 12.5 / 2.5 = 5.
        Assert.Equal((12.5m, 2.5m, 5m), (v.ToplamImalat, v.AdamGun, v.Gercek));
        // Both items with March Imalat get a row; February has no Imalat, so it yields none.
        Assert.Equal(2, s.VerimlilikHesapla(sid, 2025, 3).Count);
        Assert.Empty(s.VerimlilikHesapla(sid, 2025, 2));
    }
}
