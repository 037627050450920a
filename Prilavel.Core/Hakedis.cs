/*
 * Models a per-kalfa progress payment. Item lines cost quantity times unit price, and extra-work
 * lines cost day-wages times price. The summary and detail rows add both into Brut, then subtract
 * Teminat and Avans to get Net. HakedisOzet holds the two totals as set values, while
 * KalfaHakedisDetay recomputes them from its lists on every read.
 */
namespace Prilavel.Core;

/// <summary>Kalem satırı — miktar × birim fiyat.</summary>
public class HakedisKalem
{
    public string PozAd { get; set; } = "";
    public string Birim { get; set; } = "";
    public decimal Miktar { get; set; }
    public decimal BirimFiyat { get; set; }
    public decimal Tutar => Miktar * BirimFiyat;
}

/// <summary>Ek iş fişi satırı.</summary>
public class HakedisEkIs
{
    public string Aciklama { get; set; } = "";
    public decimal Yevmiye { get; set; }
    public decimal Bedel { get; set; }
    public decimal Tutar => Yevmiye * Bedel;
}

/// <summary>Kalfa bazlı özet satır.</summary>
public class HakedisOzet
{
    public int KalfaId { get; set; }
    public string KalfaAd { get; set; } = "";
    public decimal ImalatTutari { get; set; }
    public decimal EkIsTutari { get; set; }
    public decimal Brut => ImalatTutari + EkIsTutari;
    public decimal Teminat { get; set; }
    public decimal Avans { get; set; }
    /// <summary>
    /// Net goes negative when Teminat plus Avans exceeds Brut, e.g. 1000 − 50 − 1200 = −250.
    /// </summary>
    public decimal Net => Brut - Teminat - Avans;
}

/// <summary>Kalfa bazlı detay — kalemler ve ek işler.</summary>
public class KalfaHakedisDetay
{
    public int KalfaId { get; set; }
    public string KalfaAd { get; set; } = "";
    public List<HakedisKalem> Kalemler { get; set; } = new();
    public List<HakedisEkIs> EkIsler { get; set; } = new();
    /// <summary>
    /// An empty list sums to 0, so a kalfa with no lines has a Brut of 0.
    /// </summary>
    public decimal ImalatTutari => Kalemler.Sum(k => k.Tutar);
    public decimal EkIsTutari => EkIsler.Sum(e => e.Tutar);
    public decimal Brut => ImalatTutari + EkIsTutari;
    public decimal Teminat { get; set; }
    public decimal Avans { get; set; }
    public decimal Net => Brut - Teminat - Avans;
}
