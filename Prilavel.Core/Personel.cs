/*
 * Describes a worker on a site: name, category, optional kalfa, whether salaried, monthly salary
 * and daily overhead, plus who entered it.
 */
namespace Prilavel.Core;

public class Personel
{
    public int Id { get; set; }
    public int SantiyeId { get; set; }
    public string Ad { get; set; } = "";
    public string Kategori { get; set; } = "";
    /// <summary>
    /// Null when the worker belongs to no kalfa.
    /// </summary>
    public int? KalfaId { get; set; }
    public bool Maasli { get; set; }
    public decimal AylikMaas { get; set; }
    public decimal GunlukOverhead { get; set; }
    public DateTime? GirenTarih { get; set; }
    public string GirenKullanici { get; set; } = "";
    public string GirenMetin => string.IsNullOrEmpty(GirenKullanici) ? "" : $"{GirenKullanici} · {GirenTarih:dd.MM HH:mm}";
}
