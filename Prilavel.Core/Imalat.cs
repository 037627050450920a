/*
 * Records a quantity of work done by a kalfa on one work item on a date, with a location and who
 * entered it.
 */
namespace Prilavel.Core;

public class Imalat
{
    public int Id { get; set; }
    public DateOnly Tarih { get; set; }
    public int IsKalemiId { get; set; }
    public int KalfaId { get; set; }
    public decimal Miktar { get; set; }
    public DateTime? GirenTarih { get; set; }
    public string Konum { get; set; } = "";
    public string GirenKullanici { get; set; } = "";
}
