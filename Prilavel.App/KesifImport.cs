/*
 * Reads a quantity-survey workbook and adds one work item per data row to the given site,
 * returning how many were added. The sheet is chosen by name, the header row and its columns are
 * found by their captions within the first 30 rows, and each later row with both a name and a unit
 * becomes an item sent through App.Data, one store call per row.
 */
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using Prilavel.Core;
using ExcelDataReader;

namespace Prilavel.App;

/// <summary>Keşif/metraj xls dosyasından iş kalemi aktarır.</summary>
public static class KesifImport
{
    /// <summary>
    /// Code-page encodings are registered once per process, before the first workbook is read,
    /// since the Excel reader needs them for legacy xls files.
    /// </summary>
    private static bool enc;
    private static bool Icerir(string metin, string ara)
        => metin.IndexOf(ara, StringComparison.OrdinalIgnoreCase) >= 0;

    /// <summary>
    /// A negative or out-of-range column gives "", so columns that were never found simply read as
    /// empty.
    /// </summary>
    private static string Hucre(DataRow r, int c)
        => c < 0 || c >= r.Table.Columns.Count || r[c] == DBNull.Value ? "" : r[c].ToString()!.Trim();

    /// <summary>Keşif sayfasındaki iş kalemi satırlarını şantiyeye ekler.</summary>
    public static int Aktar(string dosyaYolu, int santiyeId)
    {
        // Metni sayıya çevir (binlik ayırıcı nokta, ondalık virgül); çevrilemezse 0.
        decimal Say(string on) => decimal.TryParse(on.Replace(".", "").Replace(',', '.'),
            NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : 0;

        if (!enc) { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); enc = true; }
        using var stream = File.Open(dosyaYolu, FileMode.Open, FileAccess.Read);
        using var reader = ExcelReaderFactory.CreateReader(stream);
        // With no header row and no column typing, every cell comes back as raw text and row 0 is
        // the sheet's first line.
        var ds = reader.AsDataSet(new ExcelDataSetConfiguration
        {
            UseColumnDataType = false,
            ConfigureDataTable = _ => new ExcelDataTableConfiguration { UseHeaderRow = false },
        });

        // Keşif/metraj sayfasını adından bul; bulunamazsa ilk sayfa kullanılır.
        DataTable? t = null;
        foreach (DataTable tab in ds.Tables)
            if (Icerir(tab.TableName, "KEŞ") || Icerir(tab.TableName, "KES") || Icerir(tab.TableName, "METRAJ")) { t = tab; break; }
        // The first sheet is used only when no sheet name matches; a workbook with no sheets
        // returns 0.
        t ??= ds.Tables.Count > 0 ? ds.Tables[0] : null;
        if (t is null) return 0;

        // Sütunları içeriklerinden bul (sabit harf yerine — her dosyada farklı olabiliyor)
        int sut = t.Columns.Count, toplam = t.Rows.Count;
        int hBas = -1, iPoz = -1, iAd = -1, iBir = -1, iMik = -1, iX = -1;
        var tarananSatir = Math.Min(toplam, 30);
        for (int r = 0; r < tarananSatir; r++)
        {
            int pz = -1, mA = -1, br = -1, mi = -1, xt = -1;
            var sat = t.Rows[r];
            for (int c = 0; c < sut; c++)
            {
                var s = Hucre(sat, c);
                if (s.Length == 0) continue;
                // The else-if chain lets each cell fill at most one role, and the first matching
                // cell for each caption wins.
                if (pz < 0 && Icerir(s, "poz")) pz = c;
                else if (mA < 0 && Icerir(s, "malat")) mA = c;
                else if (br < 0 && s.Equals("Birim", StringComparison.OrdinalIgnoreCase)) br = c;
                else if (mi < 0 && Icerir(s, "miktar")) mi = c;
                else if (xt < 0 && s.Equals("TOPLAM", StringComparison.OrdinalIgnoreCase)) xt = c;
            }
            // İmalat ve Miktar sütunları olmazsa satırı başlık sayma
            if (mA >= 0 && mi >= 0) { hBas = r; iPoz = pz; iAd = mA; iBir = br; iMik = mi; iX = xt; break; }
        }
        // A row counts as the header only if it has both the name and the quantity caption;
        // without such a row nothing is imported.
        if (hBas < 0) return 0;

        int say = 0;
        for (int r = hBas + 1; r < toplam; r++)
        {
            var row = t.Rows[r];
            var ad = Hucre(row, iAd);
            // Boş, toplam, yüzde ve icmal satırlarını atla
            if (ad.Length == 0 || Icerir(ad, "toplam") || Icerir(ad, "yüzde") || Icerir(ad, "icmal")) continue;
            // Geçerli bir birim yoksa bu bir başlık satırıdır, atla
            var birim = Hucre(row, iBir);
            // If no "Birim" caption was found, every row reads as unitless and the import adds
            // nothing.
            if (birim.Length == 0) continue;

            var poz = Hucre(row, iPoz);
            // Say removes dots and turns the comma into a decimal point, so "1.234,56" becomes
            // 1234.56; text that still fails to parse gives 0.
            var mik = Say(Hucre(row, iMik));
            // The unit price comes from the TOPLAM column when one was found, otherwise 0.
            var fiyat = iX >= 0 ? Say(Hucre(row, iX)) : 0m;

            // Rows are added one at a time, so an exception midway leaves the earlier rows already
            // added and no count is returned.
            App.Data.AddIsKalemi(new IsKalemi
            {
                SantiyeId = santiyeId,
                PozNo = poz,
                Ad = ad.Replace("\n", " ").Trim(),
                Birim = birim,
                ToplamMetraj = mik,
                XBirimFiyat = fiyat,
            });
            say++;
        }
        return say;
    }
}
