/*
 * Describes a priced work item on a site: item number, name, unit, total measured quantity and
 * XBirimFiyat, plus who entered it.
 */
namespace Prilavel.Core;

public class IsKalemi
{
    public int Id { get; set; }
    public int SantiyeId { get; set; }
    public string PozNo { get; set; } = "";
    public string Ad { get; set; } = "";
    public string Birim { get; set; } = "";
    public decimal ToplamMetraj { get; set; }
    public decimal XBirimFiyat { get; set; }
    public DateTime? GirenTarih { get; set; }
    public string GirenKullanici { get; set; } = "";
    /// <summary>
    /// Blank when no user is recorded.
    /// </summary>
    public string GirenMetin => string.IsNullOrEmpty(GirenKullanici) ? "" : $"{GirenKullanici} · {GirenTarih:dd.MM HH:mm}";
}
