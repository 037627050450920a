/*
 * Shows the Not records of App.AktifSantiyeId in a grid, adds one from the date picker and the
 * trimmed text box, and deletes the selected row. After every add or delete, Load rebuilds the
 * grid from App.Data.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class NotlarView : UserControl
{
    public NotlarView()
    {
        InitializeComponent();
        // The picker starts on today, so Ekle_Click has a date before the user picks one.
        DTarih.SelectedDate = DateTime.Now;
        Load();
    }

    private void Load()
    {
        // Each Not becomes a Row whose date is already formatted as two-digit day, two-digit month
        // and four-digit year.
        Grid.ItemsSource = App.Data.GetNotlar(App.AktifSantiyeId).Select(n => new Row
        {
            Id = n.Id,
            TarihMetin = n.Tarih.ToString("dd.MM.yyyy"),
            Metin = n.Metin,
            Giren = n.GirenMetin,
        }).ToList();
    }

    private void Ekle_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(TMetin.Text))
        {
            MessageBox.Show("Not boş olamaz.");
            return;
        }
        App.Data.AddNot(new Not
        {
            SantiyeId = App.AktifSantiyeId,
            Tarih = DateOnly.FromDateTime(DTarih.SelectedDate ?? DateTime.Now),
            Metin = TMetin.Text.Trim(),
        });
        TMetin.Text = "";
        Load();
    }

    private void Sil_Click(object sender, RoutedEventArgs e)
    {
        if (Grid.SelectedItem is not Row r) return;
        App.Data.DeleteNot(r.Id);
        Load();
    }

    public class Row
    {
        public int Id { get; set; }
        public string TarihMetin { get; set; } = "";
        public string Metin { get; set; } = "";
        public string Giren { get; set; } = "";
    }
}
