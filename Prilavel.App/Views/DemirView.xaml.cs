/*
 * Records Demir deliveries per Cap for the active site and month, and shows a per-Cap summary
 * computed by App.Data.DemirOzetHesapla. Yukle rebuilds both grids from App.Data, and every add,
 * delete or save calls it again, so the summary always shows freshly computed values afterwards.
 * From the summary grid only the Kalan column is written back, through SetDemirKalan for each row.
 */
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class DemirView : UserControl
{
    public DemirView()
    {
        InitializeComponent();
        AltBaslik.Text = $"{App.AktifSantiyeAd} · {App.Ay:00}/{App.Yil}";
        DTarih.SelectedDate = DateTime.Now;
        // Ekle_Click reads CCap.Text, not the selected item, so whatever text the box holds is
        // stored after trimming.
        CCap.ItemsSource = new[] { "Ø8", "Ø10", "Ø12", "Ø14", "Ø16", "Ø18", "Ø20", "Ø22", "Ø25", "Ø28", "Ø32" };
        Yukle();
    }

    private void Yukle()
    {
        // Summary values are copied into settable OzetRow objects; KalanKaydet_Click later reads
        // the edited Kalan back from these same rows.
        OzetGrid.ItemsSource = App.Data.DemirOzetHesapla(App.AktifSantiyeId, App.Yil, App.Ay)
            .Select(o => new OzetRow { Cap = o.Cap, Devir = o.Devir, Gelen = o.Gelen, Toplam = o.Toplam, Kalan = o.Kalan, Islenen = o.Islenen })
            .ToList();
        GirisGrid.ItemsSource = App.Data.GetDemirGirisler(App.AktifSantiyeId, App.Yil, App.Ay)
            .Select(g => new GirisRow { Id = g.Id, TarihMetin = g.Tarih.ToString("dd.MM.yyyy"), Cap = g.Cap, Ton = g.Ton, Giren = g.GirenMetin })
            .ToList();
    }

    private void Ekle_Click(object sender, RoutedEventArgs e)
    {
        var cap = (CCap.Text ?? "").Trim();
        if (string.IsNullOrWhiteSpace(cap)) { MessageBox.Show("Çap girin."); return; }
        // Ton is not checked; empty or unparseable text is stored as 0.
        App.Data.AddDemirGiris(new DemirGiris
        {
            SantiyeId = App.AktifSantiyeId,
            Tarih = DateOnly.FromDateTime(DTarih.SelectedDate ?? DateTime.Now),
            Cap = cap,
            Ton = Num.Dec(TTon.Text),
        });
        TTon.Text = "";
        Yukle();
    }

    private void Sil_Click(object sender, RoutedEventArgs e)
    {
        if (GirisGrid.SelectedItem is not GirisRow r) return;
        App.Data.DeleteDemirGiris(r.Id);
        Yukle();
    }

    private void KalanKaydet_Click(object sender, RoutedEventArgs e)
    {
        // Commits a pending cell edit so a value still being typed reaches its row before the rows
        // are read.
        OzetGrid.CommitEdit();
        // Yukle sets a List<OzetRow>, so this matches; every row is written, changed or not.
        if (OzetGrid.ItemsSource is IEnumerable<OzetRow> rows)
        {
            foreach (var r in rows)
                App.Data.SetDemirKalan(App.AktifSantiyeId, App.Yil, App.Ay, r.Cap, r.Kalan);
        }
        // Reloading replaces the edited rows with values recomputed from the saved Kalan figures.
        Yukle();
    }

    public class OzetRow
    {
        public string Cap { get; set; } = "";
        public decimal Devir { get; set; }
        public decimal Gelen { get; set; }
        public decimal Toplam { get; set; }
        public decimal Kalan { get; set; }
        public decimal Islenen { get; set; }
    }

    public class GirisRow
    {
        public int Id { get; set; }
        public string TarihMetin { get; set; } = "";
        public string Cap { get; set; } = "";
        public decimal Ton { get; set; }
        public string Giren { get; set; } = "";
    }
}
