/*
 * Hosts the main shell: navigation radio buttons, month and year combos, and a site combo. Every
 * change rebuilds the current page view from scratch through Yerlestir and Olustur. _dolduruluyor
 * stops the change handlers from reacting while the combos are filled by code. Permissions hide
 * navigation buttons, and read-only mode disables editing controls once a view has loaded. In
 * server mode a 10-second timer rebuilds the page unless the user is busy.
 */
using Prilavel.Core;
using Prilavel.App.Views;

namespace Prilavel.App;

public partial class MainWindow : System.Windows.Window
{
    /// <summary>
    /// Indexed by month number minus one, so month 1 maps to "Ocak".
    /// </summary>
    private static readonly string[] AyAdlari =
        { "Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran", "Temmuz",
          "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık" };

    /// <summary>
    /// True while the combos are being filled by code, so their change handlers ignore the
    /// selection changes this causes.
    /// </summary>
    private bool _dolduruluyor;
    /// <summary>
    /// The current page key; it matches the radio buttons' Tag values and the cases in Olustur.
    /// </summary>
    private string _tag = "Panel";
    private System.Windows.Threading.DispatcherTimer? _yenileZamanlayici;

    public MainWindow()
    {
        InitializeComponent();
        DonemCombolariDoldur();
        SantiyeComboYenile();
        ProfilAd.Text = App.CurrentUser?.KullaniciAdi ?? "";
        YetkileriUygula();

        // ilk açılan sayfa: aktif şantiye yoksa Şantiyeler, değilse Panel, o da yetkisizse ilk görünen sayfa
        var ilk = (App.AktifSantiyeId == 0 && App.Yetkili("Şantiyeler")) ? "Şantiyeler"
            : App.Yetkili("Panel") ? "Panel"
            : TumRadyolar().Where(r => r.Visibility == System.Windows.Visibility.Visible)
                           .Select(r => r.Tag as string).FirstOrDefault() ?? "Panel";
        // hedef is null when no radio button has this tag; the page is then built directly by
        // Goster.
        var hedef = TumRadyolar().FirstOrDefault(r => (r.Tag as string) == ilk);
        if (hedef is not null && hedef.IsChecked == true) Goster(ilk);   // zaten işaretliyse olay gelmiyor
        else if (hedef is not null) hedef.IsChecked = true;
        else Goster(ilk);

        // Sunucu modunda her 10 sn otomatik veri tazele (yerel modda gereksiz)
        if (App.Data is ApiDataStore)
        {
            _yenileZamanlayici = new System.Windows.Threading.DispatcherTimer
            { Interval = System.TimeSpan.FromSeconds(10) };
            _yenileZamanlayici.Tick += (_, _) => OtomatikYenile();
            _yenileZamanlayici.Start();
            // Stops the timer once the window closes, so ticks no longer rebuild a page that is
            // gone.
            Closed += (_, _) => _yenileZamanlayici.Stop();
        }
    }

    /// <summary>
    /// Each tick replaces the whole page view, so the tick is skipped whenever a rebuild could
    /// throw away what the user is typing or clicking.
    /// </summary>
    private void OtomatikYenile()
    {
        // yazı yazılırken / fare basılıyken ellemeyelim
        if (System.Windows.Input.Keyboard.FocusedElement is System.Windows.Controls.Primitives.TextBoxBase) return;
        if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed) return;
        if (_tag is "Ek İş" or "Çıktılar" or "Kullanıcılar" or "Şantiyeler") return;   // formlarda bekle
        try { YenidenYukle(); } catch { }   // hatalar sessiz geçsin
    }

    private System.Collections.Generic.IEnumerable<System.Windows.Controls.RadioButton> TumRadyolar() =>
        Nav.Children.OfType<System.Windows.Controls.RadioButton>();

    private void YetkileriUygula()
    {
        // A button's Tag is also its permission key; a button with no Tag is checked against an
        // empty string.
        foreach (var rb in TumRadyolar())
            rb.Visibility = App.Yetkili((rb.Tag as string) ?? "") ? System.Windows.Visibility.Visible
                                                                  : System.Windows.Visibility.Collapsed;
        MiKullanici.Visibility = App.Yetkili("Kullanıcılar") ? System.Windows.Visibility.Visible
                                                             : System.Windows.Visibility.Collapsed;
    }

    private void Profil_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        BtnProfil.ContextMenu.PlacementTarget = BtnProfil;
        BtnProfil.ContextMenu.IsOpen = true;
    }

    private void MenuKullanici_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        if (App.Yetkili("Kullanıcılar")) RbKullanici.IsChecked = true;
    }

    private void Cikis_Click(object sender, System.Windows.RoutedEventArgs e) => App.Logout();

    private void DonemCombolariDoldur()
    {
        _dolduruluyor = true;
        // Month items carry the numbers 1 to 12 together with their names from AyAdlari.
        CAy.ItemsSource = System.Linq.Enumerable.Range(1, 12)
            .Select(i => new Secenek<int, string>(i, AyAdlari[i - 1])).ToList();
        CAy.SelectedValue = App.Ay;
        int buYil = System.DateTime.Now.Year;
        // With current year Y this lists Y-3 through Y+4; if App.Yil falls outside that range, no
        // year is selected.
        CYil.ItemsSource = Enumerable.Range(buYil - 3, 8).ToList();
        CYil.SelectedItem = App.Yil;
        _dolduruluyor = false;
    }

    public void SantiyeComboYenile()
    {
        _dolduruluyor = true;
        var santiyeler = App.Data.GetSantiyeler();
        CSantiye.ItemsSource = santiyeler;
        // When there is no active site, the combo is left with no selection.
        if (App.AktifSantiyeId != 0) CSantiye.SelectedValue = App.AktifSantiyeId;
        _dolduruluyor = false;
    }

    private void Santiye_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (_dolduruluyor || CSantiye.SelectedValue is null) return;
        int id = (int)CSantiye.SelectedValue;
        // Choosing the site that is already active returns early, so there is no needless reload.
        if (id == App.AktifSantiyeId) return;
        // The data store is told first, then App state is updated, and only then is the page
        // rebuilt.
        App.Data.SetAktif(id);
        App.AktifSantiyeId = id;
        App.AktifSantiyeAd = (CSantiye.SelectedItem as Santiye)?.Ad ?? "";
        YenidenYukle();
    }

    private void Donem_Changed(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (_dolduruluyor) return;
        // Each combo is read on its own; an empty selection keeps the earlier App value.
        if (CAy.SelectedValue is int a) App.Ay = a;
        if (CYil.SelectedItem is int y) App.Yil = y;
        YenidenYukle();
    }

    private void Nav_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
        // Checked can fire during InitializeComponent; the constructor picks the first page
        // itself.
        if (!IsInitialized) return;
        string tag = (sender as System.Windows.Controls.RadioButton)?.Tag as string ?? "Panel";
        Goster(tag);
    }

    private void Goster(string tag) { _tag = tag; Yerlestir(); }

    /// <summary>Aktif sayfayı mevcut veri/ay/şantiyeyle yeniden kurar.</summary>
    private void YenidenYukle()
    {
        if (IsInitialized) Yerlestir();
    }

    private void Yerlestir()
    {
        // A fresh view is built every time, so any state held by the old view is lost.
        var view = Olustur(_tag);
        // Salt-Görüntü: tüm Kaydet/Sil/Ekle/değiştir düğmeleri ve düzenlenebilir alanlar pasif
        if (App.SaltGoruntu)
            view.Loaded += (_, _) => SaltGoruntuUygula(view);
        Icerik.Content = view;
    }

    private static void SaltGoruntuUygula(System.Windows.DependencyObject root)
    {
        // Walks the visual tree depth-first, changing controls by their type.
        int n = System.Windows.Media.VisualTreeHelper.GetChildrenCount(root);
        for (int i = 0; i < n; i++)
        {
            var child = System.Windows.Media.VisualTreeHelper.GetChild(root, i);
            if (child is System.Windows.Controls.Button b)
            {
                string metin = b.Content?.ToString() ?? "";
                // Buttons whose text contains "PDF" or "Aç" stay enabled; content that is not text
                // is judged by its ToString.
                if (!(metin.Contains("PDF") || metin.Contains("Aç")))   // baskı/dışa aktarma serbest
                    b.IsEnabled = false;
            }
            else if (child is System.Windows.Controls.TextBox t) t.IsReadOnly = true;
            else if (child is System.Windows.Controls.DataGrid g) g.IsReadOnly = true;
            else if (child is System.Windows.Controls.DatePicker d) d.IsEnabled = false;
            else if (child is System.Windows.Controls.ComboBox c) c.IsEnabled = false;
            else if (child is System.Windows.Controls.CheckBox k) k.IsEnabled = false;
            SaltGoruntuUygula(child);
        }
    }

    /// <summary>
    /// An unknown tag falls through to a PlaceholderView that shows the tag.
    /// </summary>
    private System.Windows.Controls.UserControl Olustur(string tag) => tag switch
    {
        "Panel" => new PanelView(),
        "Puantaj" => new PuantajView(),
        "İmalat" => new ImalatView(),
        "Demir" => new DemirView(),
        "Kalfalar" => new KalfalarView(),
        "Personel" => new PersonelView(),
        "İş Kalemleri" => new IsKalemleriView(),
        "Hak Ediş" => new HakEdisView(),
        "Teminat" => new TeminatView(),
        "Avans" => new AvansView(),
        "İşveren Geliri" => new XGeliriView(),
        "Ek İş" => new EkIsView(),
        "Medya" => new MedyaView(),
        "Notlar" => new NotlarView(),
        "Çıktılar" => new CiktilarView(),
        "Şantiyeler" => new SantiyeView(),
        "Kullanıcılar" => new KullanicilarView(),
        _ => new PlaceholderView(tag),
    };
}
