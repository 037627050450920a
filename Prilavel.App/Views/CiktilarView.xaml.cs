/*
 * Report page: each button hands a Reports method to Calistir, which refuses to run while no site
 * is active and turns any exception into a message box. Changing the day fills the weather box
 * from Weather for the active site's city, and that text is passed only to the daily report.
 */
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class CiktilarView : UserControl
{
    public CiktilarView()
    {
        InitializeComponent();
        AltBaslik.Text = $"{App.AktifSantiyeAd} · {App.Ay:00}/{App.Yil}";
        DGun.SelectedDate = DateTime.Now;
        // Users without the "Hak Ediş" permission get the HakedisKart element collapsed.
        if (!App.Yetkili("Hak Ediş")) HakedisKart.Visibility = Visibility.Collapsed;
    }

    private void Gunluk_Click(object sender, RoutedEventArgs e)
        => Calistir(() => Reports.GunlukRapor(DateOnly.FromDateTime(DGun.SelectedDate ?? DateTime.Now), THava.Text.Trim()));

    private async void Gun_Changed(object sender, SelectionChangedEventArgs e)
    {
        // The city comes from the active site's record; with no matching site or an empty city the
        // weather box is left as it was.
        var sehir = App.Data.GetSantiyeler().FirstOrDefault(s => s.Id == App.AktifSantiyeId)?.Sehir ?? "";
        if (string.IsNullOrWhiteSpace(sehir)) return;
        // Placeholder while the request runs; any failure, including timeout, clears the box.
        THava.Text = "…";
        try { THava.Text = await Weather.GetirAsync(sehir, DateOnly.FromDateTime(DGun.SelectedDate ?? DateTime.Now)); }
        catch { THava.Text = ""; }
    }

    private void Calistir(Action rapor)
    {
        // An Id of 0 is treated as no site chosen.
        if (App.AktifSantiyeId == 0) { MessageBox.Show("Önce bir şantiye seçin."); return; }
        try { rapor(); }
        catch (Exception ex) { MessageBox.Show("PDF oluşturulamadı: " + ex.Message); }
    }

    private void Puantaj_Click(object sender, RoutedEventArgs e) => Calistir(Reports.PuantajCetveli);

    private void Hakedis_Click(object sender, RoutedEventArgs e) => Calistir(Reports.KalfaHakedis);

    private void HakedisKumul_Click(object sender, RoutedEventArgs e) => Calistir(Reports.KalfaHakedisKumulatif);

    private void Demir_Click(object sender, RoutedEventArgs e) => Calistir(Reports.DemirOzeti);
}
