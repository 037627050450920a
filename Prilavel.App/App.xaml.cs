/*
 * Starts the desktop application and holds its process-wide state: the current data source, the
 * signed-in user, the active site and the chosen year and month. Startup opens the local SQLite
 * store first, seeds a default administrator when it has no users, then runs the login flow, which
 * either opens the main window or shuts down; Logout re-enters that same flow. Settings and
 * remembered credentials are kept as small line files in a folder under the user's local
 * application data, and permission checks read the signed-in user's role and screen list.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Prilavel.Core;

namespace Prilavel.App;

public partial class App : System.Windows.Application
{
    /// <summary>Varsayılan sunucu adresi.</summary>
    public const string VarsayilanSunucu = "http://203.0.113.10:5000";
    /// <summary>
    /// Every screen goes through this store; OnStartup points it at the local database, and its
    /// public setter lets it be replaced afterwards.
    /// </summary>
    public static IDataStore Data { get; set; } = null!;
    /// <summary>Açılışta açılan yerel veritabanı (yerel girişte yeniden kullanılır).</summary>
    public static SqliteDataStore Yerel { get; private set; } = null!;
    public static string AktifSantiyeAd { get; set; } = "";
    public static int Yil { get; set; } = DateTime.Now.Year;
    public static int Ay { get; set; } = DateTime.Now.Month;

    /// <summary>Giriş yapan kullanıcı.</summary>
    public static Kullanici? CurrentUser { get; set; }

    /// <summary>Maliyetle ilgili alanlar (ücret/birim fiyat) bu kullanıcıya kapalı mı?</summary>
    public static bool SaltGoruntu => CurrentUser?.SaltGoruntu ?? false;

    /// <summary>Çelik prim gün sayısını görür (admin/merkez ofis veya yönetim)?</summary>
    public static bool PrimGunGorur
        => CurrentUser is { Rol: Rol.Admin or Rol.MerkezOfis or Rol.Yonetim };

    /// <summary>Çelik prim gün sayısını değiştirebilir mi (admin/merkez ofis, salt görüntü değil)?</summary>
    public static bool PrimGunGirer
        => CurrentUser is { } k && !k.SaltGoruntu && (k.Rol == Rol.Admin || k.Rol == Rol.MerkezOfis);

    /// <summary>Aktif şantiyenin kimliği.</summary>
    public static int AktifSantiyeId { get; set; }

    private static string Dir => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrilavelSantiyeTakip");
    private static string RememberFile => Path.Combine(Dir, "remember.txt");
    private static string SettingsFile => Path.Combine(Dir, "settings.txt");

    /// <summary>Uygulama ayarı: (sunucu mod mu, sunucu adresi).</summary>
    public static (bool Sunucu, string Url) AyarOku()
    {
        if (!File.Exists(SettingsFile)) return (true, VarsayilanSunucu);
        var s = File.ReadAllLines(SettingsFile);
        // Only a first line of exactly "sunucu" means server mode; anything else, or an empty
        // file, means local. A missing second line gives an empty address.
        return (s.Length > 0 && s[0] == "sunucu", s.Length > 1 ? s[1] : "");
    }

    public static void AyarYaz(bool sunucu, string url)
        => File.WriteAllLines(SettingsFile, new[] { sunucu ? "sunucu" : "yerel", url });

    /// <summary>Aktif şantiyenin kimliğini ve adını veri kaynağından yeniler.</summary>
    public static void AktifSantiyeAyarla()
    {
        // Reads whichever store Data points to at the time of the call; no active site gives id 0
        // and an empty name.
        var s = Data.GetAktifSantiye();
        AktifSantiyeId = s?.Id ?? 0;
        AktifSantiyeAd = s?.Ad ?? "";
    }

    protected override void OnStartup(System.Windows.StartupEventArgs e)
    {
        base.OnStartup(e);
        QuestPDF.Settings.License = QuestPDF.Infrastructure.LicenseType.Community;
        Directory.CreateDirectory(Dir);
        // Önce yerel veritabanı — giriş ekranı kullanıcıları buradan bulur.
        var sql = new SqliteDataStore(Path.Combine(Dir, "data.db"));
        sql.Initialize();
        // Both point to the same local store here, so Yerel stays reachable even after Data is
        // pointed elsewhere.
        Data = Yerel = sql;
        // İlk çalıştırma: açık/yerel modda varsayılan yönetici.
        if (sql.GetKullanicilar().Count == 0)
            sql.AddKullanici(new Kullanici { KullaniciAdi = "admin", Sifre = "admin", Rol = Rol.Admin, AcikEkranlar = "" });
        AktifSantiyeId = sql.GetAktifSantiye()?.Id ?? 0;
        AktifSantiyeAd = sql.GetAktifSantiye()?.Ad ?? "";
        GirisAkisi();
    }

    /// <summary>Giriş penceresini göster; başarılıysa ana pencereyi aç, yoksa kapat.</summary>
    private void GirisAkisi()
    {
        // While the login dialog is the only window, closing it must not end the process, so
        // shutdown stays explicit until the main window is shown.
        ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
        var login = new LoginWindow();
        if (login.ShowDialog() == true && CurrentUser != null)
        {
            var main = new MainWindow();
            MainWindow = main;
            ShutdownMode = System.Windows.ShutdownMode.OnLastWindowClose;
            main.Show();
        }
        else Shutdown();
    }

    public static void HatirlaYaz(string ad, string sifre)
        => File.WriteAllLines(RememberFile, new[] { ad, SifreSakla(sifre) });

    /// <summary>
    /// The password is encrypted with Windows data protection for the current user account and
    /// stored as Base64, so only that account can read it back.
    /// </summary>
    private static string SifreSakla(string sifre)
        => Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(sifre), null, DataProtectionScope.CurrentUser));

    private static string SifreAc(string kayit)
    {
        try
        {
            return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(kayit), null, DataProtectionScope.CurrentUser));
        }
        catch (Exception ex) when (ex is FormatException or CryptographicException)
        {
            // A stored line that is not Base64 or cannot be decrypted for this user is returned
            // unchanged as the password.
            return kayit;
        }
    }
    public static void HatirlaSil() { try { if (File.Exists(RememberFile)) File.Delete(RememberFile); } catch { } }
    public static (string Ad, string Sifre)? HatirlananBilgi()
    {
        if (!File.Exists(RememberFile)) return null;
        var s = File.ReadAllLines(RememberFile);
        // Two or more lines give the name and decrypted password, one line gives the name with an
        // empty password, and an empty file gives null.
        return s.Length >= 2 ? (s[0], SifreAc(s[1])) : s.Length == 1 ? (s[0], "") : null;
    }

    /// <summary>Oturumu kapat; giriş ekranını yeniden göster.</summary>
    public static void Logout()
    {
        CurrentUser = null;
        var app = (App)Current;
        // Set before closing the main window, because in last-window-close mode closing it would
        // shut the application down before the login dialog appears.
        app.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
        System.Windows.Application.Current.MainWindow?.Close();
        app.GirisAkisi();
    }

    /// <summary>Giriş yapan kullanıcı bu ekranı açabilir mi?</summary>
    public static bool Yetkili(string ekran)
    {
        if (CurrentUser is not { } k || k.Rol == Rol.Admin) return true;
        // Entries are split on commas without trimming, so "A, B" holds " B" and does not match
        // "B".
        var el = k.AcikEkranlar.Split(',', StringSplitOptions.RemoveEmptyEntries).ToHashSet();
        // A non-empty list replaces the role rules entirely, so it can even grant the users
        // screen.
        if (el.Count > 0) return el.Contains(ekran); // yönetici özel izin atadıysa o kullanılır
        // Without a list, office and management roles see everything except the users screen;
        // other roles also lose the screens in ParaEkranlari.
        return k.Rol switch
        {
            Rol.MerkezOfis => ekran != "Kullanıcılar",
            Rol.Yonetim => ekran != "Kullanıcılar",
            _ => !Views.KullanicilarView.ParaEkranlari.Contains(ekran) && ekran != "Kullanıcılar",
        };
    }
}
