/*
 * Edits the work-item list of the active site and can fill it from an Excel file. _id links the
 * form to the list. Selecting a row loads that item and sets _id. Yeni_Click resets _id to 0 for a
 * new entry. Kaydet_Click and Sil_Click act on _id, then reload the grid and reset the form.
 * Import_Click hands the file to KesifImport and can replace the items that existed before the
 * import.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class IsKalemleriView : UserControl
{
    /// <summary>
    /// 0 means the form holds a new item. Otherwise it is the Id of the item being edited.
    /// </summary>
    private int _id;
    public IsKalemleriView() { InitializeComponent(); Load(); }

    public class Row {
        public IsKalemi K { get; set; } = null!;
        public string PozNo => K.PozNo;
        public string Ad => K.Ad;
        public string Birim => K.Birim;
        public string MetrajMetin => Num.Say(K.ToplamMetraj);
        public string FiyatMetin => Num.Para(K.XBirimFiyat);
    }

    private void Load()
    {
        Grid.ItemsSource = App.Data.GetIsKalemleri(App.AktifSantiyeId).Select(k => new Row { K = k }).ToList();
    }

    private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (Grid.SelectedItem is not Row r) return;
        var k = r.K; _id = k.Id;
        FormBaslik.Text = "İş Kalemi Düzenle";
        TPoz.Text = k.PozNo; TAd.Text = k.Ad; TBirim.Text = k.Birim;
        TMetraj.Text = k.ToplamMetraj.ToString();
        TXFiyat.Text = k.XBirimFiyat.ToString();
    }

    private void Yeni_Click(object sender, RoutedEventArgs e)
    {
        _id = 0;
        FormBaslik.Text = "Yeni İş Kalemi";
        TPoz.Text = TAd.Text = TBirim.Text = TMetraj.Text = TXFiyat.Text = "";
        // Clearing the selection raises SelectionChanged, but the handler returns early because
        // the item is not a Row, so the cleared form is kept.
        Grid.SelectedItem = null;
    }

    private void Kaydet_Click(object sender, RoutedEventArgs e)
    {
        // Only the name is required; the other fields are saved as typed or parsed.
        if (string.IsNullOrWhiteSpace(TAd.Text)) { MessageBox.Show("İmalat adı gerekli."); return; }
        var k = new IsKalemi {
            Id = _id, SantiyeId = App.AktifSantiyeId, PozNo = TPoz.Text.Trim(), Ad = TAd.Text.Trim(),
            Birim = TBirim.Text.Trim(), ToplamMetraj = Num.Dec(TMetraj.Text), XBirimFiyat = Num.Dec(TXFiyat.Text)
        };
        // The same object goes to add or update, and only _id decides which.
        if (_id == 0) App.Data.AddIsKalemi(k); else App.Data.UpdateIsKalemi(k);
        // Resetting afterwards sets _id to 0, so the next save creates a new item instead of
        // overwriting this one.
        Load(); Yeni_Click(sender, e);
    }

    private void Sil_Click(object sender, RoutedEventArgs e)
    {
        // There is nothing to delete until a row has been selected.
        if (_id == 0) return;
        if (MessageBox.Show("Silinsin mi?", "Onay", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        App.Data.DeleteIsKalemi(_id); Load(); Yeni_Click(sender, e);
    }

    private void Import_Click(object sender, RoutedEventArgs e)
    {
        // An Id of 0 means no site is active, and imported items would have no site to belong to.
        if (App.AktifSantiyeId == 0) { MessageBox.Show("Önce bir şantiye seçin."); return; }
        var dlg = new Microsoft.Win32.OpenFileDialog { Filter = "Excel Dosyası|*.xlsx;*.xlsm|Tüm Dosyalar|*.*" };
        if (dlg.ShowDialog() != true) return;

        // This list is read before the import, so choosing Yes deletes only the items that existed
        // before it.
        var eski = App.Data.GetIsKalemleri(App.AktifSantiyeId);
        int mevcut = eski.Count;
        bool sil = false;
        if (mevcut > 0)
        {
            var cevap = MessageBox.Show(
                $"Bu şantiyede zaten {mevcut} iş kalemi var.\n\n" +
                "EVET: Eskiler silinsin, yeni dosya yüklensin\n" +
                "HAYIR: Üzerine eklensin\n" +
                "İPTAL: Vazgeç",
                "İçe Aktarma", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
            if (cevap == MessageBoxResult.Cancel) return;
            // Yes deletes the old items once the file has added new ones. No appends, so the same
            // item can end up in the list twice.
            sil = cevap == MessageBoxResult.Yes;
        }

        try
        {
            int n = KesifImport.Aktar(dlg.FileName, App.AktifSantiyeId);
            // Old items are removed only when the import added at least one. An empty result keeps
            // the old list, and so does an exception from Aktar, because the loop is skipped.
            if (sil && n > 0) foreach (var k in eski) App.Data.DeleteIsKalemi(k.Id);
            Load();
            MessageBox.Show(n > 0 ? $"{n} iş kalemi içe aktarıldı." : "Uygun poz bulunamadı. Keşif sayfası/başlıkları beklenen formatta olmayabilir.");
        }
        catch (System.Exception ex) { MessageBox.Show("İçe aktarma hatası: " + ex.Message); }
    }
}
