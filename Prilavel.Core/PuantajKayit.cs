/*
 * Records one worker's attendance status for one date, with who entered it.
 */
namespace Prilavel.Core;

public class PuantajKayit
{
    public int Id { get; set; }
    public int PersonelId { get; set; }
    public DateOnly Tarih { get; set; }
    public PuantajDurum Durum { get; set; }
    public DateTime? GirenTarih { get; set; }
    public string GirenKullanici { get; set; } = "";
    /// <summary>
    /// Same user-and-time label as the other entered records.
    /// </summary>
    public string GirenMetin => string.IsNullOrEmpty(GirenKullanici) ? "" : $"{GirenKullanici} · {GirenTarih:dd.MM HH:mm}";
}
