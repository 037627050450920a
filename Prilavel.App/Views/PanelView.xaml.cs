/*
 * Fills a dashboard for the active site and App.Yil/App.Ay from App.Data: progress percent, summed
 * Net and Teminat, that month's income minus net as profit, productivity lines, the first four
 * notes and a media count. Without App.Yetkili("Hak Ediş") the money cards are collapsed, but
 * their values are still computed and set.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Prilavel.Core;

namespace Prilavel.App.Views;

public partial class PanelView : UserControl
{
    public PanelView()
    {
        InitializeComponent();
        Doldur();
    }

    private void Doldur()
    {
        int sid = App.AktifSantiyeId;
        int yil = App.Yil, ay = App.Ay;
        AltBaslik.Text = $"{App.AktifSantiyeAd} · {ay:00}/{yil}";

        // Finans benzeri → yalnız Hak Ediş erişimiyle (ekip görmez)
        if (!App.Yetkili("Hak Ediş"))
        {
            KartKalfa.Visibility = KartGelir.Visibility = KartKar.Visibility = KartTeminat.Visibility = Visibility.Collapsed;
        }

        // Herkes için ortak: ilerleme + notlar + verim
        var kalemler = App.Data.GetIsKalemleri(sid);
        var done = App.Data.GetImalatToplamlari(sid);
        decimal butce = kalemler.Sum(p => p.ToplamMetraj * p.XBirimFiyat);
        decimal gerceklesen = kalemler.Sum(p =>
        {
            decimal g = done.TryGetValue(p.Id, out var d) ? d : 0m;
            // Done quantity is capped at the planned ToplamMetraj, so overrun does not push
            // progress past budget. For example, metraj 100, done 120 and price 5 count as 500,
            // not 600. Items with metraj 0 are not capped.
            if (p.ToplamMetraj > 0 && g > p.ToplamMetraj) g = p.ToplamMetraj;
            return g * p.XBirimFiyat;
        });
        // A zero budget gives 0% instead of dividing by zero.
        decimal oran = butce > 0 ? gerceklesen / butce * 100m : 0m;
        KIlerleme.Text = $"%{oran:0}";

        var hakedisler = App.Data.HakedisHesapla(sid, yil, ay);
        decimal net = hakedisler.Sum(h => h.Net);
        decimal teminat = hakedisler.Sum(h => h.Teminat);
        KKalfa.Text = Num.Para(net);
        KTeminat.Text = Num.Para(teminat);

        decimal gelir = App.Data.GetXGelirler(sid)
            .FirstOrDefault(x => x.Yil == yil && x.Ay == ay)?.Tutar ?? 0m;
        KGelir.Text = Num.Para(gelir);
        decimal kar = gelir - net;
        KKar.Text = Num.Para(kar);
        KKar.Foreground = (Brush)System.Windows.Application.Current.Resources[kar >= 0 ? "Navy" : "Red"];
        // Net result: positive profit is green, zero is Navy and negative is Red.
        if (kar > 0) KKar.Foreground = new SolidColorBrush(Color.FromRgb(27, 138, 58));

        var verim = App.Data.VerimlilikHesapla(sid, yil, ay);
        VerimList.ItemsSource = verim
            .Select(v => new { Hatt = v.PozAd, Sonuc = v.AdamGun > 0
                ? $"{Num.Say(v.ToplamImalat)} {v.Birim} ÷ {Num.Say(v.AdamGun)} yevmiye = {Num.Say(v.Gercek)} {v.Birim}/yevmiye"
                : $"{Num.Say(v.ToplamImalat)} {v.Birim} · yevmiye girilmedi" })
            .ToList();
        VerimBos.Visibility = verim.Count == 0 ? Visibility.Visible : Visibility.Collapsed;

        NotList.ItemsSource = App.Data.GetNotlar(sid).Take(4)
            .Select(n => $"• {n.Tarih:dd.MM} {n.Metin}").ToList();
        MedyaSayi.Text = App.Data.GetMedya(sid).Count.ToString();
    }
}
