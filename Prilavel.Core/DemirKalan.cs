/*
 * Iron remaining on a site for one year and month, per diameter, in tons.
 */
namespace Prilavel.Core;

public class DemirKalan
{
    public int Id { get; set; }
    public int SantiyeId { get; set; }
    public int Yil { get; set; }
    public int Ay { get; set; }
    public string Cap { get; set; } = "";
    public decimal Ton { get; set; }
}
