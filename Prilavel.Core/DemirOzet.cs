namespace Prilavel.Core;

/// <summary>Bir çap için donem özeti: Devir + Gelen - Kalan = Islenen.</summary>
public class DemirOzet
{
    public string Cap { get; set; } = "";
    public decimal Devir { get; set; }
    public decimal Gelen { get; set; }
    public decimal Kalan { get; set; }
    public decimal Toplam => Devir + Gelen;
    /// <summary>
    /// Example: Devir 2 + Gelen 5 - Kalan 3 = 4. The result goes negative if Kalan exceeds Toplam.
    /// </summary>
    public decimal Islenen => Toplam - Kalan;
}
