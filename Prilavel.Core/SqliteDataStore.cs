/*
 * Keeps all of the program's construction-site data in one SQLite file and answers both plain
 * record reads and writes and the monthly calculations built on them. Every public method opens
 * its own connection through Open, runs parameterised SQL, maps rows to the model types and
 * disposes the connection, so the only state held between calls is the connection string and the
 * static GirenAd. Initialize must run before any other method, since it creates the tables and
 * adds the later columns those queries name. Dates are stored as yyyy-MM-dd text, which lets the
 * monthly reads filter with a LIKE pattern. The calculation methods (DemirOzetHesapla,
 * HakedisHesapla, HakedisDetayHesapla, VerimlilikHesapla) query nothing themselves: they combine
 * the results of the Get methods in memory.
 */
using Microsoft.Data.Sqlite;

namespace Prilavel.Core;

/// <summary>SQLite ile IDataStore.</summary>
public sealed class SqliteDataStore : IDataStore
{
    /// <summary>
    /// Built once in the constructor and reused by every Open call; it is the only per-instance
    /// state.
    /// </summary>
    private readonly string _connStr;
    public SqliteDataStore(string dbPath)
    {
        // The builder quotes the path into a valid connection string, so a path with spaces or
        // semicolons still works.
        _connStr = new SqliteConnectionStringBuilder { DataSource = dbPath }.ToString();
    }
    /// <summary>
    /// Returns an already opened connection that the caller owns and must dispose; every method
    /// takes it with a using declaration, so nothing stays open between calls.
    /// </summary>
    private SqliteConnection Open() { var c = new SqliteConnection(_connStr); c.Open(); return c; }

    /// <summary>
    /// Builds the LIKE pattern for one month: a zero-padded four-digit year, a two-digit month, a
    /// dash and a percent wildcard. It matches every day of that month only because D writes dates
    /// as yyyy-MM-dd.
    /// </summary>
    private static string AyDesen(int yil, int ay) => $"{yil:0000}-{ay:00}-%";
    /// <summary>
    /// Fixed yyyy-MM-dd text keeps stored dates sortable as strings, which the ORDER BY Tarih
    /// clauses and the substr(Tarih,1,7) grouping in GetDonemler rely on.
    /// </summary>
    private static string D(DateOnly d) => d.ToString("yyyy-MM-dd");
    /// <summary>
    /// Reads back what D wrote; a Tarih value it cannot parse throws a FormatException and stops
    /// the whole list read.
    /// </summary>
    private static DateOnly PD(string s) => DateOnly.Parse(s);
    /// <summary>
    /// The round-trip "o" format keeps the full time and its Kind. A null value is stored as an
    /// empty string rather than as NULL.
    /// </summary>
    private static string DtStr(DateTime? d) => d?.ToString("o") ?? "";
    /// <summary>
    /// Reverses DtStr: an empty or NULL-mapped string gives null, and RoundtripKind keeps the Kind
    /// that the "o" text recorded.
    /// </summary>
    private static DateTime? ParseDt(string? s) => string.IsNullOrEmpty(s) ? null : DateTime.Parse(s, null, System.Globalization.DateTimeStyles.RoundtripKind);

    /// <summary>
    /// Static, so one value is shared by every instance. Each Add and Set method stamps it into
    /// GirenKullanici, so it must hold the current user's name before any write, or rows are
    /// stamped with an empty name.
    /// </summary>
    public static string GirenAd = "";

    /// <summary>
    /// Safe to call on every start: each CREATE uses IF NOT EXISTS, and each ALTER runs in its own
    /// try so a column that already exists does not stop the rest. It ends by passing every user
    /// whose Sifre lacks Kullanici.OzetOnEk through UpdateKullanici, which stores
    /// Kullanici.SifreOzet of that value. This step must come after the SaltGoruntu ALTER, because
    /// GetKullanicilar selects that column.
    /// </summary>
    public void Initialize()
    {
        using var c = Open();
        c.Execute(@"CREATE TABLE IF NOT EXISTS Santiye(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, Ad TEXT, Isveren TEXT, Aktif INTEGER, Sehir TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS IsKalemi(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, SantiyeId INTEGER, PozNo TEXT, Ad TEXT,
    Birim TEXT, ToplamMetraj REAL, XBirimFiyat REAL);
CREATE TABLE IF NOT EXISTS Kalfa(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, SantiyeId INTEGER, Ad TEXT, Brans TEXT,
    TeminatOrani REAL, KesSigorta INTEGER, KesYemek INTEGER, KesYatak INTEGER, KesKkd INTEGER);
CREATE TABLE IF NOT EXISTS KalfaBirimFiyat(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, KalfaId INTEGER, IsKalemiId INTEGER, BirimFiyat REAL);
CREATE TABLE IF NOT EXISTS Personel(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, SantiyeId INTEGER, Ad TEXT, KalfaId INTEGER,
    Maasli INTEGER, AylikMaas REAL, GunlukOverhead REAL, Kategori TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS PuantajKayit(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, PersonelId INTEGER, Tarih TEXT, Durum INTEGER);
CREATE TABLE IF NOT EXISTS PrimGun(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, PersonelId INTEGER, Yil INTEGER, Ay INTEGER, Gun REAL);
CREATE TABLE IF NOT EXISTS Imalat(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, Tarih TEXT, IsKalemiId INTEGER, KalfaId INTEGER,
    Konum TEXT, Miktar REAL, GirenKullanici TEXT DEFAULT '', GirenTarih TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS EkIsFisi(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, KalfaId INTEGER, Tarih TEXT,
    YevmiyeSayisi REAL, Bedel REAL, Aciklama TEXT, GirenKullanici TEXT DEFAULT '', GirenTarih TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS Avans(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, KalfaId INTEGER, Tarih TEXT, Tutar REAL, Aciklama TEXT, GirenKullanici TEXT DEFAULT '', GirenTarih TEXT DEFAULT '');
CREATE TABLE IF NOT EXISTS DemirGiris(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, SantiyeId INTEGER, Tarih TEXT, Cap TEXT, Ton REAL);
CREATE TABLE IF NOT EXISTS DemirKalan(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, SantiyeId INTEGER, Yil INTEGER, Ay INTEGER, Cap TEXT, Ton REAL);
CREATE TABLE IF NOT EXISTS Notlar(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, SantiyeId INTEGER, Tarih TEXT, Metin TEXT);
CREATE TABLE IF NOT EXISTS Medya(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, SantiyeId INTEGER, Tarih TEXT, DosyaYolu TEXT, Tur TEXT, Etiket TEXT);
CREATE TABLE IF NOT EXISTS XGelir(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, SantiyeId INTEGER, Yil INTEGER, Ay INTEGER, Tutar REAL);
CREATE TABLE IF NOT EXISTS Kullanici(
    Id INTEGER PRIMARY KEY AUTOINCREMENT, KullaniciAdi TEXT, Sifre TEXT, Rol INTEGER, AcikEkranlar TEXT, SaltGoruntu INTEGER DEFAULT 0);");
        // var olan veritabanı dosyaları için (yeni kurulumda sessizce başarısız olur)
        try { c.Execute("ALTER TABLE Kullanici ADD COLUMN SaltGoruntu INTEGER DEFAULT 0;"); } catch { }
        try { c.Execute("ALTER TABLE Santiye ADD COLUMN Sehir TEXT DEFAULT '';"); } catch { }
        try { c.Execute("ALTER TABLE Personel ADD COLUMN Kategori TEXT DEFAULT '';"); } catch { }
        // tüm tablolara giren kullanıcı/tarih kolonları (mevcut DB'lere tamamlanır)
        foreach (string t in new[] { "Santiye", "IsKalemi", "Kalfa", "KalfaBirimFiyat", "Personel",
            "PuantajKayit", "Imalat", "EkIsFisi", "Avans", "DemirGiris", "DemirKalan", "Notlar", "Medya", "XGelir" })
        {
            // The tables created above already declare these columns, so on those the ALTER fails
            // and the error is swallowed. PrimGun and Kullanici are left out, and their inserts
            // never write these columns.
            try { c.Execute($"ALTER TABLE {t} ADD COLUMN GirenKullanici TEXT DEFAULT '';"); } catch { }
            try { c.Execute($"ALTER TABLE {t} ADD COLUMN GirenTarih TEXT DEFAULT '';"); } catch { }
        }
        // düz metin kalmış şifreler özetlenir
        foreach (var k in GetKullanicilar().Where(k => !k.Sifre.StartsWith(Kullanici.OzetOnEk))) UpdateKullanici(k);
    }

    // === Santiye ===
    public IReadOnlyList<Santiye> GetSantiyeler()
    {
        // Sorted by Id descending, so the most recently added site comes first. Ad and Isveren are
        // read without a NULL check, so they must hold text. A NULL Sehir, from rows older than
        // that column, reads as empty.
        using var c = Open(); using var r = c.Query("SELECT Id,Ad,Isveren,Aktif,Sehir FROM Santiye ORDER BY Id DESC");
        var list = new List<Santiye>();
        while (r.Read()) list.Add(new Santiye { Id = r.GetInt32(0), Ad = r.GetString(1), Isveren = r.GetString(2), Aktif = r.GetInt32(3) == 1, Sehir = r.IsDBNull(4) ? "" : r.GetString(4) });
        return list;
    }
    public Santiye? GetAktifSantiye()
    {
        // LIMIT 1 returns a single row even if several are marked active. SetAktif is what keeps
        // the flag on at most one row. The result is null when no site is active.
        using var c = Open(); using var r = c.Query("SELECT Id,Ad,Isveren,Aktif,Sehir FROM Santiye WHERE Aktif=1 LIMIT 1");
        if (!r.Read()) return null;
        return new Santiye
        {
            Id = r.GetInt32(0),
            Ad = r.GetString(1),
            Isveren = r.GetString(2),
            Aktif = true,
            Sehir = r.IsDBNull(4) ? "" : r.GetString(4)
        };
    }
    public int AddSantiye(Santiye s)
    {
        using var c = Open();
        // The command ends with SELECT last_insert_rowid(), and that value is the new Id this
        // method returns. GirenTarih records the local time of the insert.
        return c.Insert("INSERT INTO Santiye(Ad,Isveren,Aktif,Sehir,GirenKullanici,GirenTarih) VALUES($a,$i,$k,$s,$gk,$gt); SELECT last_insert_rowid();",
                ("$a", s.Ad), ("$i", s.Isveren), ("$k", s.Aktif ? 1 : 0), ("$s", s.Sehir), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public void UpdateSantiye(Santiye s)
    {
        // Aktif is not part of this update; it changes only through SetAktif. The Giren stamp also
        // stays, so it records the creator, not the last editor.
        using var c = Open(); c.NonQuery("UPDATE Santiye SET Ad=$a,Isveren=$i,Sehir=$s WHERE Id=$id",
            ("$a", s.Ad), ("$i", s.Isveren), ("$s", s.Sehir), ("$id", s.Id));
    }
    public void SetAktif(int santiyeId)
    {
        using var c = Open();
        // The first statement clears the flag on every site and the second sets it on one, so at
        // most one site stays active. An Id that does not exist leaves no site active.
        c.NonQuery("UPDATE Santiye SET Aktif=0; UPDATE Santiye SET Aktif=1 WHERE Id=$id;", ("$id", santiyeId));
    }
    public void DeleteSantiye(int santiyeId)
    {
        using var c = Open();
        // Removes the site row and the rows in the listed tables that point at it by SantiyeId,
        // all in one command with a single parameter.
        c.NonQuery(@"DELETE FROM Santiye WHERE Id=$s;
DELETE FROM IsKalemi WHERE SantiyeId=$s;
DELETE FROM Kalfa WHERE SantiyeId=$s;
DELETE FROM Personel WHERE SantiyeId=$s;
DELETE FROM Notlar WHERE SantiyeId=$s;
DELETE FROM Medya WHERE SantiyeId=$s;
DELETE FROM XGelir WHERE SantiyeId=$s;", ("$s", santiyeId));
    }

    // === IsKalemi ===
    public IReadOnlyList<IsKalemi> GetIsKalemleri(int santiyeId)
    {
        using var c = Open();
        // Sorted by Id, so items keep their entry order. Metraj and price are stored as REAL and
        // cast to decimal, which throws if a stored value is outside decimal range.
        using var r = c.Query("SELECT Id,SantiyeId,PozNo,Ad,Birim,ToplamMetraj,XBirimFiyat,GirenKullanici,GirenTarih FROM IsKalemi WHERE SantiyeId=$s ORDER BY Id", ("$s", santiyeId));
        var list = new List<IsKalemi>();
        while (r.Read()) list.Add(new IsKalemi { Id = r.GetInt32(0), SantiyeId = r.GetInt32(1), PozNo = r.GetString(2), Ad = r.GetString(3), Birim = r.GetString(4), ToplamMetraj = (decimal)r.GetDouble(5), XBirimFiyat = (decimal)r.GetDouble(6), GirenKullanici = r.IsDBNull(7) ? "" : r.GetString(7), GirenTarih = ParseDt(r.IsDBNull(8) ? "" : r.GetString(8)) });
        return list;
    }
    public int AddIsKalemi(IsKalemi x)
    {
        using var c = Open();
        // Decimals are cast to double to match the REAL columns, so amounts come back with double
        // precision rather than exact decimal digits.
        return c.Insert("INSERT INTO IsKalemi(SantiyeId,PozNo,Ad,Birim,ToplamMetraj,XBirimFiyat,GirenKullanici,GirenTarih) VALUES($s,$p,$a,$b,$m,$x,$gk,$gt); SELECT last_insert_rowid();",
            ("$s", x.SantiyeId), ("$p", x.PozNo), ("$a", x.Ad), ("$b", x.Birim), ("$m", (double)x.ToplamMetraj), ("$x", (double)x.XBirimFiyat), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public void UpdateIsKalemi(IsKalemi x)
    {
        // Every editable field is overwritten from x. SantiyeId and the Giren stamp stay as they
        // were.
        using var c = Open(); c.NonQuery("UPDATE IsKalemi SET PozNo=$p,Ad=$a,Birim=$b,ToplamMetraj=$m,XBirimFiyat=$x WHERE Id=$id",
            ("$p", x.PozNo), ("$a", x.Ad), ("$b", x.Birim), ("$m", (double)x.ToplamMetraj), ("$x", (double)x.XBirimFiyat), ("$id", x.Id));
    }
    public void DeleteIsKalemi(int id)
    {
        using var c = Open(); c.NonQuery("DELETE FROM IsKalemi WHERE Id=$id", ("$id", id));
    }
    public void DeleteTumIsKalemleri(int santiyeId)
    {
        using var c = Open();
        // The price and production rows are deleted first because their subqueries find the site's
        // items through IsKalemi. Deleting IsKalemi first would leave those subqueries with
        // nothing to match, and the dependent rows would stay behind.
        c.NonQuery(@"DELETE FROM KalfaBirimFiyat WHERE IsKalemiId IN (SELECT Id FROM IsKalemi WHERE SantiyeId=$s);
DELETE FROM Imalat WHERE IsKalemiId IN (SELECT Id FROM IsKalemi WHERE SantiyeId=$s);
DELETE FROM IsKalemi WHERE SantiyeId=$s;", ("$s", santiyeId));
    }

    // === Kalfa ===
    public IReadOnlyList<Kalfa> GetKalfalar(int santiyeId)
    {
        using var c = Open();
        // Sorted by name. The four Kes flags are stored as integers, and only the value 1 reads as
        // true.
        using var r = c.Query("SELECT Id,SantiyeId,Ad,Brans,TeminatOrani,KesSigorta,KesYemek,KesYatak,KesKkd,GirenKullanici,GirenTarih FROM Kalfa WHERE SantiyeId=$s ORDER BY Ad", ("$s", santiyeId));
        var list = new List<Kalfa>();
        while (r.Read()) list.Add(new Kalfa { Id = r.GetInt32(0), SantiyeId = r.GetInt32(1), Ad = r.GetString(2), Brans = r.GetString(3), TeminatOrani = (decimal)r.GetDouble(4), KesSigorta = r.GetInt32(5) == 1, KesYemek = r.GetInt32(6) == 1, KesYatak = r.GetInt32(7) == 1, KesKkd = r.GetInt32(8) == 1, GirenKullanici = r.IsDBNull(9) ? "" : r.GetString(9), GirenTarih = ParseDt(r.IsDBNull(10) ? "" : r.GetString(10)) });
        return list;
    }
    public int AddKalfa(Kalfa k)
    {
        using var c = Open();
        return c.Insert("INSERT INTO Kalfa(SantiyeId,Ad,Brans,TeminatOrani,KesSigorta,KesYemek,KesYatak,KesKkd,GirenKullanici,GirenTarih) VALUES($s,$a,$b,$t,$ks,$ky,$kt,$kk,$gk,$gt); SELECT last_insert_rowid();",
            ("$s", k.SantiyeId), ("$a", k.Ad), ("$b", k.Brans), ("$t", (double)k.TeminatOrani),
            ("$ks", k.KesSigorta ? 1 : 0), ("$ky", k.KesYemek ? 1 : 0), ("$kt", k.KesYatak ? 1 : 0), ("$kk", k.KesKkd ? 1 : 0), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public void UpdateKalfa(Kalfa k)
    {
        using var c = Open(); c.NonQuery("UPDATE Kalfa SET Ad=$a,Brans=$b,TeminatOrani=$t,KesSigorta=$ks,KesYemek=$ky,KesYatak=$kt,KesKkd=$kk WHERE Id=$id",
            ("$a", k.Ad), ("$b", k.Brans), ("$t", (double)k.TeminatOrani),
            ("$ks", k.KesSigorta ? 1 : 0), ("$ky", k.KesYemek ? 1 : 0), ("$kt", k.KesYatak ? 1 : 0), ("$kk", k.KesKkd ? 1 : 0), ("$id", k.Id));
    }
    public void DeleteKalfa(int id)
    {
        // Removes the person's unit-price rows too, so GetKalfaFiyatlar never returns prices for a
        // missing Kalfa.
        using var c = Open(); c.NonQuery("DELETE FROM Kalfa WHERE Id=$id; DELETE FROM KalfaBirimFiyat WHERE KalfaId=$id;", ("$id", id));
    }

    // === KalfaBirimFiyat ===
    public IReadOnlyList<KalfaBirimFiyat> GetKalfaFiyatlar(int kalfaId)
    {
        // Returns every unit price set for one Kalfa, at most one per work item as long as prices
        // are written only through SetKalfaFiyat.
        using var c = Open(); using var r = c.Query("SELECT Id,KalfaId,IsKalemiId,BirimFiyat FROM KalfaBirimFiyat WHERE KalfaId=$k", ("$k", kalfaId));
        var list = new List<KalfaBirimFiyat>();
        while (r.Read()) list.Add(new KalfaBirimFiyat { Id = r.GetInt32(0), KalfaId = r.GetInt32(1), IsKalemiId = r.GetInt32(2), BirimFiyat = (decimal)r.GetDouble(3) });
        return list;
    }
    public void SetKalfaFiyat(int kalfaId, int isKalemiId, decimal fiyat)
    {
        using var c = Open();
        // Delete then insert acts as an upsert and keeps one row per KalfaId and IsKalemiId pair.
        // The hakediş methods depend on that, because their ToDictionary on IsKalemiId throws on a
        // duplicate key. A price of 0 is still stored as a row.
        c.NonQuery("DELETE FROM KalfaBirimFiyat WHERE KalfaId=$k AND IsKalemiId=$i; INSERT INTO KalfaBirimFiyat(KalfaId,IsKalemiId,BirimFiyat,GirenKullanici,GirenTarih) VALUES($k,$i,$f,$gk,$gt);", ("$k", kalfaId), ("$i", isKalemiId), ("$f", (double)fiyat), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public void DeleteKalfaFiyat(int kalfaId, int isKalemiId)
    {
        using var c = Open(); c.NonQuery("DELETE FROM KalfaBirimFiyat WHERE KalfaId=$k AND IsKalemiId=$i", ("$k", kalfaId), ("$i", isKalemiId));
    }

    // === Personel ===
    public IReadOnlyList<Personel> GetPersoneller(int santiyeId)
    {
        using var c = Open();
        // Sorted by KalfaId and then name, so each Kalfa's crew is listed together. A NULL
        // KalfaId, meaning no Kalfa is assigned, sorts first.
        using var r = c.Query("SELECT Id,SantiyeId,Ad,KalfaId,Maasli,AylikMaas,GunlukOverhead,Kategori,GirenKullanici,GirenTarih FROM Personel WHERE SantiyeId=$s ORDER BY KalfaId,Ad", ("$s", santiyeId));
        var list = new List<Personel>();
        while (r.Read()) list.Add(new Personel { Id = r.GetInt32(0), SantiyeId = r.GetInt32(1), Ad = r.GetString(2), KalfaId = r.IsDBNull(3) ? null : r.GetInt32(3), Maasli = r.GetInt32(4) == 1, AylikMaas = (decimal)r.GetDouble(5), GunlukOverhead = (decimal)r.GetDouble(6), Kategori = r.IsDBNull(7) ? "" : r.GetString(7), GirenKullanici = r.IsDBNull(8) ? "" : r.GetString(8), GirenTarih = ParseDt(r.IsDBNull(9) ? "" : r.GetString(9)) });
        return list;
    }
    public int AddPersonel(Personel p)
    {
        using var c = Open();
        // A null KalfaId must be passed as DBNull.Value, because the parameter list cannot carry a
        // plain null for the column.
        return c.Insert("INSERT INTO Personel(SantiyeId,Ad,KalfaId,Maasli,AylikMaas,GunlukOverhead,Kategori,GirenKullanici,GirenTarih) VALUES($s,$a,$k,$m,$ay,$o,$kat,$gk,$gt); SELECT last_insert_rowid();",
            ("$s", p.SantiyeId), ("$a", p.Ad), ("$k", (object?)p.KalfaId ?? DBNull.Value), ("$m", p.Maasli ? 1 : 0), ("$ay", (double)p.AylikMaas), ("$o", (double)p.GunlukOverhead), ("$kat", p.Kategori), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public void UpdatePersonel(Personel p)
    {
        using var c = Open(); c.NonQuery("UPDATE Personel SET Ad=$a,KalfaId=$k,Maasli=$m,AylikMaas=$ay,GunlukOverhead=$o,Kategori=$kat WHERE Id=$id",
            ("$a", p.Ad), ("$k", (object?)p.KalfaId ?? DBNull.Value), ("$m", p.Maasli ? 1 : 0), ("$ay", (double)p.AylikMaas), ("$o", (double)p.GunlukOverhead), ("$kat", p.Kategori), ("$id", p.Id));
    }
    public void DeletePersonel(int id)
    {
        // Deletes the person's attendance rows as well, so GetPuantajAy and VerimlilikHesapla no
        // longer count them.
        using var c = Open(); c.NonQuery("DELETE FROM Personel WHERE Id=$id; DELETE FROM PuantajKayit WHERE PersonelId=$id;", ("$id", id));
    }

    // === Puantaj & PrimGun ===
    public IReadOnlyList<PuantajKayit> GetPuantajAy(int santiyeId, int yil, int ay)
    {
        using var c = Open();
        // The join on Personel limits the attendance rows to one site, and the LIKE pattern limits
        // them to one month. Durum is cast straight to PuantajDurum, with no check that the value
        // is defined.
        using var r = c.Query(@"SELECT pk.Id,pk.PersonelId,pk.Tarih,pk.Durum,pk.GirenKullanici,pk.GirenTarih FROM PuantajKayit pk JOIN Personel p ON p.Id=pk.PersonelId
WHERE p.SantiyeId=$s AND pk.Tarih LIKE $d", ("$s", santiyeId), ("$d", AyDesen(yil, ay)));
        var list = new List<PuantajKayit>();
        while (r.Read()) list.Add(new PuantajKayit { Id = r.GetInt32(0), PersonelId = r.GetInt32(1), Tarih = PD(r.GetString(2)), Durum = (PuantajDurum)r.GetInt32(3), GirenKullanici = r.IsDBNull(4) ? "" : r.GetString(4), GirenTarih = ParseDt(r.IsDBNull(5) ? "" : r.GetString(5)) });
        return list;
    }
    public void SetPuantaj(int personelId, DateOnly tarih, PuantajDurum durum)
    {
        using var c = Open();
        // The existing entry for that person and day is always removed first, so there is at most
        // one entry per person and day.
        c.NonQuery("DELETE FROM PuantajKayit WHERE PersonelId=$p AND Tarih=$t;", ("$p", personelId), ("$t", D(tarih)));
        // Yok is never stored. Setting it only clears the day, which is how an entry is erased.
        if (durum != PuantajDurum.Yok)
            c.NonQuery("INSERT INTO PuantajKayit(PersonelId,Tarih,Durum,GirenKullanici,GirenTarih) VALUES($p,$t,$d,$gk,$gt);", ("$p", personelId), ("$t", D(tarih)), ("$d", (int)durum), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public IReadOnlyList<(int PersonelId, decimal Gun)> GetPrimGunler(int santiyeId, int yil, int ay)
    {
        using var c = Open();
        // Filtered to one site through the join on Personel. People with no PrimGun row for the
        // month simply do not appear in the result.
        using var r = c.Query("SELECT pg.PersonelId, pg.Gun FROM PrimGun pg JOIN Personel p ON p.Id=pg.PersonelId WHERE p.SantiyeId=$s AND pg.Yil=$y AND pg.Ay=$a",
            ("$s", santiyeId), ("$y", yil), ("$a", ay));
        var list = new List<(int, decimal)>();
        while (r.Read()) list.Add((r.GetInt32(0), (decimal)r.GetDouble(1)));
        return list;
    }
    public void SetPrimGun(int personelId, int yil, int ay, decimal gun)
    {
        using var c = Open();
        c.NonQuery("DELETE FROM PrimGun WHERE PersonelId=$p AND Yil=$y AND Ay=$a;", ("$p", personelId), ("$y", yil), ("$a", ay));
        // A value of zero or less is not stored, so setting 0 removes the month's entry, and a
        // negative value is dropped the same way.
        if (gun > 0) c.NonQuery("INSERT INTO PrimGun(PersonelId,Yil,Ay,Gun) VALUES($p,$y,$a,$g);", ("$p", personelId), ("$y", yil), ("$a", ay), ("$g", (double)gun));
    }

    // === Imalat ===
    public IReadOnlyList<Imalat> GetImalatlar(int santiyeId, int yil, int ay)
    {
        using var c = Open();
        // Imalat has no SantiyeId column, so the site comes from the work item it belongs to. Rows
        // whose IsKalemiId no longer exists drop out of the join. Newest first.
        using var r = c.Query(@"SELECT i.Id,i.Tarih,i.IsKalemiId,i.KalfaId,i.Konum,i.Miktar,i.GirenKullanici,i.GirenTarih FROM Imalat i JOIN IsKalemi k ON k.Id=i.IsKalemiId
WHERE k.SantiyeId=$s AND i.Tarih LIKE $d ORDER BY i.Tarih DESC", ("$s", santiyeId), ("$d", AyDesen(yil, ay)));
        var list = new List<Imalat>();
        while (r.Read()) list.Add(new Imalat { Id = r.GetInt32(0), Tarih = PD(r.GetString(1)), IsKalemiId = r.GetInt32(2), KalfaId = r.GetInt32(3), Konum = r.GetString(4), Miktar = (decimal)r.GetDouble(5), GirenKullanici = r.IsDBNull(6) ? "" : r.GetString(6), GirenTarih = ParseDt(r.IsDBNull(7) ? "" : r.GetString(7)) });
        return list;
    }
    public int AddImalat(Imalat i)
    {
        using var c = Open();
        // Tarih is stored through D, so the entry is found by the monthly LIKE filter in
        // GetImalatlar.
        return c.Insert("INSERT INTO Imalat(Tarih,IsKalemiId,KalfaId,Konum,Miktar,GirenKullanici,GirenTarih) VALUES($t,$i,$k,$ko,$m,$gk,$gt); SELECT last_insert_rowid();",
            ("$t", D(i.Tarih)), ("$i", i.IsKalemiId), ("$k", i.KalfaId), ("$ko", i.Konum), ("$m", (double)i.Miktar), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public void DeleteImalat(int id)
    {
        using var c = Open(); c.NonQuery("DELETE FROM Imalat WHERE Id=$id", ("$id", id));
    }

    // === EkIsFisi ===
    public IReadOnlyList<EkIsFisi> GetEkIsler(int santiyeId, int yil, int ay)
    {
        using var c = Open();
        // The site comes from the joined Kalfa, so slips of a deleted Kalfa are no longer
        // returned. Aciklama is read without a NULL check.
        using var r = c.Query(@"SELECT e.Id,e.KalfaId,e.Tarih,e.YevmiyeSayisi,e.Bedel,e.Aciklama,e.GirenKullanici,e.GirenTarih FROM EkIsFisi e JOIN Kalfa k ON k.Id=e.KalfaId
WHERE k.SantiyeId=$s AND e.Tarih LIKE $d ORDER BY e.Tarih DESC", ("$s", santiyeId), ("$d", AyDesen(yil, ay)));
        var list = new List<EkIsFisi>();
        while (r.Read()) list.Add(new EkIsFisi { Id = r.GetInt32(0), KalfaId = r.GetInt32(1), Tarih = PD(r.GetString(2)), YevmiyeSayisi = (decimal)r.GetDouble(3), Bedel = (decimal)r.GetDouble(4), Aciklama = r.GetString(5), GirenKullanici = r.IsDBNull(6) ? "" : r.GetString(6), GirenTarih = ParseDt(r.IsDBNull(7) ? "" : r.GetString(7)) });
        return list;
    }
    public int AddEkIs(EkIsFisi e)
    {
        using var c = Open();
        return c.Insert("INSERT INTO EkIsFisi(KalfaId,Tarih,YevmiyeSayisi,Bedel,Aciklama,GirenKullanici,GirenTarih) VALUES($k,$t,$y,$b,$a,$gk,$gt); SELECT last_insert_rowid();",
            ("$k", e.KalfaId), ("$t", D(e.Tarih)), ("$y", (double)e.YevmiyeSayisi), ("$b", (double)e.Bedel), ("$a", e.Aciklama), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public void DeleteEkIs(int id)
    {
        using var c = Open(); c.NonQuery("DELETE FROM EkIsFisi WHERE Id=$id", ("$id", id));
    }

    // === Avans ===
    public IReadOnlyList<Avans> GetAvanslar(int santiyeId, int yil, int ay)
    {
        using var c = Open();
        // Same site-through-Kalfa join as the extra-work slips. Only advances dated inside the
        // requested month are returned.
        using var r = c.Query(@"SELECT a.Id,a.KalfaId,a.Tarih,a.Tutar,a.Aciklama,a.GirenKullanici,a.GirenTarih FROM Avans a JOIN Kalfa k ON k.Id=a.KalfaId
WHERE k.SantiyeId=$s AND a.Tarih LIKE $d ORDER BY a.Tarih DESC", ("$s", santiyeId), ("$d", AyDesen(yil, ay)));
        var list = new List<Avans>();
        while (r.Read()) list.Add(new Avans { Id = r.GetInt32(0), KalfaId = r.GetInt32(1), Tarih = PD(r.GetString(2)), Tutar = (decimal)r.GetDouble(3), Aciklama = r.GetString(4), GirenKullanici = r.IsDBNull(5) ? "" : r.GetString(5), GirenTarih = ParseDt(r.IsDBNull(6) ? "" : r.GetString(6)) });
        return list;
    }
    public int AddAvans(Avans a)
    {
        using var c = Open();
        return c.Insert("INSERT INTO Avans(KalfaId,Tarih,Tutar,Aciklama,GirenKullanici,GirenTarih) VALUES($k,$t,$tu,$a,$gk,$gt); SELECT last_insert_rowid();",
            ("$k", a.KalfaId), ("$t", D(a.Tarih)), ("$tu", (double)a.Tutar), ("$a", a.Aciklama), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public void DeleteAvans(int id)
    {
        using var c = Open(); c.NonQuery("DELETE FROM Avans WHERE Id=$id", ("$id", id));
    }

    // === DemirGiris ===
    public IReadOnlyList<DemirGiris> GetDemirGirisler(int santiyeId, int yil, int ay)
    {
        using var c = Open();
        // DemirGiris carries its own SantiyeId, so no join is needed. Same-day deliveries are
        // listed with the newest Id first.
        using var r = c.Query("SELECT Id,SantiyeId,Tarih,Cap,Ton,GirenKullanici,GirenTarih FROM DemirGiris WHERE SantiyeId=$s AND Tarih LIKE $d ORDER BY Tarih DESC,Id DESC", ("$s", santiyeId), ("$d", AyDesen(yil, ay)));
        var list = new List<DemirGiris>();
        while (r.Read()) list.Add(new DemirGiris { Id = r.GetInt32(0), SantiyeId = r.GetInt32(1), Tarih = PD(r.GetString(2)), Cap = r.GetString(3), Ton = (decimal)r.GetDouble(4), GirenKullanici = r.IsDBNull(5) ? "" : r.GetString(5), GirenTarih = ParseDt(r.IsDBNull(6) ? "" : r.GetString(6)) });
        return list;
    }
    public int AddDemirGiris(DemirGiris g)
    {
        using var c = Open();
        return c.Insert("INSERT INTO DemirGiris(SantiyeId,Tarih,Cap,Ton,GirenKullanici,GirenTarih) VALUES($s,$t,$c,$to,$gk,$gt); SELECT last_insert_rowid();",
            ("$s", g.SantiyeId), ("$t", D(g.Tarih)), ("$c", g.Cap), ("$to", (double)g.Ton), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public void DeleteDemirGiris(int id)
    {
        using var c = Open(); c.NonQuery("DELETE FROM DemirGiris WHERE Id=$id", ("$id", id));
    }

    // === DemirKalan ===
    public IReadOnlyList<DemirKalan> GetDemirKalanlar(int santiyeId, int yil, int ay)
    {
        using var c = Open();
        // Matches Yil and Ay as integers, not through a date pattern. Each row is the recorded
        // remaining tonnage for one Cap.
        using var r = c.Query("SELECT Id,SantiyeId,Yil,Ay,Cap,Ton FROM DemirKalan WHERE SantiyeId=$s AND Yil=$y AND Ay=$a", ("$s", santiyeId), ("$y", yil), ("$a", ay));
        var list = new List<DemirKalan>();
        while (r.Read()) list.Add(new DemirKalan { Id = r.GetInt32(0), SantiyeId = r.GetInt32(1), Yil = r.GetInt32(2), Ay = r.GetInt32(3), Cap = r.GetString(4), Ton = (decimal)r.GetDouble(5) });
        return list;
    }
    public void SetDemirKalan(int santiyeId, int yil, int ay, string cap, decimal ton)
    {
        using var c = Open();
        // Replaces the month's value for one Cap, so there is one row per site, month and Cap.
        // DemirOzetHesapla relies on this, since its ToDictionary on Cap throws on a duplicate.
        c.NonQuery("DELETE FROM DemirKalan WHERE SantiyeId=$s AND Yil=$y AND Ay=$a AND Cap=$c; INSERT INTO DemirKalan(SantiyeId,Yil,Ay,Cap,Ton,GirenKullanici,GirenTarih) VALUES($s,$y,$a,$c,$to,$gk,$gt);",
            ("$s", santiyeId), ("$y", yil), ("$a", ay), ("$c", cap), ("$to", (double)ton), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }

    public IReadOnlyList<DemirOzet> DemirOzetHesapla(int santiyeId, int yil, int ay)
    {
        // The previous period wraps the year: for month 1 it is month 12 of the year before, and
        // for month 7 it is month 6 of the same year.
        int pY = ay == 1 ? yil - 1 : yil;
        int pA = ay == 1 ? 12 : ay - 1;

        // Several deliveries of the same Cap are summed: entries of 2.5 and 1.5 tons give 4.0 as
        // that Cap's Gelen.
        var gelen = GetDemirGirisler(santiyeId, yil, ay).GroupBy(g => g.Cap).ToDictionary(g => g.Key, g => g.Sum(x => x.Ton));
        var kalan = GetDemirKalanlar(santiyeId, yil, ay).ToDictionary(k => k.Cap, k => k.Ton);
        // The carry-over is the previous month's recorded remaining tonnage, so a Cap with nothing
        // recorded last month starts at 0.
        var devir = GetDemirKalanlar(santiyeId, pY, pA).ToDictionary(k => k.Cap, k => k.Ton);

        // Every Cap that appears in any of the three sources gets a row. The sort is on strings,
        // so "12" comes before "8".
        var capHep = gelen.Keys.Union(kalan.Keys).Union(devir.Keys).Distinct().OrderBy(c => c);

        // A source with no entry for a Cap contributes 0. Devir, Gelen and Kalan are returned as
        // raw figures, with no consumption worked out here.
        return capHep.Select(cap => new DemirOzet
        {
            Cap = cap,
            Devir = devir.TryGetValue(cap, out var d) ? d : 0,
            Gelen = gelen.TryGetValue(cap, out var g) ? g : 0,
            Kalan = kalan.TryGetValue(cap, out var k) ? k : 0
        }).ToList();
    }

    // === Not ===
    public IReadOnlyList<Not> GetNotlar(int santiyeId)
    {
        // Sorted by date and then by newest Id. Metin is read without a NULL check, so it must
        // hold text.
        using var c = Open(); using var r = c.Query("SELECT Id,SantiyeId,Tarih,Metin,GirenKullanici,GirenTarih FROM Notlar WHERE SantiyeId=$s ORDER BY Tarih DESC,Id DESC", ("$s", santiyeId));
        var list = new List<Not>();
        while (r.Read()) list.Add(new Not { Id = r.GetInt32(0), SantiyeId = r.GetInt32(1), Tarih = PD(r.GetString(2)), Metin = r.GetString(3), GirenKullanici = r.IsDBNull(4) ? "" : r.GetString(4), GirenTarih = ParseDt(r.IsDBNull(5) ? "" : r.GetString(5)) });
        return list;
    }
    public int AddNot(Not n)
    {
        using var c = Open(); return c.Insert("INSERT INTO Notlar(SantiyeId,Tarih,Metin,GirenKullanici,GirenTarih) VALUES($s,$t,$m,$gk,$gt); SELECT last_insert_rowid();", ("$s", n.SantiyeId), ("$t", D(n.Tarih)), ("$m", n.Metin), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public void DeleteNot(int id)
    {
        using var c = Open(); c.NonQuery("DELETE FROM Notlar WHERE Id=$id", ("$id", id));
    }

    // === Medya ===
    public IReadOnlyList<Medya> GetMedya(int santiyeId)
    {
        // Only the file path is stored, not the file itself. The Giren columns are written on
        // insert but not read back here.
        using var c = Open(); using var r = c.Query("SELECT Id,SantiyeId,Tarih,DosyaYolu,Tur,Etiket FROM Medya WHERE SantiyeId=$s ORDER BY Tarih DESC,Id DESC", ("$s", santiyeId));
        var list = new List<Medya>();
        while (r.Read()) list.Add(new Medya { Id = r.GetInt32(0), SantiyeId = r.GetInt32(1), Tarih = PD(r.GetString(2)), DosyaYolu = r.GetString(3), Tur = r.GetString(4), Etiket = r.GetString(5) });
        return list;
    }
    public int AddMedya(Medya m)
    {
        // DosyaYolu is stored exactly as given. This method does not copy, check or open the file.
        using var c = Open(); return c.Insert("INSERT INTO Medya(SantiyeId,Tarih,DosyaYolu,Tur,Etiket,GirenKullanici,GirenTarih) VALUES($s,$t,$d,$tu,$e,$gk,$gt); SELECT last_insert_rowid();", ("$s", m.SantiyeId), ("$t", D(m.Tarih)), ("$d", m.DosyaYolu), ("$tu", m.Tur), ("$e", m.Etiket), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }
    public void DeleteMedya(int id)
    {
        using var c = Open(); c.NonQuery("DELETE FROM Medya WHERE Id=$id", ("$id", id));
    }

    // === XGelir ===
    public IReadOnlyList<XGelir> GetXGelirler(int santiyeId)
    {
        // Returns every month for the site in time order. There is no filter by period.
        using var c = Open(); using var r = c.Query("SELECT Id,SantiyeId,Yil,Ay,Tutar FROM XGelir WHERE SantiyeId=$s ORDER BY Yil,Ay", ("$s", santiyeId));
        var list = new List<XGelir>();
        while (r.Read()) list.Add(new XGelir { Id = r.GetInt32(0), SantiyeId = r.GetInt32(1), Yil = r.GetInt32(2), Ay = r.GetInt32(3), Tutar = (decimal)r.GetDouble(4) });
        return list;
    }
    public void SetXGelir(int santiyeId, int yil, int ay, decimal tutar)
    {
        using var c = Open();
        // Replaces the month's single value. A zero amount is still stored, unlike in SetPrimGun.
        c.NonQuery("DELETE FROM XGelir WHERE SantiyeId=$s AND Yil=$y AND Ay=$a; INSERT INTO XGelir(SantiyeId,Yil,Ay,Tutar,GirenKullanici,GirenTarih) VALUES($s,$y,$a,$t,$gk,$gt);",
            ("$s", santiyeId), ("$y", yil), ("$a", ay), ("$t", (double)tutar), ("$gk", GirenAd), ("$gt", DtStr(DateTime.Now)));
    }

    // === Kullanici ===
    public IReadOnlyList<Kullanici> GetKullanicilar()
    {
        // Sifre comes back exactly as stored. A NULL SaltGoruntu, from rows older than that
        // column, reads as false.
        using var c = Open(); using var r = c.Query("SELECT Id,KullaniciAdi,Sifre,Rol,AcikEkranlar,SaltGoruntu FROM Kullanici ORDER BY KullaniciAdi");
        var list = new List<Kullanici>();
        while (r.Read()) list.Add(new Kullanici { Id = r.GetInt32(0), KullaniciAdi = r.GetString(1), Sifre = r.GetString(2), Rol = (Rol)r.GetInt32(3), AcikEkranlar = r.GetString(4), SaltGoruntu = !r.IsDBNull(5) && r.GetInt32(5) == 1 });
        return list;
    }
    public int AddKullanici(Kullanici k)
    {
        // The password is always passed through Kullanici.SifreOzet before it is stored, so
        // k.Sifre is the value given to that method, not the value saved.
        using var c = Open(); return c.Insert("INSERT INTO Kullanici(KullaniciAdi,Sifre,Rol,AcikEkranlar,SaltGoruntu) VALUES($u,$s,$r,$e,$g); SELECT last_insert_rowid();", ("$u", k.KullaniciAdi), ("$s", Kullanici.SifreOzet(k.Sifre)), ("$r", (int)k.Rol), ("$e", k.AcikEkranlar), ("$g", k.SaltGoruntu ? 1 : 0));
    }
    public void UpdateKullanici(Kullanici k)
    {
        // This update also passes k.Sifre through SifreOzet. Initialize relies on that to convert
        // the stored passwords it selects.
        using var c = Open(); c.NonQuery("UPDATE Kullanici SET KullaniciAdi=$u,Sifre=$s,Rol=$r,AcikEkranlar=$e,SaltGoruntu=$g WHERE Id=$id", ("$u", k.KullaniciAdi), ("$s", Kullanici.SifreOzet(k.Sifre)), ("$r", (int)k.Rol), ("$e", k.AcikEkranlar), ("$g", k.SaltGoruntu ? 1 : 0), ("$id", k.Id));
    }
    public void DeleteKullanici(int id)
    {
        using var c = Open(); c.NonQuery("DELETE FROM Kullanici WHERE Id=$id", ("$id", id));
    }

    // === Hakediş ===
    public IReadOnlyList<(int Yil, int Ay)> GetDonemler(int santiyeId)
    {
        using var c = Open();
        // Each query gives the yyyy-MM prefix of its dates. UNION merges the months from
        // production, extra work and advances without duplicates, and ORDER BY 1 sorts them as
        // text, which is also time order.
        using var r = c.Query(@"SELECT DISTINCT substr(i.Tarih,1,7) FROM Imalat i JOIN IsKalemi k ON k.Id=i.IsKalemiId WHERE k.SantiyeId=$s
UNION SELECT DISTINCT substr(e.Tarih,1,7) FROM EkIsFisi e JOIN Kalfa k ON k.Id=e.KalfaId WHERE k.SantiyeId=$s
UNION SELECT DISTINCT substr(a.Tarih,1,7) FROM Avans a JOIN Kalfa k ON k.Id=a.KalfaId WHERE k.SantiyeId=$s
ORDER BY 1", ("$s", santiyeId));
        var list = new List<(int, int)>();
        while (r.Read())
        {
            var ym = r.GetString(0);
            // A row shorter than seven characters or with a non-numeric year or month is skipped.
            // For "yyyy-MM" text, characters 0–3 are the year and 5–6 the month.
            if (ym.Length >= 7 && int.TryParse(ym.Substring(0, 4), out var y) && int.TryParse(ym.Substring(5, 2), out var m))
                list.Add((y, m));
        }
        return list;
    }

    /// <summary>
    /// The month's production, extra work and advances are loaded once and then split by Kalfa in
    /// memory. Unit prices are the only per-Kalfa query.
    /// </summary>
    public IReadOnlyList<HakedisOzet> HakedisHesapla(int santiyeId, int yil, int ay)
    {
        var kalfalar = GetKalfalar(santiyeId);
        var imalatlar = GetImalatlar(santiyeId, yil, ay);
        var ekisler = GetEkIsler(santiyeId, yil, ay);
        var avanslar = GetAvanslar(santiyeId, yil, ay);

        var sonuc = new List<HakedisOzet>();
        foreach (var k in kalfalar)
        {
            var fiyatlar = GetKalfaFiyatlar(k.Id).ToDictionary(f => f.IsKalemiId, f => f.BirimFiyat);
            // Production is valued at the Kalfa's own unit price for the item, and an item with no
            // price counts as 0. For example, 10 units at 25 give 250.
            decimal imTutar = imalatlar.Where(i => i.KalfaId == k.Id)
                .Sum(i => i.Miktar * (fiyatlar.TryGetValue(i.IsKalemiId, out var f) ? f : 0));
            // Each slip contributes YevmiyeSayisi times Bedel: 3 days at 400 give 1200.
            decimal ekTutar = ekisler.Where(e => e.KalfaId == k.Id).Sum(e => e.YevmiyeSayisi * e.Bedel);
            decimal avTutar = avanslar.Where(a => a.KalfaId == k.Id).Sum(a => a.Tutar);
            // Every Kalfa gets a row, even one with no entries. Teminat applies only to
            // production: 250 at a rate of 0.05 gives 12.50 after rounding to 2 decimals.
            sonuc.Add(new HakedisOzet
            {
                KalfaId = k.Id, KalfaAd = k.Ad,
                ImalatTutari = imTutar, EkIsTutari = ekTutar,
                Teminat = Math.Round(imTutar * k.TeminatOrani, 2), Avans = avTutar
            });
        }
        return sonuc;
    }

    public IReadOnlyDictionary<int, decimal> GetImalatToplamlari(int santiyeId)
    {
        using var c = Open();
        // Totals cover all dates, not a single month, and are grouped per work item. An item with
        // no production has no key in the result.
        using var r = c.Query("SELECT i.IsKalemiId, SUM(i.Miktar) FROM Imalat i JOIN IsKalemi k ON k.Id=i.IsKalemiId WHERE k.SantiyeId=$s GROUP BY i.IsKalemiId", ("$s", santiyeId));
        var dict = new Dictionary<int, decimal>();
        while (r.Read()) dict[r.GetInt32(0)] = r.IsDBNull(1) ? 0 : (decimal)r.GetDouble(1);
        return dict;
    }

    /// <summary>
    /// Gives the same figures as HakedisHesapla, broken down into per-item lines and per-slip
    /// lines, and leaves out any Kalfa with neither kind of line.
    /// </summary>
    public IReadOnlyList<KalfaHakedisDetay> HakedisDetayHesapla(int santiyeId, int yil, int ay)
    {
        var kalfalar = GetKalfalar(santiyeId);
        var pozlar = GetIsKalemleri(santiyeId).ToDictionary(p => p.Id);
        var imalatlar = GetImalatlar(santiyeId, yil, ay);
        var ekisler = GetEkIsler(santiyeId, yil, ay);
        var avanslar = GetAvanslar(santiyeId, yil, ay);

        var sonuc = new List<KalfaHakedisDetay>();
        foreach (var k in kalfalar)
        {
            var fiyatlar = GetKalfaFiyatlar(k.Id).ToDictionary(f => f.IsKalemiId, f => f.BirimFiyat);
            // Production is grouped per work item, so several entries of the same item become one
            // line: entries of 4 and 6 give a Miktar of 10.
            var kalemler = imalatlar.Where(i => i.KalfaId == k.Id)
                .GroupBy(i => i.IsKalemiId)
                .Select(g =>
                {
                    // A work item that is no longer in the list still produces a line, shown as
                    // "?" with an empty unit.
                    pozlar.TryGetValue(g.Key, out var p);
                    return new HakedisKalem
                    {
                        PozAd = p?.Ad ?? "?",
                        Birim = p?.Birim ?? "",
                        Miktar = g.Sum(x => x.Miktar),
                        BirimFiyat = fiyatlar.TryGetValue(g.Key, out var f) ? f : 0
                    };
                })
                .Where(x => x.Miktar != 0)
                .ToList();
            // Slips are not merged: each stays its own line, carrying Yevmiye and Bedel.
            var eks = ekisler.Where(e => e.KalfaId == k.Id)
                .Select(e => new HakedisEkIs { Aciklama = e.Aciklama, Yevmiye = e.YevmiyeSayisi, Bedel = e.Bedel })
                .ToList();
            decimal avans = avanslar.Where(a => a.KalfaId == k.Id).Sum(a => a.Tutar);
            var d = new KalfaHakedisDetay { KalfaId = k.Id, KalfaAd = k.Ad, Kalemler = kalemler, EkIsler = eks, Avans = avans };
            // Set after the object is built because it reads d.ImalatTutari from that object.
            // Rounding to 2 decimals matches HakedisHesapla.
            d.Teminat = Math.Round(d.ImalatTutari * k.TeminatOrani, 2);
            // A Kalfa with only advances is left out, so its Avans does not appear in this result.
            if (kalemler.Count > 0 || eks.Count > 0) sonuc.Add(d);
        }
        return sonuc;
    }

    // === Verimlilik ===
    public IReadOnlyList<VerimlilikSatir> VerimlilikHesapla(int santiyeId, int yil, int ay)
    {
        // Productivity is reported per work item as total production beside the man-days of every
        // crew that worked on that item in the month.
        var pozlar = GetIsKalemleri(santiyeId);
        var imalatlar = GetImalatlar(santiyeId, yil, ay);
        var personeller = GetPersoneller(santiyeId);
        var puantaj = GetPuantajAy(santiyeId, yil, ay);

        // Counts attendance for everyone assigned to the given Kalfas. Tam counts 1, Yarim 0.5,
        // and any other status 0, so 3 full and 2 half days give 4. People with no Kalfa are never
        // counted.
        decimal AdamGunOf(IEnumerable<int> kalfaIds)
        {
            var set = kalfaIds.ToHashSet();
            var pids = personeller.Where(p => p.KalfaId.HasValue && set.Contains(p.KalfaId.Value))
                .Select(p => p.Id).ToHashSet();
            decimal toplam = 0;
            // This loop covers the whole month, not only the days that item was worked. A crew
            // that worked on two items therefore adds its full days to both rows.
            foreach (var pk in puantaj.Where(x => pids.Contains(x.PersonelId)))
                toplam += pk.Durum == PuantajDurum.Tam ? 1 : pk.Durum == PuantajDurum.Yarim ? 0.5m : 0;
            return toplam;
        }

        var sonuc = new List<VerimlilikSatir>();
        foreach (var poz in pozlar)
        {
            var istem = imalatlar.Where(i => i.IsKalemiId == poz.Id).ToList();
            // Items with no production in the month get no row.
            if (istem.Count == 0) continue;
            // Every Kalfa that recorded production on this item takes part, so the man-days cover
            // all of their crews together.
            var kalfaIds = istem.Select(i => i.KalfaId).Distinct();
            sonuc.Add(new VerimlilikSatir
            {
                PozAd = poz.Ad,
                Birim = poz.Birim,
                ToplamImalat = istem.Sum(i => i.Miktar),
                AdamGun = AdamGunOf(kalfaIds)
            });
        }
        return sonuc;
    }
}
