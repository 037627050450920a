/*
 * Manages application users: their name, password, role, view-only flag and which screens they may
 * open. Screen permissions are a checkbox per entry in Ekranlar, built once in the constructor and
 * reached through _cb. They are saved as a comma-joined list of screen names. Picking a role
 * applies a preset of checked screens. Loading a user with a saved list replaces that preset.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class KullanicilarView : UserControl
{
    /// <summary>
    /// Drives both the checkbox order and the order of names in the saved AcikEkranlar string; the
    /// names must not contain commas, since they are joined and split on commas.
    /// </summary>
    public static readonly string[] Ekranlar =
    {
        "Panel", "Puantaj", "İmalat", "Demir", "Kalfalar", "Personel", "İş Kalemleri",
        "Ek İş", "Hak Ediş", "Teminat", "Avans", "İşveren Geliri", "Medya", "Notlar",
        "Çıktılar", "Şantiyeler", "Kullanıcılar"
    };
    /// <summary>
    /// Money-related screens, left out of the Teknik Ofis preset.
    /// </summary>
    public static readonly HashSet<string> ParaEkranlari = new() { "Hak Ediş", "Teminat", "Avans", "İşveren Geliri" };

    /// <summary>
    /// Id of the user in the form; zero means a new user.
    /// </summary>
    private int _id;
    /// <summary>Düzenlenen kullanıcının kayıtlı şifre özeti (şifre alanı boş bırakılırsa korunur).</summary>
    private string _sifre = "";
    /// <summary>
    /// Screen name to its checkbox, filled in the constructor from Ekranlar.
    /// </summary>
    private readonly Dictionary<string, CheckBox> _cb = new();

    public KullanicilarView()
    {
        InitializeComponent();
        foreach (var ad in Ekranlar)
        {
            var cb = new CheckBox { Content = ad, Margin = new Thickness(0, 4, 12, 0), MinWidth = 130 };
            _cb[ad] = cb;
            EkranlarPanel.Children.Add(cb);
        }
        CRol.SelectedIndex = 0;
        Load();
    }

    private void Load()
        => Grid.ItemsSource = App.Data.GetKullanicilar().Select(k => new Row
        {
            Id = k.Id,
            KullaniciAdi = k.KullaniciAdi,
            RolMetin = (k.Rol == Rol.Yonetim ? "Yönetim" : k.Rol == Rol.Admin ? "Admin" : k.Rol == Rol.MerkezOfis ? "Merkez Ofis" : "Teknik Ofis") + (k.SaltGoruntu ? " (salt görüntü)" : "")
        }).ToList();

    private void Rol_Changed(object sender, SelectionChangedEventArgs e) => PresetUygula();

    private void PresetUygula()
    {
        // The combo index is cast to the Rol enum, so the combo items must be listed in the enum's
        // order.
        var rol = (Rol)CRol.SelectedIndex;
        foreach (var ad in Ekranlar)
        {
            bool secili = rol switch
            {
                Rol.Yonetim => ad != "Kullanıcılar",        // Kullanıcılar hariç hepsi
                Rol.Admin => true,                          // hepsi
                Rol.MerkezOfis => ad != "Kullanıcılar",     // Kullanıcılar hariç hepsi (para dahil)
                _ => !ParaEkranlari.Contains(ad) && ad != "Kullanıcılar", // Teknik Ofis
            };
            _cb[ad].IsChecked = secili;
        }
    }

    private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (Grid.SelectedItem is not Row row) return;
        // The grid Row carries only display fields, so the full user, with password and screens,
        // is fetched again by id.
        var k = App.Data.GetKullanicilar().FirstOrDefault(x => x.Id == row.Id);
        if (k == null) return;
        _id = k.Id;
        FormBaslik.Text = "Kullanıcı Düzenle";
        TAd.Text = k.KullaniciAdi;
        TSifre.Password = ""; _sifre = k.Sifre;
        // The role is set before the screens are checked, so if this fires Rol_Changed, the saved
        // list below still overrides the preset.
        CRol.SelectedIndex = (int)k.Rol;
        CVeri.IsChecked = !k.SaltGoruntu;
        var secili = k.AcikEkranlar.Split(',', System.StringSplitOptions.RemoveEmptyEntries).ToHashSet();
        // An empty saved list falls back to the role preset instead of leaving every box
        // unchecked.
        if (secili.Count > 0)
            foreach (var ad in Ekranlar) _cb[ad].IsChecked = secili.Contains(ad);
        else PresetUygula();
    }

    private void Yeni_Click(object sender, RoutedEventArgs e)
    {
        _id = 0;
        FormBaslik.Text = "Yeni Kullanıcı";
        TAd.Text = TSifre.Password = "";
        CRol.SelectedIndex = 0;
        CVeri.IsChecked = true;
        PresetUygula();
        Grid.SelectedItem = null;
    }

    private void Kaydet_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(TAd.Text)) { MessageBox.Show("Kullanıcı adı gerekli."); return; }
        var sec = Ekranlar.Where(ad => _cb[ad].IsChecked == true);
        var k = new Kullanici
        {
            Id = _id,
            KullaniciAdi = TAd.Text.Trim(),
            Sifre = _id != 0 && TSifre.Password.Length == 0 ? _sifre : TSifre.Password,
            Rol = (Rol)CRol.SelectedIndex,
            AcikEkranlar = string.Join(",", sec),
            SaltGoruntu = CVeri.IsChecked != true
        };
        if (_id == 0) App.Data.AddKullanici(k); else App.Data.UpdateKullanici(k);
        Load();
        Yeni_Click(sender, e);
    }

    private void Sil_Click(object sender, RoutedEventArgs e)
    {
        if (_id == 0) return;
        if (MessageBox.Show("Silinsin mi?", "Onay", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        App.Data.DeleteKullanici(_id);
        Load();
        Yeni_Click(sender, e);
    }

    public class Row
    {
        public int Id { get; set; }
        public string KullaniciAdi { get; set; } = "";
        public string RolMetin { get; set; } = "";
    }
}
