/*
 * Lists, adds and deletes work records for the active site in the App.Yil/App.Ay period. The
 * constructor fills the month, year, item and foreman pickers and builds id-to-text lookups from
 * the same item and foreman lists. Load turns each record into a display Row using those lookups.
 * Ekle_Click and Sil_Click write through App.Data and then call Load so the grid matches the
 * store. The lookups are built only once, so items or foremen added elsewhere show as "?" until
 * the view is recreated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class ImalatView : UserControl
{
    /// <summary>
    /// Index 0 is empty so that month numbers 1 to 12 index their names directly.
    /// </summary>
    private static readonly string[] AyAd = { "", "Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran", "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık" };
    private Dictionary<int, string> _pozAd = new();
    private Dictionary<int, string> _pozBirim = new();
    private Dictionary<int, string> _kalfaAd = new();
    public ImalatView()
    {
        InitializeComponent();
        AltBaslik.Text = $"{App.Ay:00}/{App.Yil}";
        DTarih.SelectedDate = DateTime.Now;
        // Each entry pairs a month number with its name, so CAy.SelectedValue yields an int that
        // Ekle_Click reads back.
        CAy.ItemsSource = Enumerable.Range(1, 12).Select(i => new { Id = i, Ad = AyAd[i] }).ToList();
        CAy.SelectedValue = App.Ay;
        // Eight years, from three before the current year to four after it.
        CYil.ItemsSource = Enumerable.Range(DateTime.Now.Year - 3, 8).ToList();
        CYil.SelectedItem = App.Yil;
        var kalemler = App.Data.GetIsKalemleri(App.AktifSantiyeId);
        var kalfalar = App.Data.GetKalfalar(App.AktifSantiyeId);
        CPoz.ItemsSource = kalemler;
        CKalfa.ItemsSource = kalfalar;
        // ToDictionary throws if two items share an Id, which would stop the view from being
        // built.
        _pozAd = kalemler.ToDictionary(p => p.Id, p => p.Ad);
        _pozBirim = kalemler.ToDictionary(p => p.Id, p => p.Birim);
        _kalfaAd = kalfalar.ToDictionary(k => k.Id, k => k.Ad);
        Load();
    }
    public class Row {
        public int Id { get; set; }
        public string TarihMetin { get; set; } = "";
        public string PozAd { get; set; } = "";
        public string KalfaAd { get; set; } = "";
        public string Konum { get; set; } = "";
        public string MiktarMetin { get; set; } = "";
        public string Giren { get; set; } = "";
    }

    private void Load()
    {
        // Rows whose item or foreman Id is missing from the lookups show "?". A missing unit
        // leaves only the amount, because Trim drops the trailing space. Giren stays blank when no
        // user name was recorded.
        Grid.ItemsSource = App.Data.GetImalatlar(App.AktifSantiyeId, App.Yil, App.Ay).Select(i => new Row {
            Id = i.Id, TarihMetin = i.Tarih.ToString("dd.MM.yyyy"),
            PozAd = _pozAd.TryGetValue(i.IsKalemiId, out var pa) ? pa : "?",
            KalfaAd = _kalfaAd.TryGetValue(i.KalfaId, out var ka) ? ka : "?",
            Konum = i.Konum,
            MiktarMetin = (Num.Say(i.Miktar) + " " + (_pozBirim.TryGetValue(i.IsKalemiId, out var b) ? b : "")).Trim(),
            Giren = i.GirenKullanici.Length > 0 ? $"{i.GirenKullanici} · {i.GirenTarih:dd.MM HH:mm}" : ""
        }).ToList();
    }

    private void Mod_Changed(object sender, RoutedEventArgs e)
    {
        // Skips calls made before the control is loaded, so panel visibility is only changed
        // afterwards.
        if (!IsLoaded) return;
        bool aylik = RbAylik.IsChecked == true;
        TarihPanel.Visibility = aylik ? Visibility.Collapsed : Visibility.Visible;
        AylikDonemPanel.Visibility = aylik ? Visibility.Visible : Visibility.Collapsed;
    }

    private void Ekle_Click(object sender, RoutedEventArgs e)
    {
        if (CPoz.SelectedValue == null || CKalfa.SelectedValue == null) { MessageBox.Show("İş kalemi ve kalfa seçin."); return; }
        DateOnly tarih;
        if (RbAylik.IsChecked == true)
        {
            // Falls back to the App period when either picker holds no int.
            int ay = CAy.SelectedValue is int a ? a : App.Ay; int yil = CYil.SelectedItem is int y ? y : App.Yil;
            // Leap years are handled by DaysInMonth: month 2 of a leap year gives day 29.
            tarih = new DateOnly(yil, ay, DateTime.DaysInMonth(yil, ay)); // ayın son gününe kayıt
        }
        else tarih = DateOnly.FromDateTime(DTarih.SelectedDate ?? DateTime.Now);
        // Load queries by App.Yil and App.Ay rather than by this date, so a record dated in
        // another month is saved but does not appear in the grid.
        App.Data.AddImalat(new Imalat
        {
            Tarih = tarih, IsKalemiId = (int)CPoz.SelectedValue, KalfaId = (int)CKalfa.SelectedValue,
            Konum = TKonum.Text.Trim(), Miktar = Num.Dec(TMiktar.Text),
            GirenKullanici = App.CurrentUser?.KullaniciAdi ?? "", GirenTarih = DateTime.Now
        });
        // Only the text fields are cleared; the item, foreman and date choices stay for the next
        // entry.
        TKonum.Text = TMiktar.Text = "";
        Load();
    }

    private void Sil_Click(object sender, RoutedEventArgs e)
    {
        // Deletes straight away without asking for confirmation.
        if (Grid.SelectedItem is not Row r) return;
        App.Data.DeleteImalat(r.Id);
        Load();
    }
}
