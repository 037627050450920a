/*
 * Describes a construction site: name, employer, city and whether it is active.
 */
namespace Prilavel.Core;

public class Santiye
{
    public int Id { get; set; }
    public string Ad { get; set; } = "";
    public string Isveren { get; set; } = "";
    public string Sehir { get; set; } = "";
    public bool Aktif { get; set; }
}
