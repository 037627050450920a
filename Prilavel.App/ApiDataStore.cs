/*
 * Implements the data store interface by forwarding every call to a remote server as JSON over
 * HTTP. Login is called first, with no instance, to trade a user name and password for a token;
 * that token is passed to the constructor and sent with every later request. Each interface method
 * sends its own name as the remote method and its arguments through Gonder, which posts them to
 * "/rpc"; Call turns the reply body into the declared result type, while Void ignores it. All
 * requests are synchronous and block the calling thread until a reply arrives or the timeout
 * expires.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Prilavel.Core;

namespace Prilavel.App;

/// <summary>API üzerinden çalışan veri arka ucu (JSON-RPC istemci tarafı).</summary>
public sealed class ApiDataStore : IDataStore
{
    /// <summary>
    /// Shared by every request and reply. IncludeFields is needed for tuple results such as
    /// GetPrimGunler, because value tuples keep their values in the fields Item1 and Item2, so the
    /// server's JSON must use those names; the tuple element names exist only at compile time.
    /// </summary>
    private static readonly JsonSerializerOptions Opt = new() { IncludeFields = true, PropertyNameCaseInsensitive = true };
    /// <summary>
    /// One client is reused for every RPC call of this instance; a request running past 30 seconds
    /// ends in an exception from Send.
    /// </summary>
    private readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(30) };
    private readonly string _baseUrl;
    private readonly string _token;

    public ApiDataStore(string baseUrl, string token)
    {
        // The trailing slash is trimmed so that appending "/rpc" gives one slash: a base of "x/"
        // yields "x/rpc", not "x//rpc".
        _baseUrl = baseUrl.TrimEnd('/');
        _token = token;
    }

    /// <summary>Sunucuya giriş yapar; token ve kullanıcı döner.</summary>
    public static (string Token, Kullanici User) Login(string baseUrl, string user, string pass)
    {
        // The anonymous type gives a body of the form {"user":...,"pass":...}; it is serialized
        // without Opt, so these names go out exactly as written.
        var body = JsonSerializer.Serialize(new { user, pass });
        // Login runs before any instance exists, so it uses its own short-lived client with a
        // 20-second timeout, disposed when the method returns.
        using var c = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        using var req = new HttpRequestMessage(HttpMethod.Post, baseUrl.TrimEnd('/') + "/login")
        {
            Content = new StringContent(body, Encoding.UTF8, "application/json")
        };
        using var resp = c.Send(req);
        var text = new StreamReader(resp.Content.ReadAsStream()).ReadToEnd();
        // Any non-success status, not only a rejected password, surfaces as the same wrong user
        // name or password message.
        if (!resp.IsSuccessStatusCode)
            throw new Exception("Kullanıcı adı veya şifre hatalı.");
        using var doc = JsonDocument.Parse(text);
        // The reply must be an object with "token" and "user" properties; GetProperty throws if
        // either is missing.
        var token = doc.RootElement.GetProperty("token").GetString()!;
        var kullanici = JsonSerializer.Deserialize<Kullanici>(doc.RootElement.GetProperty("user").GetRawText(), Opt)!;
        return (token, kullanici);
    }

    private string Gonder(string method, object?[] args)
    {
        // Each argument is serialized by its runtime type, so all members of the actual object are
        // sent; a null argument falls back to object and becomes JSON null. Arguments keep their
        // order, so the server reads them by position.
        var elemanlar = args.Select(a => JsonSerializer.SerializeToElement(a, a?.GetType() ?? typeof(object), Opt)).ToArray();
        var body = JsonSerializer.Serialize(new { method, args = elemanlar }, Opt);
        using var req = new HttpRequestMessage(HttpMethod.Post, _baseUrl + "/rpc");
        // The token obtained from Login authenticates each call through this header.
        req.Headers.Add("X-Token", _token);
        req.Content = new StringContent(body, Encoding.UTF8, "application/json");
        using var resp = _http.Send(req);
        var text = new StreamReader(resp.Content.ReadAsStream()).ReadToEnd();
        // The server's reply text goes into the exception message so its error reaches the caller;
        // nothing is retried.
        if (!resp.IsSuccessStatusCode)
            throw new Exception("Sunucu hatası: " + text);
        return text;
    }

    /// <summary>
    /// The whole reply body is the result. A body of null yields null even for non-nullable
    /// reference types; GetAktifSantiye passes that null straight through.
    /// </summary>
    private T Call<T>(string method, params object?[] args)
        => JsonSerializer.Deserialize<T>(Gonder(method, args), Opt)!;

    /// <summary>
    /// A failed status still throws through Gonder; only a successful reply body is ignored.
    /// </summary>
    private void Void(string method, params object?[] args) => Gonder(method, args);

    /// <summary>
    /// Nothing to prepare on the client side; storage setup belongs to the server.
    /// </summary>
    public void Initialize() { }

    public IReadOnlyList<Santiye> GetSantiyeler() => Call<List<Santiye>>("GetSantiyeler");
    public Santiye? GetAktifSantiye() => Call<Santiye?>("GetAktifSantiye");
    public int AddSantiye(Santiye s) => Call<int>("AddSantiye", s);
    public void UpdateSantiye(Santiye s) => Void("UpdateSantiye", s);
    public void DeleteSantiye(int id) => Void("DeleteSantiye", id);
    public void SetAktif(int id) => Void("SetAktif", id);

    public IReadOnlyList<IsKalemi> GetIsKalemleri(int s) => Call<List<IsKalemi>>("GetIsKalemleri", s);
    public int AddIsKalemi(IsKalemi x) => Call<int>("AddIsKalemi", x);
    public void UpdateIsKalemi(IsKalemi x) => Void("UpdateIsKalemi", x);
    public void DeleteIsKalemi(int id) => Void("DeleteIsKalemi", id);
    public void DeleteTumIsKalemleri(int s) => Void("DeleteTumIsKalemleri", s);

    public IReadOnlyList<Kalfa> GetKalfalar(int s) => Call<List<Kalfa>>("GetKalfalar", s);
    public int AddKalfa(Kalfa k) => Call<int>("AddKalfa", k);
    public void UpdateKalfa(Kalfa k) => Void("UpdateKalfa", k);
    public void DeleteKalfa(int id) => Void("DeleteKalfa", id);
    public IReadOnlyList<KalfaBirimFiyat> GetKalfaFiyatlar(int k) => Call<List<KalfaBirimFiyat>>("GetKalfaFiyatlar", k);
    public void SetKalfaFiyat(int k, int i, decimal f) => Void("SetKalfaFiyat", k, i, f);
    public void DeleteKalfaFiyat(int k, int i) => Void("DeleteKalfaFiyat", k, i);

    public IReadOnlyList<Personel> GetPersoneller(int s) => Call<List<Personel>>("GetPersoneller", s);
    public int AddPersonel(Personel p) => Call<int>("AddPersonel", p);
    public void UpdatePersonel(Personel p) => Void("UpdatePersonel", p);
    public void DeletePersonel(int id) => Void("DeletePersonel", id);

    public IReadOnlyList<PuantajKayit> GetPuantajAy(int s, int y, int a) => Call<List<PuantajKayit>>("GetPuantajAy", s, y, a);
    public void SetPuantaj(int pid, DateOnly t, PuantajDurum d) => Void("SetPuantaj", pid, t, d);
    /// <summary>
    /// Read as a list of tuples, so each element must arrive as an object with Item1 and Item2
    /// members.
    /// </summary>
    public IReadOnlyList<(int PersonelId, decimal Gun)> GetPrimGunler(int s, int y, int a) => Call<List<(int, decimal)>>("GetPrimGunler", s, y, a);
    public void SetPrimGun(int pid, int y, int a, decimal g) => Void("SetPrimGun", pid, y, a, g);

    public IReadOnlyList<DemirGiris> GetDemirGirisler(int s, int y, int a) => Call<List<DemirGiris>>("GetDemirGirisler", s, y, a);
    public int AddDemirGiris(DemirGiris g) => Call<int>("AddDemirGiris", g);
    public void DeleteDemirGiris(int id) => Void("DeleteDemirGiris", id);
    public IReadOnlyList<DemirKalan> GetDemirKalanlar(int s, int y, int a) => Call<List<DemirKalan>>("GetDemirKalanlar", s, y, a);
    public void SetDemirKalan(int s, int y, int a, string cap, decimal ton) => Void("SetDemirKalan", s, y, a, cap, ton);
    public IReadOnlyList<DemirOzet> DemirOzetHesapla(int s, int y, int a) => Call<List<DemirOzet>>("DemirOzetHesapla", s, y, a);

    public IReadOnlyList<Imalat> GetImalatlar(int s, int y, int a) => Call<List<Imalat>>("GetImalatlar", s, y, a);
    public int AddImalat(Imalat i) => Call<int>("AddImalat", i);
    public void DeleteImalat(int id) => Void("DeleteImalat", id);
    public IReadOnlyList<EkIsFisi> GetEkIsler(int s, int y, int a) => Call<List<EkIsFisi>>("GetEkIsler", s, y, a);
    public int AddEkIs(EkIsFisi e) => Call<int>("AddEkIs", e);
    public void DeleteEkIs(int id) => Void("DeleteEkIs", id);
    public IReadOnlyList<Avans> GetAvanslar(int s, int y, int a) => Call<List<Avans>>("GetAvanslar", s, y, a);
    public int AddAvans(Avans a) => Call<int>("AddAvans", a);
    public void DeleteAvans(int id) => Void("DeleteAvans", id);
    public IReadOnlyList<Not> GetNotlar(int s) => Call<List<Not>>("GetNotlar", s);
    public int AddNot(Not n) => Call<int>("AddNot", n);
    public void DeleteNot(int id) => Void("DeleteNot", id);
    public IReadOnlyList<Medya> GetMedya(int s) => Call<List<Medya>>("GetMedya", s);
    public int AddMedya(Medya m) => Call<int>("AddMedya", m);
    public void DeleteMedya(int id) => Void("DeleteMedya", id);
    public IReadOnlyList<XGelir> GetXGelirler(int s) => Call<List<XGelir>>("GetXGelirler", s);
    public void SetXGelir(int s, int y, int a, decimal t) => Void("SetXGelir", s, y, a, t);

    public IReadOnlyList<Kullanici> GetKullanicilar() => Call<List<Kullanici>>("GetKullanicilar");
    public int AddKullanici(Kullanici k) => Call<int>("AddKullanici", k);
    public void UpdateKullanici(Kullanici k) => Void("UpdateKullanici", k);
    public void DeleteKullanici(int id) => Void("DeleteKullanici", id);

    public IReadOnlyList<(int Yil, int Ay)> GetDonemler(int s) => Call<List<(int, int)>>("GetDonemler", s);
    public IReadOnlyList<HakedisOzet> HakedisHesapla(int s, int y, int a) => Call<List<HakedisOzet>>("HakedisHesapla", s, y, a);
    public IReadOnlyList<KalfaHakedisDetay> HakedisDetayHesapla(int s, int y, int a) => Call<List<KalfaHakedisDetay>>("HakedisDetayHesapla", s, y, a);
    public IReadOnlyList<VerimlilikSatir> VerimlilikHesapla(int s, int y, int a) => Call<List<VerimlilikSatir>>("VerimlilikHesapla", s, y, a);
    /// <summary>
    /// Dictionary keys arrive as JSON property names, which are strings, and are parsed back into
    /// int keys.
    /// </summary>
    public IReadOnlyDictionary<int, decimal> GetImalatToplamlari(int s) => Call<Dictionary<int, decimal>>("GetImalatToplamlari", s);
}
