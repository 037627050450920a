// ExcelDataReader.DataSet yerine geçen küçük bir stand-in (paket buradaki kayıttan alınamıyor).
// Yalnız KesifImport'un çağırdıkları: AsDataSet, ExcelDataSetConfiguration, ExcelDataTableConfiguration.
using System.Data;

namespace ExcelDataReader;

public class ExcelDataSetConfiguration
{
    /// <summary>Sütun tipleri; stand-in her sütunu object tutar.</summary>
    public bool UseColumnDataType { get; set; } = true;
    /// <summary>Her sayfa için bir kez sorulur.</summary>
    public Func<IExcelDataReader, ExcelDataTableConfiguration>? ConfigureDataTable { get; set; }
}

public class ExcelDataTableConfiguration
{
    /// <summary>İlk satır sütun adlarını verir, veri satırı sayılmaz.</summary>
    public bool UseHeaderRow { get; set; }
}

public static class ExcelDataReaderExtensions
{
    /// <summary>Her sayfayı adıyla bir DataTable'a okur; boş hücre DBNull.</summary>
    public static DataSet AsDataSet(this IExcelDataReader reader, ExcelDataSetConfiguration? configuration = null)
    {
        var ds = new DataSet();
        reader.Reset();
        do
        {
            var ayar = configuration?.ConfigureDataTable?.Invoke(reader) ?? new ExcelDataTableConfiguration();
            var satirlar = new List<object?[]>();
            string[]? basliklar = null;
            while (reader.Read())
            {
                var hucreler = new object?[reader.FieldCount];
                for (int i = 0; i < hucreler.Length; i++) hucreler[i] = reader.GetValue(i);
                if (ayar.UseHeaderRow && basliklar is null)
                    basliklar = hucreler.Select((h, i) => h?.ToString() is { Length: > 0 } s ? s : "Column" + i).ToArray();
                else satirlar.Add(hucreler);
            }
            var t = new DataTable(reader.Name);
            int sutun = Math.Max(basliklar?.Length ?? 0, satirlar.Count == 0 ? 0 : satirlar.Max(s => s.Length));
            for (int i = 0; i < sutun; i++)
            {
                var ad = basliklar is not null && i < basliklar.Length ? basliklar[i] : "Column" + i;
                while (t.Columns.Contains(ad)) ad += "_";
                t.Columns.Add(ad, typeof(object));
            }
            foreach (var s in satirlar)
            {
                var r = t.NewRow();
                for (int i = 0; i < sutun; i++) r[i] = i < s.Length && s[i] is not null ? s[i] : DBNull.Value;
                t.Rows.Add(r);
            }
            ds.Tables.Add(t);
        } while (reader.NextResult());
        return ds;
    }
}
