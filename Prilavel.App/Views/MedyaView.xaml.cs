/*
 * Attaches photos and videos to the active site. Chosen files are copied into a per-user
 * application folder, and a record is saved holding the copy's path, date, type and tag. The grid
 * lists those records. Open and delete act on the stored path, and delete also removes the copied
 * file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class MedyaView : UserControl
{
    /// <summary>
    /// Sits under the local application data folder; the constructor creates it if it is missing.
    /// </summary>
    private static readonly string MedyaDir = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "PrilavelSantiyeTakip", "medya");

    public MedyaView()
    {
        InitializeComponent();
        DTarih.SelectedDate = DateTime.Now;
        Directory.CreateDirectory(MedyaDir);
        Load();
    }

    private void Load()
        => Grid.ItemsSource = App.Data.GetMedya(App.AktifSantiyeId).Select(m => new Row
        {
            Id = m.Id,
            TarihMetin = m.Tarih.ToString("dd.MM.yyyy"),
            Tur = m.Tur,
            DosyaAd = Path.GetFileName(m.DosyaYolu),
            Etiket = m.Etiket,
            Yol = m.DosyaYolu
        }).ToList();

    private void Yukle_Click(object sender, RoutedEventArgs e)
    {
        var dlg = new OpenFileDialog
        {
            Multiselect = true,
            Filter = "Görsel/Video|*.jpg;*.jpeg;*.png;*.mp4;*.mov;*.avi;*.mkv|Tüm Dosyalar|*.*"
        };
        if (dlg.ShowDialog() != true) return;
        foreach (var f in dlg.FileNames)
        {
            var ext = Path.GetExtension(f).ToLowerInvariant();
            // Only the four listed video extensions count as video; any other file, including
            // those picked with the all-files filter, is saved as "foto".
            var tur = ext is ".mp4" or ".mov" or ".avi" or ".mkv" ? "video" : "foto";
            // A fresh GUID name keeps files with the same original name from overwriting each
            // other; the lowercased extension is kept so the shell can still open it.
            var hedef = Path.Combine(MedyaDir, $"{Guid.NewGuid():N}{ext}");
            File.Copy(f, hedef, true);
            App.Data.AddMedya(new Medya
            {
                SantiyeId = App.AktifSantiyeId,
                Tarih = DateOnly.FromDateTime(DTarih.SelectedDate ?? DateTime.Now),
                DosyaYolu = hedef,
                Tur = tur,
                Etiket = TEtiket.Text.Trim()
            });
        }
        TEtiket.Text = "";
        Load();
    }

    private void Ac_Click(object sender, RoutedEventArgs e) => OpenSelected();
    private void Grid_Open(object sender, RoutedEventArgs e) => OpenSelected();

    private void OpenSelected()
    {
        if (Grid.SelectedItem is not Row row) return;
        if (!File.Exists(row.Yol)) { MessageBox.Show("Dosya bulunamadı."); return; }
        // Shell execute opens the file in whatever program the system links to its extension.
        Process.Start(new ProcessStartInfo(row.Yol) { UseShellExecute = true });
    }

    private void Sil_Click(object sender, RoutedEventArgs e)
    {
        if (Grid.SelectedItem is not Row row) return;
        if (MessageBox.Show("Kayıt silinsin mi? (Dosya da silinir)", "Onay", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        // A file that cannot be deleted is ignored, and the record is still removed.
        try { if (File.Exists(row.Yol)) File.Delete(row.Yol); } catch { }
        App.Data.DeleteMedya(row.Id);
        Load();
    }

    /// <summary>
    /// Display row; Yol keeps the full path for opening and deleting, while DosyaAd shows only the
    /// file name.
    /// </summary>
    public class Row
    {
        public int Id { get; set; }
        public string TarihMetin { get; set; } = "";
        public string Tur { get; set; } = "";
        public string DosyaAd { get; set; } = "";
        public string Etiket { get; set; } = "";
        public string Yol { get; set; } = "";
    }
}
