/*
 * Records a media file for a site on a date: its path, type and label.
 */
namespace Prilavel.Core;

public class Medya
{
    public int Id { get; set; }
    public int SantiyeId { get; set; }
    public DateOnly Tarih { get; set; }
    public string DosyaYolu { get; set; } = "";
    public string Tur { get; set; } = "";
    public string Etiket { get; set; } = "";
}
