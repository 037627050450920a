/*
 * Lets the user keep a list of subcontractors for the active site and each one's unit prices per
 * work item. The _id field ties the two halves together: zero means the form holds an unsaved
 * subcontractor, and every price action is blocked until a save gives it an id. Selecting a grid
 * row fills the form and then calls LoadFiyatlar. Every save or delete reloads the lists from
 * App.Data rather than editing them in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class KalfalarView : UserControl
{
    /// <summary>
    /// Id of the subcontractor in the form; zero means a new, unsaved record, and Kaydet_Click uses
    /// that to choose between add and update.
    /// </summary>
    private int _id;

    public KalfalarView()
    {
        InitializeComponent();
        Load();
    }

    private void Load() => Grid.ItemsSource = App.Data.GetKalfalar(App.AktifSantiyeId);

    private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Returns early when the selection is cleared (Yeni_Click sets it to null), so the form is
        // not refilled.
        if (Grid.SelectedItem is not Kalfa k) return;
        _id = k.Id;
        FormBaslik.Text = "Kalfa Düzenle";
        TAd.Text = k.Ad;
        TBrans.Text = k.Brans;
        // TeminatOrani is stored as a fraction and shown as a percent, so 0.05 appears as 5;
        // Kaydet_Click divides by 100 on the way back.
        TTeminat.Text = (k.TeminatOrani * 100).ToString();
        CSigorta.IsChecked = k.KesSigorta;
        CYemek.IsChecked = k.KesYemek;
        CYatak.IsChecked = k.KesYatak;
        CKkd.IsChecked = k.KesKkd;
        LoadFiyatlar();
    }

    private void LoadFiyatlar()
    {
        // An unsaved subcontractor has no prices, so both price lists are emptied and the header
        // is reset.
        if (_id == 0) { FiyatGrid.ItemsSource = null; CYeniPoz.ItemsSource = null; FiyatBaslik.Text = "Birim Fiyatlar"; return; }
        var k = Grid.SelectedItem as Kalfa;
        // The selection can be null here, for example right after Kaydet_Click reloads the grid,
        // so the name part may be blank.
        FiyatBaslik.Text = "Birim Fiyatlar — " + k?.Ad;
        var pozlar = App.Data.GetIsKalemleri(App.AktifSantiyeId);
        var fiyatlar = App.Data.GetKalfaFiyatlar(_id);
        var atananIds = fiyatlar.Select(f => f.IsKalemiId).ToHashSet();
        var pozDict = pozlar.ToDictionary(p => p.Id);
        // Each price row gets its work item's name and unit from the dictionary; a price whose
        // item is not in this site's list shows "?" and an empty unit.
        FiyatGrid.ItemsSource = fiyatlar.Select(f => new FiyatRow
        {
            IsKalemiId = f.IsKalemiId,
            PozAd = pozDict.TryGetValue(f.IsKalemiId, out var p) ? p.Ad : "?",
            Birim = pozDict.TryGetValue(f.IsKalemiId, out var p2) ? p2.Birim : "",
            Fiyat = f.BirimFiyat,
        }).ToList();
        // The add combo offers only work items with no price yet, so PozEkle_Click cannot pick one
        // that is already assigned.
        CYeniPoz.ItemsSource = pozlar.Where(p => !atananIds.Contains(p.Id)).ToList();
    }

    private void Yeni_Click(object sender, RoutedEventArgs e)
    {
        _id = 0;
        FormBaslik.Text = "Yeni Kalfa";
        TAd.Text = TBrans.Text = "";
        TTeminat.Text = "5";
        CSigorta.IsChecked = CYemek.IsChecked = CYatak.IsChecked = CKkd.IsChecked = false;
        Grid.SelectedItem = null;
        LoadFiyatlar();
    }

    private void Kaydet_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(TAd.Text)) { MessageBox.Show("Kalfa adı gerekli."); return; }
        var k = new Kalfa
        {
            Id = _id,
            SantiyeId = App.AktifSantiyeId,
            Ad = TAd.Text.Trim(),
            Brans = TBrans.Text.Trim(),
            TeminatOrani = Num.Dec(TTeminat.Text) / 100m,
            KesSigorta = CSigorta.IsChecked == true,
            KesYemek = CYemek.IsChecked == true,
            KesYatak = CYatak.IsChecked == true,
            KesKkd = CKkd.IsChecked == true,
        };
        // AddKalfa returns the new id, which moves the form into edit mode so prices can be added
        // at once.
        if (_id == 0) _id = App.Data.AddKalfa(k); else App.Data.UpdateKalfa(k);
        Load();
        FormBaslik.Text = "Kalfa Düzenle";
        LoadFiyatlar();
    }

    private void Sil_Click(object sender, RoutedEventArgs e)
    {
        if (_id == 0) return;
        if (MessageBox.Show("Silinsin mi?", "Onay", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        App.Data.DeleteKalfa(_id);
        Load();
        // Resets the form to a blank new record, which also clears the price lists.
        Yeni_Click(sender, e);
    }

    // ---- Birim fiyatlar ----
    private void PozEkle_Click(object sender, RoutedEventArgs e)
    {
        if (_id == 0) { MessageBox.Show("Önce kalfayı kaydedin."); return; }
        if (CYeniPoz.SelectedValue == null) { MessageBox.Show("Poz seçin."); return; }
        // The cast needs the combo's selected value to be the work item's integer id.
        App.Data.SetKalfaFiyat(_id, (int)CYeniPoz.SelectedValue, Num.Dec(TYeniFiyat.Text));
        TYeniFiyat.Text = "";
        LoadFiyatlar();
    }

    private void FiyatKaydet_Click(object sender, RoutedEventArgs e)
    {
        if (_id == 0 || FiyatGrid.ItemsSource is not IEnumerable<FiyatRow> rows) return;
        // Pushes any cell still being edited into its FiyatRow before the rows are read; otherwise
        // the last typed price would be lost.
        FiyatGrid.CommitEdit();
        // Every row is written back, changed or not.
        foreach (var r in rows) App.Data.SetKalfaFiyat(_id, r.IsKalemiId, r.Fiyat);
        MessageBox.Show("Birim fiyatlar kaydedildi.");
        LoadFiyatlar();
    }

    private void Cikar_Click(object sender, RoutedEventArgs e)
    {
        if (_id == 0 || FiyatGrid.SelectedItem is not FiyatRow r) return;
        App.Data.DeleteKalfaFiyat(_id, r.IsKalemiId);
        LoadFiyatlar();
    }

    /// <summary>
    /// Grid row that joins a stored price with its work item's display name and unit.
    /// </summary>
    public class FiyatRow
    {
        public int IsKalemiId { get; set; }
        public string PozAd { get; set; } = "";
        public string Birim { get; set; } = "";
        public decimal Fiyat { get; set; }
    }
}
