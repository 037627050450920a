/*
 * Lists, adds and deletes EkIsFisi records for the active site and selected month, and prints a
 * PDF for one chosen record. Each grid row carries both formatted text and the raw Tarih, Yevmiye
 * and Bedel values, because Yazdir_Click passes the raw values to Reports.EkIsOnay. As in
 * AvansView, the kalfa list is loaded once in the constructor and used both for the combo box and
 * to resolve names in Load.
 */
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class EkIsView : UserControl
{
    private Dictionary<int, string> _kalfaAd = new();

    public EkIsView()
    {
        InitializeComponent();
        AltBaslik.Text = $"{App.Ay:00}/{App.Yil}";
        DTarih.SelectedDate = DateTime.Now;
        var kalfalar = App.Data.GetKalfalar(App.AktifSantiyeId);
        CKalfa.ItemsSource = kalfalar;
        _kalfaAd = kalfalar.ToDictionary(k => k.Id, k => k.Ad);
        // Load resolves names through _kalfaAd, so it must follow the dictionary setup.
        Load();
    }

    private void Load()
    {
        // The total is YevmiyeSayisi times Bedel, e.g. 2.5 × 1200 = 3000, shown as "3.000 ₺".
        Grid.ItemsSource = App.Data.GetEkIsler(App.AktifSantiyeId, App.Yil, App.Ay)
            .Select(x => new Row
            {
                Id = x.Id,
                Tarih = x.Tarih,
                TarihMetin = x.Tarih.ToString("dd.MM.yyyy"),
                KalfaAd = _kalfaAd.TryGetValue(x.KalfaId, out var n) ? n : "?",
                Yevmiye = x.YevmiyeSayisi,
                Bedel = x.Bedel,
                BedelMetin = Num.Para(x.Bedel),
                ToplamMetin = Num.Para(x.YevmiyeSayisi * x.Bedel),
                Aciklama = x.Aciklama,
                Giren = x.GirenKullanici.Length > 0 ? $"{x.GirenKullanici} · {x.GirenTarih:dd.MM HH:mm}" : "",
            }).ToList();
    }

    private void Ekle_Click(object sender, RoutedEventArgs e)
    {
        if (CKalfa.SelectedValue is null) { MessageBox.Show("Kalfa seçin."); return; }
        App.Data.AddEkIs(new EkIsFisi
        {
            KalfaId = (int)CKalfa.SelectedValue,
            Tarih = DateOnly.FromDateTime(DTarih.SelectedDate ?? DateTime.Now),
            YevmiyeSayisi = Num.Dec(TYevmiye.Text),
            Bedel = Num.Dec(TBedel.Text),
            Aciklama = TAciklama.Text.Trim(),
            GirenKullanici = App.CurrentUser?.KullaniciAdi ?? "",
            GirenTarih = DateTime.Now,
        });
        // Clears the three text boxes but keeps the chosen kalfa and date.
        TYevmiye.Text = TBedel.Text = TAciklama.Text = "";
        Load();
    }

    private void Sil_Click(object sender, RoutedEventArgs e)
    {
        if (Grid.SelectedItem is not Row r) return;
        App.Data.DeleteEkIs(r.Id);
        Load();
    }

    private void Yazdir_Click(object sender, RoutedEventArgs e)
    {
        if (Grid.SelectedItem is not Row r) { MessageBox.Show("Listeden bir ek iş fişi seçin."); return; }
        // The kalfa name comes from the grid row, so a kalfa missing from the loaded list is
        // printed as "?".
        try { Reports.EkIsOnay(r.KalfaAd, r.Tarih, r.Aciklama, r.Yevmiye, r.Bedel); }
        catch (Exception ex) { MessageBox.Show("PDF oluşturulamadı: " + ex.Message); }
    }

    /// <summary>
    /// Grid row; raw values sit beside display strings so printing needs no second lookup.
    /// </summary>
    public class Row
    {
        public int Id { get; set; }
        public DateOnly Tarih { get; set; }
        public string TarihMetin { get; set; } = "";
        public string KalfaAd { get; set; } = "";
        public decimal Yevmiye { get; set; }
        public decimal Bedel { get; set; }
        public string BedelMetin { get; set; } = "";
        public string ToplamMetin { get; set; } = "";
        public string Aciklama { get; set; } = "";
        public string Giren { get; set; } = "";
    }
}
