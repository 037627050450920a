/*
 * Records one advance payment to a kalfa: date, amount, a note, and who entered it and when.
 */
namespace Prilavel.Core;

public class Avans
{
    public int Id { get; set; }
    public int KalfaId { get; set; }
    public DateOnly Tarih { get; set; }
    public decimal Tutar { get; set; }
    public string Aciklama { get; set; } = "";
    public DateTime? GirenTarih { get; set; }
    public string GirenKullanici { get; set; } = "";
}
