/*
 * Holds a user account and stores its password as a salted PBKDF2-SHA256 string of the form
 * "pbkdf2$salt$hash". SifreOzet builds that string, and SifreDogru checks a typed password against
 * it.
 */
using System.Security.Cryptography;

namespace Prilavel.Core;

public class Kullanici
{
    public int Id { get; set; }
    public string KullaniciAdi { get; set; } = "";
    public string Sifre { get; set; } = "";
    public Rol Rol { get; set; }
    public string AcikEkranlar { get; set; } = "";
    public bool SaltGoruntu { get; set; }

    internal const string OzetOnEk = "pbkdf2$";

    /// <summary>Saklanacak tuzlu özet (PBKDF2-SHA256, "pbkdf2$tuz$özet"); zaten özetse olduğu gibi döner.</summary>
    public static string SifreOzet(string sifre)
    {
        // Values that already carry the prefix come back unchanged, so saving a stored hash again
        // does not hash it twice.
        if (sifre.StartsWith(OzetOnEk)) return sifre;
        var tuz = RandomNumberGenerator.GetBytes(16);
        return OzetOnEk + Convert.ToBase64String(tuz) + "$" + Convert.ToBase64String(Turet(sifre, tuz));
    }

    /// <summary>Girilen şifre kayıtlı özetle uyuşuyor mu?</summary>
    public bool SifreDogru(string sifre)
    {
        var p = Sifre.Split('$');
        // Returns false when the stored value lacks the prefix or does not split into exactly
        // three parts; the fixed-time comparison takes the same time however many bytes match.
        return Sifre.StartsWith(OzetOnEk) && p.Length == 3
            && CryptographicOperations.FixedTimeEquals(Turet(sifre, Convert.FromBase64String(p[1])), Convert.FromBase64String(p[2]));
    }

    private static byte[] Turet(string sifre, byte[] tuz)
        => Rfc2898DeriveBytes.Pbkdf2(sifre, tuz, 100_000, HashAlgorithmName.SHA256, 32);
}
