/*
 * Draws the active site's monthly attendance grid in code rather than XAML. Build reloads the
 * month's records into the shared dictionaries, then adds a header row, group headings and one row
 * per person. Each person row has one button per day whose Tag holds that day's state. A click
 * moves the state on, saves it through App.Data.SetPuantaj and recomputes that row's totals with
 * Topla. The radio choice picks which people are shown: those grouped under each kalfa, or only
 * those with no kalfa.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Prilavel.Core;
using MediaColor = System.Windows.Media.Color;

namespace Prilavel.App.Views;

public partial class PuantajView : UserControl
{
    private static readonly Brush SeritB = new SolidColorBrush(MediaColor.FromRgb(234, 241, 251));
    private static readonly Brush YesilB = new SolidColorBrush(MediaColor.FromRgb(27, 138, 58));
    private static readonly Brush TuruncuB = new SolidColorBrush(MediaColor.FromRgb(232, 135, 11));
    private static readonly Brush KirmiziB = new SolidColorBrush(MediaColor.FromRgb(214, 32, 39));

    private const double NameW = 180;
    private const double CellW = 30;
    private const double TotW = 48;

    /// <summary>
    /// Day count of App.Ay in App.Yil. Build sets it before any row is made, so the header and
    /// every person row get the same number of day columns.
    /// </summary>
    private int _gunSayisi;
    /// <summary>
    /// Running row counter for the zebra stripes. It is reset in Build and keeps counting across
    /// group headings, so stripes alternate over the whole list.
    /// </summary>
    private int _rowIdx;
    /// <summary>
    /// Keyed by (personnel id, day of month). Build fills it and PersonelSatiri reads it; a missing
    /// key means no record for that day.
    /// </summary>
    private Dictionary<(int, int), PuantajDurum> _durum = new();
    private Dictionary<(int, int), string> _giren = new();
    private Dictionary<int, decimal> _prim = new();

    public PuantajView()
    {
        InitializeComponent();
        AltBaslik.Text = $"{App.AktifSantiyeAd} · {App.Ay:00}/{App.Yil}";
        Build();
    }

    private void Mod_Changed(object sender, RoutedEventArgs e)
    {
        // Skips rebuilds that fire before the control is loaded, because the constructor already
        // runs Build once.
        if (IsLoaded)
        {
            Build();
        }
    }

    private void Build()
    {
        Host.Children.Clear();
        // For example, February 2024 gives 29, so the rows get day columns 1 to 29.
        _gunSayisi = DateTime.DaysInMonth(App.Yil, App.Ay);

        var kayitlar = App.Data.GetPuantajAy(App.AktifSantiyeId, App.Yil, App.Ay);
        // ToDictionary throws on a duplicate key, so this expects at most one record per person
        // per day.
        _durum = kayitlar.ToDictionary(p => (p.PersonelId, p.Tarih.Day), p => p.Durum);
        _giren = kayitlar.ToDictionary(p => (p.PersonelId, p.Tarih.Day), p => p.GirenMetin);
        _prim = App.Data.GetPrimGunler(App.AktifSantiyeId, App.Yil, App.Ay)
                    .ToDictionary(x => x.PersonelId, x => x.Gun);
        _rowIdx = 0;

        var personeller = App.Data.GetPersoneller(App.AktifSantiyeId);
        var kalfaAd = App.Data.GetKalfalar(App.AktifSantiyeId).ToDictionary(k => k.Id, k => k.Ad);

        Host.Children.Add(BaslikSatiri());

        if (RbKalfa.IsChecked == true)
        {
            // People with no KalfaId are left out in this mode. Groups appear in the order in
            // which their kalfa first occurs in the personnel list.
            foreach (var grup in personeller.Where(p => p.KalfaId.HasValue).GroupBy(p => p.KalfaId!.Value))
            {
                // A kalfa id with no matching name still gets a heading, shown as "?".
                var ad = kalfaAd.TryGetValue(grup.Key, out var k) ? k : "?";
                Host.Children.Add(GrupBasligi(ad + " Ekibi"));
                foreach (var p in grup)
                {
                    Host.Children.Add(PersonelSatiri(p));
                }
            }
        }
        else
        {
            Host.Children.Add(GrupBasligi("PRILAVEL Personeli"));
            foreach (var p in personeller.Where(p => !p.KalfaId.HasValue))
            {
                Host.Children.Add(PersonelSatiri(p));
            }
        }
    }

    private StackPanel RowPanel() => new() { Orientation = Orientation.Horizontal };

    private static TextBlock Cell(string t, double w, bool header = false) => new()
    {
        Text = t,
        Width = w,
        TextAlignment = TextAlignment.Center,
        VerticalAlignment = VerticalAlignment.Center,
        FontWeight = header ? FontWeights.SemiBold : FontWeights.Normal,
        Foreground = (Brush)Application.Current.Resources[header ? "Muted" : "Ink"],
    };

    /// <summary>
    /// The widths here must match PersonelSatiri column for column. The 70-wide prim heading lines
    /// up with the 64-wide box plus its 3 + 3 side margins.
    /// </summary>
    private UIElement BaslikSatiri()
    {
        var row = RowPanel();
        row.Children.Add(Cell("Personel", NameW, header: true));
        for (int g = 1; g <= _gunSayisi; g++)
        {
            row.Children.Add(Cell(g.ToString(), CellW, header: true));
        }

        row.Children.Add(Cell("Tam", TotW, header: true));
        row.Children.Add(Cell("Yarım", TotW, header: true));
        row.Children.Add(Cell("Toplam", 58, header: true));
        if (App.PrimGunGorur)
        {
            row.Children.Add(Cell("Prim Gün", 70, header: true));
        }

        row.Margin = new Thickness(0, 0, 0, 4);
        return row;
    }

    private UIElement GrupBasligi(string ad)
    {
        return new Border
        {
            Background = (Brush)Application.Current.Resources["Bg"],
            Margin = new Thickness(0, 8, 0, 2),
            Padding = new Thickness(8, 4, 0, 4),
            Child = new TextBlock
            {
                Text = ad,
                FontWeight = FontWeights.Bold,
                Foreground = (Brush)Application.Current.Resources["Navy"],
            },
        };
    }

    private UIElement PersonelSatiri(Personel p)
    {
        var row = RowPanel();
        // Even counts get the stripe brush and odd counts get white.
        row.Background = _rowIdx++ % 2 == 0 ? SeritB : Brushes.White;
        row.Children.Add(new TextBlock
        {
            Text = p.Ad,
            Width = NameW,
            VerticalAlignment = VerticalAlignment.Center,
            Foreground = (Brush)Application.Current.Resources["Ink"],
            Margin = new Thickness(4, 0, 0, 0),
        });

        var tam = Cell("", TotW);
        var yarim = Cell("", TotW);
        var toplam = Cell("", 58, header: false);
        toplam.FontWeight = FontWeights.SemiBold;
        toplam.Foreground = (Brush)Application.Current.Resources["Navy"];

        var cells = new List<Button>();

        for (int g = 1; g <= _gunSayisi; g++)
        {
            // The loop variable is copied because a for variable is shared by all iterations.
            // Without the copy, every click handler would see the value after the loop ends.
            int gun = g;
            // A day with no record shows as Yok.
            var d = _durum.TryGetValue((p.Id, gun), out var pd) ? pd : PuantajDurum.Yok;
            var btn = new Button
            {
                Width = CellW,
                Height = 28,
                Content = Harf(d),
                Tag = d,
                BorderThickness = new Thickness(.5),
                Cursor = Cursors.Hand,
                Background = Brushes.Transparent,
                BorderBrush = (Brush)Application.Current.Resources["Border"],
                Foreground = Renk(d),
                FontWeight = FontWeights.SemiBold,
                ToolTip = _giren.TryGetValue((p.Id, gun), out var metin) && metin.Length > 0 ? metin : null,
            };
            // The button changes its own Tag, text and colour in place, with no rebuild. Topla
            // then reads every Tag in this row again.
            btn.Click += (_, _) =>
            {
                var cur = (PuantajDurum)btn.Tag;
                // Cycles Yok → Tam → Yarim → Yok. Any other state goes to Yok.
                var n = cur == PuantajDurum.Tam ? PuantajDurum.Yarim
                    : cur == PuantajDurum.Yok ? PuantajDurum.Tam
                    : PuantajDurum.Yok;
                btn.Tag = n;
                btn.Content = Harf(n);
                btn.Foreground = Renk(n);
                // The date is built from App.Yil and App.Ay as they are when the click happens.
                App.Data.SetPuantaj(p.Id, new DateOnly(App.Yil, App.Ay, gun), n);
                // The tooltip is made locally from the current user and time, not read back from
                // storage. It is cleared when the state goes back to Yok.
                btn.ToolTip = n != PuantajDurum.Yok ? $"{App.CurrentUser?.KullaniciAdi} · {DateTime.Now:dd.MM HH:mm}" : null;
                Topla(cells, tam, yarim, toplam);
            };
            cells.Add(btn);
            row.Children.Add(btn);
        }

        row.Children.Add(tam);
        row.Children.Add(yarim);
        row.Children.Add(toplam);

        if (App.PrimGunGorur)
        {
            // PrimGunGorur decides whether the column exists at all. PrimGunGirer decides whether
            // it can be edited.
            bool duzenle = App.PrimGunGirer;
            var primBox = new TextBox
            {
                Width = 64,
                Height = 26,
                Padding = new Thickness(4, 0, 4, 0),
                Margin = new Thickness(3, 1, 3, 1),
                Text = _prim.TryGetValue(p.Id, out var v) && v > 0 ? Num.Say(v) : "",
                TextAlignment = TextAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsReadOnly = !duzenle,
                Background = duzenle ? Brushes.White : (Brush)Application.Current.Resources["Bg"],
            };
            if (duzenle)
            {
                // The value is saved only when the box loses focus, not on each keystroke.
                primBox.LostFocus += (_, _) => App.Data.SetPrimGun(p.Id, App.Yil, App.Ay, Num.Dec(primBox.Text));
            }

            row.Children.Add(primBox);
        }

        // Fills in the totals for the state that was loaded, before any click.
        Topla(cells, tam, yarim, toplam);
        row.Margin = new Thickness(0, 1, 0, 1);
        return row;
    }

    /// <summary>
    /// Counts the buttons whose Tag is Tam or Yarim. A half day counts as 0.5, so 20 Tam and 3
    /// Yarim give 20 + 1.5 = 21.5 in the Toplam cell.
    /// </summary>
    private static void Topla(List<Button> cells, TextBlock tam, TextBlock yarim, TextBlock toplam)
    {
        int tamN = cells.Count(b => (PuantajDurum)b.Tag == PuantajDurum.Tam);
        int yarimN = cells.Count(b => (PuantajDurum)b.Tag == PuantajDurum.Yarim);
        tam.Text = tamN.ToString();
        yarim.Text = yarimN.ToString();
        toplam.Text = Num.Say(tamN + yarimN * 0.5m);
    }

    /// <summary>
    /// Any state other than Tam or Yarim shows as "0", in red through Renk.
    /// </summary>
    private static string Harf(PuantajDurum d) => d switch
    {
        PuantajDurum.Tam => "X",
        PuantajDurum.Yarim => "/",
        _ => "0",
    };

    private static Brush Renk(PuantajDurum d) => d switch
    {
        PuantajDurum.Tam => YesilB,
        PuantajDurum.Yarim => TuruncuB,
        _ => KirmiziB,
    };
}
