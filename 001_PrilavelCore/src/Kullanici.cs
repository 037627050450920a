namespace Prilavel.Core;

public class Kullanici
{
    public int Id { get; set; }
    public string KullaniciAdi { get; set; } = "";
    public string Sifre { get; set; } = "";
    public Rol Rol { get; set; }
    /// <summary>
    /// Held as a single string; this class does not parse it.
    /// </summary>
    public string AcikEkranlar { get; set; } = "";
    public bool SaltGoruntu { get; set; }
}
