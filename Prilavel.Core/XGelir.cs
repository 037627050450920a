namespace Prilavel.Core;

/// <summary>İşveren X Geliri — yıl × ay bazında aylık tutar.</summary>
public class XGelir
{
    public int Id { get; set; }
    public int SantiyeId { get; set; }
    public int Yil { get; set; }
    /// <summary>
    /// Yil and Ay together pick the month the amount belongs to.
    /// </summary>
    public int Ay { get; set; }
    public decimal Tutar { get; set; }
}
