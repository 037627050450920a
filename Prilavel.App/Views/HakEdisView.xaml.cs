/*
 * Shows payment summaries for the active site in one of several layouts, chosen by the RbDetay,
 * RbKumul and RbIcmal checks, with a single-period table as the fallback. Yukle is the one entry
 * point: the constructor calls it, and so does every mode change after load. The table modes
 * rebuild the DataGrid columns with SetCols and bind lists of string-only row objects. The
 * detailed mode hides the grid and fills DetayPanel with cards built by KalfaKart, Satir and Ozet.
 * Each mode ends by writing the ToplamNet and ToplamTeminat footer texts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class HakEdisView : UserControl
{
    /// <summary>
    /// Every amount is stored already formatted by Num.Para, so the grid shows text exactly as
    /// formatted and never reformats it.
    /// </summary>
    public class Row
    {
        public string Donem { get; set; } = "";
        public string KalfaAd { get; set; } = "";
        public string Imalat { get; set; } = "";
        public string EkIs { get; set; } = "";
        public string Brut { get; set; } = "";
        public string Teminat { get; set; } = "";
        public string Avans { get; set; } = "";
        public string Net { get; set; } = "";
    }

    /// <summary>
    /// One row per period: that month's values next to running totals up to and including that
    /// period.
    /// </summary>
    public class KumRow
    {
        public string Donem { get; set; } = "";
        public string AyImalat { get; set; } = "";
        public string AyNet { get; set; } = "";
        public string KumImalat { get; set; } = "";
        public string KumNet { get; set; } = "";
    }

    /// <summary>
    /// Index 0 is empty so month numbers 1 to 12 index directly, e.g. ay = 3 gives "Mart". A month
    /// outside 1 to 12 throws IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] AyAd =
        { "", "Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran", "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık" };

    public HakEdisView()
    {
        InitializeComponent();
        // Runs after InitializeComponent so the named controls exist when Yukle reads them.
        Yukle();
    }

    /// <summary>
    /// The IsLoaded check skips change events raised before the control is loaded, such as during
    /// initialization, since the constructor already calls Yukle once.
    /// </summary>
    private void Mod_Changed(object sender, RoutedEventArgs e) { if (IsLoaded) Yukle(); }

    /// <summary>
    /// Each tuple gives the header, the bound property path, a fixed pixel width and Fill. A Fill
    /// column takes a star share and ignores W, which is why callers pass 0 there. Clearing first
    /// makes each mode replace the columns rather than append to them.
    /// </summary>
    private void SetCols(params (string H, string B, double W, bool Fill)[] cols)
    {
        Grid.Columns.Clear();
        foreach (var (H, B, W, Fill) in cols)
            Grid.Columns.Add(new DataGridTextColumn
            {
                Header = H, Binding = new System.Windows.Data.Binding(B),
                Width = Fill ? new DataGridLength(1, DataGridLengthUnitType.Star) : new DataGridLength(W)
            });
    }

    private void Yukle()
    {
        // The detailed mode returns before the visibility swap below, because Detayli does the
        // opposite swap itself.
        if (RbDetay.IsChecked == true) { Detayli(); return; }
        Grid.Visibility = Visibility.Visible; DetayHost.Visibility = Visibility.Collapsed;
        if (RbKumul.IsChecked == true) { Kumulatif(); return; }
        // İcmal ya da Seçili
        SetCols(("Dönem", "Donem", 120, false), ("Kalfa", "KalfaAd", 0, true), ("İmalat", "Imalat", 120, false),
                ("Ek İş", "EkIs", 100, false), ("Brüt", "Brut", 120, false), ("Teminat (-)", "Teminat", 110, false),
                ("Avans (-)", "Avans", 100, false), ("NET", "Net", 130, false));
        // DonemEkle captures rows and both totals, so they must be declared before any DonemEkle call.
        var rows = new List<Row>(); decimal toplamNet = 0, toplamTeminat = 0;
        // All-periods branch: one DonemEkle call per period from GetDonemler, so the footer totals
        // span every period. The other branch covers only App.Yil/App.Ay.
        if (RbIcmal.IsChecked == true)
        {
            AltBaslik.Text = App.AktifSantiyeAd + " · Tüm Dönemler";
            ToplamBaslik.Text = "Genel Toplam Net: ";
            foreach (var (yil, ay) in App.Data.GetDonemler(App.AktifSantiyeId))
                DonemEkle($"{AyAd[ay]} {yil}", App.Data.HakedisHesapla(App.AktifSantiyeId, yil, ay));
        }
        else
        {
            AltBaslik.Text = $"{App.AktifSantiyeAd} · {App.Ay:00}/{App.Yil}";
            ToplamBaslik.Text = "Toplam Net: ";
            DonemEkle($"{AyAd[App.Ay]} {App.Yil}", App.Data.HakedisHesapla(App.AktifSantiyeId, App.Yil, App.Ay));
        }
        Grid.ItemsSource = rows;
        ToplamNet.Text = Num.Para(toplamNet);
        ToplamTeminat.Text = Num.Para(toplamTeminat);

        // Appends one Row per entry and adds to the captured totals. An empty list adds nothing,
        // which leaves the grid empty and both totals at 0.
        void DonemEkle(string donem, IReadOnlyList<HakedisOzet> ozet)
        {
            foreach (var r in ozet)
            {
                rows.Add(new Row { Donem = donem, KalfaAd = r.KalfaAd,
                    Imalat = Num.Para(r.ImalatTutari), EkIs = Num.Para(r.EkIsTutari), Brut = Num.Para(r.Brut),
                    Teminat = Num.Para(r.Teminat), Avans = Num.Para(r.Avans), Net = Num.Para(r.Net) });
                toplamNet += r.Net; toplamTeminat += r.Teminat;
            }
        }
    }

    // KÜMÜLATİF: aya göre yürüyen imalat ve yürüyen net
    private void Kumulatif()
    {
        AltBaslik.Text = App.AktifSantiyeAd + " · Kümülatif (aya göre yürüyen)";
        ToplamBaslik.Text = "Toplam (kümülatif) Net: ";
        SetCols(("Dönem", "Donem", 140, false), ("Bu Ay İmalat", "AyImalat", 0, true), ("Bu Ay Net", "AyNet", 0, true),
                ("Kümülatif İmalat", "KumImalat", 0, true), ("Kümülatif Net", "KumNet", 0, true));
        var rows = new List<KumRow>();
        // Running totals carried across periods in the order GetDonemler returns them. For
        // example, nets of 100 then 50 give KumNet 100 then 150, and a footer of 150.
        decimal kIm = 0, kNet = 0, kTem = 0;
        foreach (var (yil, ay) in App.Data.GetDonemler(App.AktifSantiyeId))
        {
            var ozet = App.Data.HakedisHesapla(App.AktifSantiyeId, yil, ay);
            var ayIm = ozet.Sum(h => h.ImalatTutari); var ayNet = ozet.Sum(h => h.Net);
            // The deposit total is accumulated only for the footer; it has no column in this
            // table.
            kIm += ayIm; kNet += ayNet; kTem += ozet.Sum(h => h.Teminat);
            rows.Add(new KumRow
            {
                Donem = $"{AyAd[ay]} {yil}",
                AyImalat = Num.Para(ayIm), AyNet = Num.Para(ayNet),
                KumImalat = Num.Para(kIm), KumNet = Num.Para(kNet)
            });
        }
        Grid.ItemsSource = rows;
        ToplamNet.Text = Num.Para(kNet); ToplamTeminat.Text = Num.Para(kTem);
    }

    // DETAYLI (kalfa bazlı dökümlü)
    private void Detayli()
    {
        // Swaps the grid for the card host. Clearing DetayPanel keeps cards from a previous load
        // from piling up.
        Grid.Visibility = Visibility.Collapsed; DetayHost.Visibility = Visibility.Visible;
        DetayPanel.Children.Clear();
        AltBaslik.Text = $"{App.AktifSantiyeAd} · {App.Ay:00}/{App.Yil}"; ToplamBaslik.Text = "Toplam Net: ";
        var liste = App.Data.HakedisDetayHesapla(App.AktifSantiyeId, App.Yil, App.Ay);
        decimal n = 0, tem = 0;
        foreach (var d in liste)
        {
            DetayPanel.Children.Add(KalfaKart(d));
            n += d.Net; tem += d.Teminat;
        }
        // With no entries, a muted message replaces the cards and both totals stay 0.
        if (liste.Count == 0)
            DetayPanel.Children.Add(new TextBlock { Text = "Bu dönemde hak ediş yok.",
                Foreground = B("Muted"), Margin = new Thickness(2, 8, 0, 0) });
        ToplamNet.Text = Num.Para(n); ToplamTeminat.Text = Num.Para(tem);
    }

    /// <summary>
    /// Each key must name a Brush in the application resources, because the value is cast to Brush.
    /// </summary>
    static Brush B(string k) => (Brush)Application.Current.Resources[k];

    /// <summary>
    /// Builds a card with the name, a header row, one row per work item and per extra-work entry,
    /// then a divider and a right-aligned summary. Gross, deductions and net are taken from d as
    /// given, not recomputed from the rows.
    /// </summary>
    private UIElement KalfaKart(KalfaHakedisDetay d)
    {
        var panel = new StackPanel();
        panel.Children.Add(new TextBlock { Text = d.KalfaAd, FontWeight = FontWeights.Bold, FontSize = 15, Foreground = B("Navy") });
        panel.Children.Add(Satir("İş Kalemi", "Miktar", "Birim Fiyat", "Tutar", true));
        foreach (var k in d.Kalemler)
            panel.Children.Add(Satir(k.PozAd, Num.Say(k.Miktar) + " " + k.Birim, "× " + Num.Para(k.BirimFiyat), Num.Para(k.Tutar)));
        foreach (var e in d.EkIsler)
            panel.Children.Add(Satir("Ek İş: " + e.Aciklama, Num.Say(e.Yevmiye) + " yev.", "× " + Num.Para(e.Bedel), Num.Para(e.Tutar)));

        panel.Children.Add(new Border { Height = 1, Background = B("Border"), Margin = new Thickness(0, 8, 0, 6) });
        var ozet = new StackPanel { HorizontalAlignment = HorizontalAlignment.Right };
        ozet.Children.Add(Ozet("İmalat + Ek İş (Brüt)", Num.Para(d.Brut), false, B("Ink")));
        ozet.Children.Add(Ozet("Teminat (−)", Num.Para(d.Teminat), false, B("Red")));
        ozet.Children.Add(Ozet("Avans (−)", Num.Para(d.Avans), false, B("Red")));
        ozet.Children.Add(Ozet("NET ÖDEME", Num.Para(d.Net), true, B("Navy")));
        panel.Children.Add(ozet);

        return new Border { Background = B("Card"), BorderBrush = B("Border"), BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8), Padding = new Thickness(16), Margin = new Thickness(0, 0, 0, 12), Child = panel };
    }

    /// <summary>
    /// Each row is its own Grid. The fixed 120/140/140 widths for the three right-aligned cells
    /// keep columns lined up across rows, and the label takes the remaining star width and wraps.
    /// baslik switches to muted semibold text with a larger top margin.
    /// </summary>
    private UIElement Satir(string kalem, string miktar, string fiyat, string tutar, bool baslik = false)
    {
        var g = new Grid { Margin = new Thickness(0, baslik ? 10 : 3, 0, baslik ? 4 : 0) };
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140) });
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(140) });
        var fg = baslik ? B("Muted") : B("Ink");
        var fw = baslik ? FontWeights.SemiBold : FontWeights.Normal;
        var ilk = new TextBlock { Text = kalem, Foreground = fg, FontWeight = fw, TextWrapping = TextWrapping.Wrap };
        System.Windows.Controls.Grid.SetColumn(ilk, 0);
        g.Children.Add(ilk);
        Hucre(miktar, 1);
        Hucre(fiyat, 2);
        Hucre(tutar, 3);
        return g;

        // Captures g, fg and fw, so every cell in the row shares the label's colour and weight.
        void Hucre(string t, int col)
        {
            var tb = new TextBlock { Text = t, Foreground = fg, FontWeight = fw, TextAlignment = TextAlignment.Right };
            System.Windows.Controls.Grid.SetColumn(tb, col);
            g.Children.Add(tb);
        }
    }

    /// <summary>
    /// Two fixed columns of 180 and 150 keep the stacked summary lines aligned. The value is always
    /// bold, and the label is bold only when bold is true.
    /// </summary>
    private UIElement Ozet(string label, string value, bool bold, Brush fg)
    {
        var g = new Grid { Margin = new Thickness(0, 2, 0, 0) };
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(180) });
        g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
        var etiket = new TextBlock { Text = label, Foreground = fg, FontWeight = bold ? FontWeights.Bold : FontWeights.Normal };
        var deger = new TextBlock { Text = value, Foreground = fg, FontWeight = FontWeights.Bold, TextAlignment = TextAlignment.Right };
        System.Windows.Controls.Grid.SetColumn(etiket, 0);
        System.Windows.Controls.Grid.SetColumn(deger, 1);
        g.Children.Add(etiket);
        g.Children.Add(deger);
        return g;
    }
}
