/*
 * Lists the manually entered amounts for the active site (App.AktifSantiyeId) by period and edits
 * them. Load builds display rows from App.Data. Selecting a row copies its month, year and amount
 * into the editors. Saving writes the editor values back through SetXGelir, reloads the grid and
 * clears the form.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

/// <summary>
/// Manuel X Gelirleri — dönem bazında elle girilen tutarlar.
/// </summary>
public partial class XGeliriView : UserControl
{
    /// <summary>
    /// Index 0 is empty so a month number 1–12 indexes its name directly, e.g. Ay 3 gives "Mart".
    /// </summary>
    private static readonly string[] AyAd =
    {
        "", "Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran",
        "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık"
    };

    public class Row
    {
        public int Yil { get; set; }
        public int Ay { get; set; }
        public string Donem { get; set; } = "";
        public string TutarMetin { get; set; } = "";
    }

    public XGeliriView()
    {
        InitializeComponent();
        AltBaslik.Text = App.AktifSantiyeAd;

        CAy.ItemsSource = Enumerable.Range(1, 12)
            .Select(i => new { Num = i, Ad = AyAd[i] }).ToList();
        CAy.SelectedValue = App.Ay;
        // Eight years starting three before the current year, so the current year is the fourth
        // entry.
        CYil.ItemsSource = Enumerable.Range(DateTime.Now.Year - 3, 8).ToList();
        CYil.SelectedItem = App.Yil;
        Load();
    }

    private void Load()
    {
        Grid.ItemsSource = App.Data.GetXGelirler(App.AktifSantiyeId)
            .Select(x => new Row
            {
                Yil = x.Yil, Ay = x.Ay,
                Donem = $"{AyAd[x.Ay]} {x.Yil}",
                TutarMetin = Num.Para(x.Tutar)
            }).ToList();
    }

    private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (Grid.SelectedItem is not Row r) return;
        CAy.SelectedValue = r.Ay;
        CYil.SelectedItem = r.Yil;
        // The amount comes back from the displayed text: the ₺ sign is removed, then the text is
        // parsed and reformatted for editing.
        TTutar.Text = Num.Say(Num.Dec(r.TutarMetin.Replace("₺", "")));
    }

    private void Yeni_Click(object sender, RoutedEventArgs e)
    {
        Grid.SelectedItem = null;
        TTutar.Text = "";
        CAy.SelectedValue = App.Ay;
        CYil.SelectedItem = App.Yil;
    }

    private void Kaydet_Click(object sender, RoutedEventArgs e)
    {
        // Falls back to the application's current month and year when nothing is selected.
        int ay = CAy.SelectedValue is int m ? m : App.Ay;
        int yil = CYil.SelectedItem is int y ? y : App.Yil;
        App.Data.SetXGelir(App.AktifSantiyeId, yil, ay, Num.Dec(TTutar.Text));
        Load();
        // Runs after Load so the grid already shows the saved amount, then clears the selection
        // and amount for the next entry.
        Yeni_Click(sender, e);
    }
}
