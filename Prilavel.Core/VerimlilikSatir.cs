namespace Prilavel.Core;

/// <summary>Kalem bazlı verimlilik satırı.</summary>
public class VerimlilikSatir
{
    public string PozAd { get; set; } = "";
    public string Birim { get; set; } = "";
    public decimal ToplamImalat { get; set; }
    public decimal AdamGun { get; set; }
    /// <summary>
    /// Returns 0 when there are no man-days, so it never divides by zero.
    /// </summary>
    public decimal Gercek => AdamGun > 0 ? ToplamImalat / AdamGun : 0m;
    // Adam-gün başına düşen imalat miktarı
}
