/*
 * Lists, filters, adds, edits and deletes Personel records of the active site through a grid and a
 * side form. LoadEkipler fills both combo boxes from the site's Kalfa list and caches id-to-name
 * pairs for the grid's EkipAd column. _hazir stays false until that is done, so filter events
 * raised during setup do not run Load early. _id holds the record shown in the form, with 0
 * meaning a new one, and it decides between add and update on save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class PersonelView : UserControl
{
    private int _id;
    private bool _hazir;
    /// <summary>
    /// Load uses this to show the team name. It falls back to the PRILAVEL label when KalfaId is
    /// null or the id is not found.
    /// </summary>
    private Dictionary<int, string> _kalfaAd = new();

    public PersonelView()
    {
        InitializeComponent();
        LoadEkipler();
        _hazir = true;
        Load();
    }

    private void LoadEkipler()
    {
        var kalfalar = App.Data.GetKalfalar(App.AktifSantiyeId);
        _kalfaAd = kalfalar.ToDictionary(k => k.Id, k => k.Ad);

        // form seçim listesi (PRILAVEL = 0)
        var secenekler = new List<EkipItem> { new() { Id = 0, Ad = "PRILAVEL (Kadro)" } };
        secenekler.AddRange(kalfalar.Select(k => new EkipItem { Id = k.Id, Ad = k.Ad }));
        CEkip.ItemsSource = secenekler;
        CEkip.SelectedValue = 0;

        // filtre listesi (Tümü = 0, PRILAVEL = -1)
        var filtre = new List<EkipItem> { new() { Id = 0, Ad = "Tümü" } };
        filtre.AddRange(kalfalar.Select(k => new EkipItem { Id = k.Id, Ad = k.Ad }));
        // The filter uses -1 for PRILAVEL because 0 already means all. In the form list, 0 means
        // PRILAVEL, so ids differ between the two lists.
        filtre.Add(new EkipItem { Id = -1, Ad = "PRILAVEL (Kadro)" });
        CFiltre.ItemsSource = filtre;
        CFiltre.SelectedValue = 0;
    }

    private void Filtre_Changed(object sender, RoutedEventArgs e)
    {
        if (_hazir) Load();
    }

    private void Load()
    {
        int f = CFiltre.SelectedValue is int i ? i : 0;
        string ara = (TAra.Text ?? "").Trim();
        Grid.ItemsSource = App.Data.GetPersoneller(App.AktifSantiyeId)
            .Where(p =>
            {
                // f of 0 keeps every row, -1 keeps only rows with no KalfaId, and any other value
                // keeps rows with that KalfaId.
                bool ekipOk = f == 0 ? true
                    : f == -1 ? p.KalfaId == null
                    : p.KalfaId == f;
                // The name search is a case-insensitive substring match, and an empty box matches
                // everyone.
                return ekipOk && (ara.Length == 0 || p.Ad.Contains(ara, StringComparison.OrdinalIgnoreCase));
            })
            .Select(p => new PersonelRow
            {
                P = p,
                EkipAd = p.KalfaId != null && _kalfaAd.TryGetValue(p.KalfaId.Value, out var kn) ? kn : "PRILAVEL (Kadro)"
            })
            .ToList();
    }

    private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (Grid.SelectedItem is not PersonelRow row) return;
        var p = row.P;
        _id = p.Id;
        FormBaslik.Text = "Personel Düzenle";
        TAd.Text = p.Ad;
        // A null KalfaId maps to 0, which is the PRILAVEL entry in the form list.
        CEkip.SelectedValue = p.KalfaId ?? 0;
        CMaasli.IsChecked = p.Maasli;
        TMaas.Text = p.AylikMaas.ToString();
        TOverhead.Text = p.GunlukOverhead.ToString();
        KategoriSec(p.Kategori);
    }

    private void KategoriSec(string kat)
    {
        foreach (var o in CKategori.Items)
        {
            // The category is matched by the ComboBoxItem's text. An unknown or empty category
            // falls back to the first item.
            if (o is ComboBoxItem ci && (ci.Content?.ToString() ?? "") == kat)
            {
                CKategori.SelectedItem = ci;
                return;
            }
        }
        CKategori.SelectedIndex = 0;
    }

    private void Maasli_Changed(object sender, RoutedEventArgs e)
    {
        MaasPanel.Visibility = CMaasli.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
    }

    private void Yeni_Click(object sender, RoutedEventArgs e)
    {
        _id = 0;
        FormBaslik.Text = "Yeni Personel";
        TAd.Text = TMaas.Text = TOverhead.Text = "";
        CMaasli.IsChecked = false;
        CEkip.SelectedValue = 0;
        CKategori.SelectedIndex = 0;
        Grid.SelectedItem = null;
    }

    private void Kaydet_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(TAd.Text))
        {
            MessageBox.Show("Ad gerekli.");
            return;
        }
        var p = new Personel
        {
            Id = _id,
            SantiyeId = App.AktifSantiyeId,
            Ad = TAd.Text.Trim(),
            KalfaId = (int)(CEkip.SelectedValue ?? 0) == 0 ? null : (int)CEkip.SelectedValue,
            Maasli = CMaasli.IsChecked == true,
            AylikMaas = Num.Dec(TMaas.Text),
            GunlukOverhead = Num.Dec(TOverhead.Text),
            Kategori = (CKategori.SelectedItem as ComboBoxItem)?.Content?.ToString() ?? "PRILAVEL ŞANTİYE",
        };
        if (_id == 0) App.Data.AddPersonel(p);
        else App.Data.UpdatePersonel(p);
        Load();
        // Resetting the form sets _id back to 0, so the next save creates a new record instead of
        // overwriting this one.
        Yeni_Click(sender, e);
    }

    private void Sil_Click(object sender, RoutedEventArgs e)
    {
        if (_id == 0) return;
        // Only a Yes answer deletes. With no record in the form (_id 0), nothing is asked.
        if (MessageBox.Show("Silinsin mi?", "Onay", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        App.Data.DeletePersonel(_id);
        Load();
        Yeni_Click(sender, e);
    }

    public class EkipItem
    {
        public int Id { get; set; }
        public string Ad { get; set; } = "";
    }

    public class PersonelRow
    {
        public Personel P { get; set; } = null!;
        public string Ad => P.Ad;
        public string MaasliMetin => P.Maasli ? "Evet" : "—";
        public string EkipAd { get; set; } = "";
    }
}
