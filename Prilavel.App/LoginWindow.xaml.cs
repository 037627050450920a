/*
 * Shows a login dialog that signs the user in either against a server through ApiDataStore or
 * against the local user list, then puts the chosen data store and user into the shared App state.
 * The constructor fills in any remembered name and password and the saved mode. The button and the
 * Enter key both run Dogrula. On success it saves the mode and the remember-me choice and closes
 * with DialogResult true. Any exception shows a message and keeps the dialog open.
 */
namespace Prilavel.App;

public partial class LoginWindow : System.Windows.Window
{
    public LoginWindow()
    {
        InitializeComponent();
        // Kayıtlı kullanıcı varsa alanları doldur
        var h = App.HatirlananBilgi();
        // The positional pattern only matches when a remembered name and password pair came back;
        // otherwise the name field gets focus.
        if (h is (var ad, var sifre))
        {
            TAd.Text = ad; TSifre.Password = sifre; CHatirla.IsChecked = true;
        }
        else TAd.Focus();

        // sunucu modu ayarını doldur (kayıtlı ayar yoksa varsayılan sunucu)
        var (mod, url) = App.AyarOku();
        // Only server mode is restored here; in local mode the radio selection stays as the XAML
        // sets it.
        if (mod) { RbSunucu.IsChecked = true; TUrl.Text = url; }
    }

    private void Mod_Changed(object sender, System.Windows.RoutedEventArgs e)
    {
        // SunucuPanel can still be null when this handler fires while the XAML is being loaded.
        if (SunucuPanel is not null)
            SunucuPanel.Visibility = RbSunucu.IsChecked == true
                ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
    }

    private void Giris_Click(object sender, System.Windows.RoutedEventArgs e) => Dogrula();

    private void Sifre_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == System.Windows.Input.Key.Enter) Dogrula();
    }

    private void HataGoster(string m) { Hata.Text = m; Hata.Visibility = System.Windows.Visibility.Visible; }

    private void Dogrula()
    {
        // The name is trimmed but the password is used exactly as typed.
        var ad = TAd.Text.Trim();
        var sifre = TSifre.Password;
        try
        {
            if (RbSunucu.IsChecked == true)
            {
                var url = TUrl.Text.Trim();
                if (url.Length == 0) { HataGoster("Sunucu adresi girin."); return; }
                var (token, me) = ApiDataStore.Login(url, ad, sifre);
                App.Data = new ApiDataStore(url, token);
                App.CurrentUser = me;
                App.AktifSantiyeAyarla();
                App.AyarYaz(true, url);
            }
            else
            {
                // The name match ignores case and the password is checked by SifreDogru; if
                // several users match, the first one wins.
                var u = App.Yerel.GetKullanicilar()
                    .FirstOrDefault(k => string.Equals(k.KullaniciAdi, ad,
                        System.StringComparison.OrdinalIgnoreCase) && k.SifreDogru(sifre));
                if (u is null) { HataGoster("Kullanıcı adı veya şifre hatalı."); return; }
                App.Data = App.Yerel;
                App.CurrentUser = u;
                App.AktifSantiyeAyarla();
                Prilavel.Core.SqliteDataStore.GirenAd = u.KullaniciAdi;
                App.AyarYaz(false, "");
            }
        }
        catch (System.Exception ex) { HataGoster("Bağlantı/giriş hatası: " + ex.Message); return; }

        // Remember-me is only touched after a successful login, and unchecking it deletes the
        // stored credentials.
        if (CHatirla.IsChecked == true) App.HatirlaYaz(ad, sifre);
        else App.HatirlaSil();
        DialogResult = true; Close();
    }

    private void Kapat_Click(object sender, System.Windows.RoutedEventArgs e)
    { DialogResult = false; Close(); }
}
