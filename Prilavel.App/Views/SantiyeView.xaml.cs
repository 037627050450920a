/*
 * Lists all sites in a grid and edits them through one form. The form is in update mode when a row
 * is selected and in new-site mode when _id is 0. Saving, deleting or making a site active also
 * keeps App.AktifSantiyeId and App.AktifSantiyeAd in line with the stored data. After each of
 * these it reloads the grid and asks the main window to refresh its site combo.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class SantiyeView : UserControl
{
    public class Row
    {
        public int Id { get; set; }
        public string Ad { get; set; } = "";
        public string Isveren { get; set; } = "";
        public string Sehir { get; set; } = "";
        public string Durum { get; set; } = "";
    }

    private int _id; // 0 = yeni kayıt

    public SantiyeView()
    {
        InitializeComponent();
        Load();
    }

    private void Load()
    {
        Grid.ItemsSource = App.Data.GetSantiyeler()
            .Select(s => new Row
            {
                Id = s.Id,
                Ad = s.Ad,
                Isveren = s.Isveren,
                Sehir = s.Sehir,
                Durum = s.Aktif ? "AKTİF" : "Arşiv",
            })
            .ToList();
    }

    private void Grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // This also returns early when the selection is cleared, for example by Yeni_Click.
        if (Grid.SelectedItem is not Row r)
        {
            return;
        }

        _id = r.Id;
        FormBaslik.Text = "Şantiye Düzenle";
        TAd.Text = r.Ad;
        TIsveren.Text = r.Isveren;
        TSehir.Text = r.Sehir;
    }

    private void Yeni_Click(object sender, RoutedEventArgs e)
    {
        _id = 0;
        FormBaslik.Text = "Yeni Şantiye";
        TAd.Text = TIsveren.Text = TSehir.Text = "";
        Grid.SelectedItem = null;
    }

    private void Kaydet_Click(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(TAd.Text))
        {
            MessageBox.Show("Şantiye adı gerekli.");
            return;
        }

        if (_id == 0)
        {
            // Checked before the insert. When no site exists yet, the new one is stored as active
            // and made the current site straight away.
            bool ilk = App.Data.GetSantiyeler().Count == 0;
            int yeni = App.Data.AddSantiye(new Santiye { Ad = TAd.Text.Trim(), Isveren = TIsveren.Text.Trim(), Sehir = TSehir.Text.Trim(), Aktif = ilk });
            if (ilk)
            {
                App.Data.SetAktif(yeni);
                App.AktifSantiyeAyarla();
            }
        }
        else
        {
            App.Data.UpdateSantiye(new Santiye { Id = _id, Ad = TAd.Text.Trim(), Isveren = TIsveren.Text.Trim(), Sehir = TSehir.Text.Trim() });
            // Keeps the cached name in step when the active site is renamed.
            if (_id == App.AktifSantiyeId)
            {
                App.AktifSantiyeAd = TAd.Text.Trim();
            }
        }

        Load();
        (Application.Current.MainWindow as MainWindow)?.SantiyeComboYenile();
        // Puts the form back into new-site mode, so the next save adds a site instead of
        // overwriting one.
        Yeni_Click(sender, e);
    }

    private void Sil_Click(object sender, RoutedEventArgs e)
    {
        if (_id == 0)
        {
            MessageBox.Show("Önce listeden bir şantiye seçin.");
            return;
        }

        if (MessageBox.Show("Şantiye ve ona bağlı tüm kayıtlar silinsin mi?", "Onay", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
        {
            return;
        }

        App.Data.DeleteSantiye(_id);

        if (_id == App.AktifSantiyeId)
        {
            // Prefers the site the data layer reports as active, then the first remaining one. If
            // none is left, the ids go to 0 and an empty name.
            var next = App.Data.GetAktifSantiye() ?? App.Data.GetSantiyeler().FirstOrDefault();
            if (next is not null)
            {
                App.Data.SetAktif(next.Id);
                App.AktifSantiyeId = next.Id;
                App.AktifSantiyeAd = next.Ad;
            }
            else
            {
                App.AktifSantiyeId = 0;
                App.AktifSantiyeAd = "";
            }
        }

        Load();
        (Application.Current.MainWindow as MainWindow)?.SantiyeComboYenile();
        Yeni_Click(sender, e);
    }

    private void Aktif_Click(object sender, RoutedEventArgs e)
    {
        if (_id == 0)
        {
            MessageBox.Show("Önce listeden bir şantiye seçin.");
            return;
        }

        App.Data.SetAktif(_id);
        // First throws if the selected id is no longer in the list.
        var s = App.Data.GetSantiyeler().First(x => x.Id == _id);
        App.AktifSantiyeId = s.Id;
        App.AktifSantiyeAd = s.Ad;
        Load();
        (Application.Current.MainWindow as MainWindow)?.SantiyeComboYenile();
        MessageBox.Show("Aktif şantiye: " + s.Ad);
    }
}
