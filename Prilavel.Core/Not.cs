/*
 * Records a dated text note for a site, with who entered it.
 */
namespace Prilavel.Core;

public class Not
{
    public int Id { get; set; }
    public int SantiyeId { get; set; }
    public DateOnly Tarih { get; set; }
    public string Metin { get; set; } = "";
    public DateTime? GirenTarih { get; set; }
    public string GirenKullanici { get; set; } = "";
    /// <summary>
    /// Blank without a user; a null GirenTarih leaves the time part empty.
    /// </summary>
    public string GirenMetin => string.IsNullOrEmpty(GirenKullanici) ? "" : $"{GirenKullanici} · {GirenTarih:dd.MM HH:mm}";
}
