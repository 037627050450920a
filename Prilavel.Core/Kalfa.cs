/*
 * Describes a kalfa working on a site: name, trade, guarantee rate, which deductions apply, and
 * who entered the record.
 */
namespace Prilavel.Core;

public class Kalfa
{
    public int Id { get; set; }
    public int SantiyeId { get; set; }
    public string Ad { get; set; } = "";
    public string Brans { get; set; } = "";
    /// <summary>
    /// A fraction, not a percent: the default 0.05 means 5%.
    /// </summary>
    public decimal TeminatOrani { get; set; } = 0.05m;

    // Taseron kesinti bayraklari — sigorta, iaşe, yatak, KKD
    public bool KesSigorta { get; set; }
    public bool KesYemek { get; set; }
    public bool KesYatak { get; set; }
    public bool KesKkd { get; set; }
    public DateTime? GirenTarih { get; set; }
    public string GirenKullanici { get; set; } = "";
    public string GirenMetin => string.IsNullOrEmpty(GirenKullanici) ? "" : $"{GirenKullanici} · {GirenTarih:dd.MM HH:mm}";
}
