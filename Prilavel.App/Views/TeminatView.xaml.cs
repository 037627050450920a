/*
 * Shows, for the active site and month, each kalfa's production amount and guarantee from
 * HakedisHesapla, with the guarantees added up in Toplam.
 */
using System.Linq;
using System.Windows.Controls;

namespace Prilavel.App.Views;

public partial class TeminatView : UserControl
{
    public class Row
    {
        public string KalfaAd { get; set; } = "";
        public string Imalat { get; set; } = "";
        public string Teminat { get; set; } = "";
    }

    public TeminatView()
    {
        InitializeComponent();
        AltBaslik.Text = $"{App.AktifSantiyeAd} · {App.Ay:00}/{App.Yil}";
        var h = App.Data.HakedisHesapla(App.AktifSantiyeId, App.Yil, App.Ay);

        Grid.ItemsSource = h.Select(x => new Row
        {
            KalfaAd = x.KalfaAd,
            Imalat = Num.Para(x.ImalatTutari),
            Teminat = Num.Para(x.Teminat),
        }).ToList();

        // Summed from the raw decimals rather than the formatted strings.
        Toplam.Text = Num.Para(h.Sum(x => x.Teminat));
    }
}
