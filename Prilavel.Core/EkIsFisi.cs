/*
 * Records an extra-work slip for a kalfa on a date: a number of day-wages, a description and a
 * price, plus who entered it.
 */
namespace Prilavel.Core;

public class EkIsFisi
{
    public int Id { get; set; }
    public int KalfaId { get; set; }
    public DateOnly Tarih { get; set; }
    public decimal YevmiyeSayisi { get; set; }
    public string Aciklama { get; set; } = "";
    public decimal Bedel { get; set; }
    public DateTime? GirenTarih { get; set; }
    public string GirenKullanici { get; set; } = "";
}
