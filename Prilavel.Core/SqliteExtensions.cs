/*
 * Extension methods on SqliteConnection that create a command, bind name/value pairs as
 * parameters, and run it as a non-query, a reader or a scalar. None of them opens the connection,
 * so the caller must open it first.
 */
using Microsoft.Data.Sqlite;

namespace Prilavel.Core;

/// <summary>
/// Küçük SQLite yardımcıları. Tüm sorgular parametreli olmak zorunda —
/// SQL STRING BİRLEŞTİRME YASAK.
/// </summary>
internal static class SqliteExtensions
{
    /// <summary>
    /// Binds no parameters, so it suits only fixed SQL text such as schema statements.
    /// </summary>
    public static void Execute(this SqliteConnection c, string sql)
    {
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        cmd.ExecuteNonQuery();
    }

    /// <summary>Parametreli komut (INSERT/UPDATE/DELETE/PRAGMA).</summary>
    public static void NonQuery(this SqliteConnection c, string sql, params (string, object?)[] p)
    {
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (ad, deger) in p)
            cmd.Parameters.AddWithValue(ad, deger);
        cmd.ExecuteNonQuery();
    }

    /// <summary>Parametreli SELECT. Dönen okuyucuyu çağıran boşaltır.</summary>
    public static SqliteDataReader Query(this SqliteConnection c, string sql, params (string, object?)[] p)
    {
        // This command has no using block because the returned reader must stay usable after this
        // method returns.
        var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (ad, deger) in p)
            cmd.Parameters.AddWithValue(ad, deger);
        return cmd.ExecuteReader();
    }

    /// <summary>INSERT + oluşan Id'yi döndürür.</summary>
    public static int Insert(this SqliteConnection c, string sql, params (string, object?)[] p)
    {
        using var cmd = c.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (ad, deger) in p)
            cmd.Parameters.AddWithValue(ad, deger);
        // ExecuteScalar yields the first column of the first row, so the SQL itself must return
        // the new Id; a null result becomes 0 through Convert.ToInt32.
        return Convert.ToInt32(cmd.ExecuteScalar());
    }
}
