/*
 * Records a delivery of iron to a site on a date, by diameter and tonnage, with who entered it.
 */
namespace Prilavel.Core;

public class DemirGiris
{
    public int Id { get; set; }
    public int SantiyeId { get; set; }
    public DateOnly Tarih { get; set; }
    public string Cap { get; set; } = "";
    public decimal Ton { get; set; }
    public DateTime? GirenTarih { get; set; }
    public string GirenKullanici { get; set; } = "";
    /// <summary>
    /// Blank when no user is recorded, otherwise "user · day.month hours:minutes"; a null
    /// GirenTarih leaves the time part empty.
    /// </summary>
    public string GirenMetin => string.IsNullOrEmpty(GirenKullanici) ? "" : $"{GirenKullanici} · {GirenTarih:dd.MM HH:mm}";
}
