/*
 * Links a kalfa to a work item with that kalfa's own unit price.
 */
namespace Prilavel.Core;

public class KalfaBirimFiyat
{
    public int Id { get; set; }
    public int KalfaId { get; set; }
    public int IsKalemiId { get; set; }
    public decimal BirimFiyat { get; set; }
}
