/*
 * Lists, adds and deletes Avans records for the active site and the selected month, shown in a
 * grid of preformatted Row objects. The constructor loads the site's kalfa list once; it feeds
 * both the combo box and a name lookup that Load uses to label each row. Every add or delete
 * reloads the grid from App.Data.
 */
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class AvansView : UserControl
{
    /// <summary>
    /// Kalfa Id to Ad lookup; a record whose KalfaId is not in the loaded list shows "?" in the
    /// grid.
    /// </summary>
    private Dictionary<int, string> _kalfaAd = new();

    public AvansView()
    {
        InitializeComponent();
        AltBaslik.Text = $"{App.Ay:00}/{App.Yil}";
        DTarih.SelectedDate = DateTime.Now;
        var kalfalar = App.Data.GetKalfalar(App.AktifSantiyeId);
        CKalfa.ItemsSource = kalfalar;
        _kalfaAd = kalfalar.ToDictionary(k => k.Id, k => k.Ad);
        // Load reads _kalfaAd, so it must run after the dictionary is built.
        Load();
    }

    private void Load()
    {
        // The Giren column stays empty when no user name was stored, otherwise it reads "user ·
        // dd.MM HH:mm".
        Grid.ItemsSource = App.Data.GetAvanslar(App.AktifSantiyeId, App.Yil, App.Ay).Select(a => new Row
        {
            Id = a.Id,
            TarihMetin = a.Tarih.ToString("dd.MM.yyyy"),
            KalfaAd = _kalfaAd.TryGetValue(a.KalfaId, out var n) ? n : "?",
            TutarMetin = Num.Para(a.Tutar),
            Aciklama = a.Aciklama,
            Giren = a.GirenKullanici.Length > 0 ? $"{a.GirenKullanici} · {a.GirenTarih:dd.MM HH:mm}" : "",
        }).ToList();
    }

    private void Ekle_Click(object sender, RoutedEventArgs e)
    {
        if (CKalfa.SelectedValue is null) { MessageBox.Show("Kalfa seçin."); return; }
        App.Data.AddAvans(new Avans
        {
            KalfaId = (int)CKalfa.SelectedValue,
            Tarih = DateOnly.FromDateTime(DTarih.SelectedDate ?? DateTime.Now),
            Tutar = Num.Dec(TTutar.Text),
            Aciklama = TAciklama.Text.Trim(),
            GirenKullanici = App.CurrentUser?.KullaniciAdi ?? "",
            GirenTarih = DateTime.Now,
        });
        // Clears only amount and note; the chosen kalfa and date remain for the next entry.
        TTutar.Text = TAciklama.Text = "";
        Load();
    }

    private void Sil_Click(object sender, RoutedEventArgs e)
    {
        if (Grid.SelectedItem is not Row r) return;
        App.Data.DeleteAvans(r.Id);
        Load();
    }

    public class Row
    {
        public int Id { get; set; }
        public string TarihMetin { get; set; } = "";
        public string KalfaAd { get; set; } = "";
        public string TutarMetin { get; set; } = "";
        public string Aciklama { get; set; } = "";
        public string Giren { get; set; } = "";
    }
}
