/*
 * Builds PDF reports for the active site with QuestPDF: a monthly attendance grid, subcontractor
 * progress-payment summaries (per period and cumulative), an extra-work payment approval, a daily
 * site report and a rebar summary by diameter. Each public method reads its data through App.Data
 * for App.AktifSantiyeId and describes only the body as a column lambda. Belge wraps that body in
 * an A4 page with the Baslik header and a page-numbered footer. Kaydet writes the result to a
 * timestamped file in a per-user folder, and Ac opens that file. The header always shows App.Ay
 * and App.Yil, even when a report is built for its own date.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using Prilavel.Core;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace Prilavel.App;

/// <summary>Günlük şantiye raporu ve puantaj cetveli — QuestPDF ile PDF üretir.</summary>
public static class Reports
{
    /// <summary>
    /// Per-user LocalApplicationData folder for the reports; Kaydet creates it when needed, so it
    /// may not exist before the first report.
    /// </summary>
    private static readonly string RaporDir = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PrilavelSantiyeTakip", "raporlar");
    /// <summary>
    /// Index 0 is empty so that month numbers 1–12 index the array directly; for example, AyAd[3]
    /// is "Mart".
    /// </summary>
    private static readonly string[] AyAd = { "", "Ocak", "Şubat", "Mart", "Nisan", "Mayıs", "Haziran", "Temmuz", "Ağustos", "Eylül", "Ekim", "Kasım", "Aralık" };
    /// <summary>
    /// Ordered like the DayOfWeek enum, which starts at Sunday = 0, so (int)DayOfWeek can index it
    /// directly.
    /// </summary>
    private static readonly string[] GunAd = { "Pazar", "Pazartesi", "Salı", "Çarşamba", "Perşembe", "Cuma", "Cumartesi" };

    /// <summary>
    /// Reads the logo from the WPF application resources on every call, with no caching. Any
    /// failure, or a missing resource, gives null, and the header is then drawn without the logo
    /// instead of failing the report.
    /// </summary>
    private static byte[]? LogoBytes()
    {
        try
        {
            var s = Application.GetResourceStream(new Uri("pack://application:,,,/Assets/logo_clean.png"))?.Stream;
            if (s is null) return null;
            // Copies the resource stream into memory because Image is given a byte array, not a
            // stream.
            using var ms = new MemoryStream();
            s.CopyTo(ms);
            return ms.ToArray();
        }
        catch { return null; }
    }

    /// <summary>
    /// Saves the document as "&lt;ad&gt;_yyyyMMdd_HHmmss.pdf" and returns the full path for Ac. Two
    /// calls with the same name in the same second produce the same path.
    /// </summary>
    static string Kaydet(Document doc, string ad)
    {
        Directory.CreateDirectory(RaporDir);
        var yol = Path.Combine(RaporDir, $"{ad}_{DateTime.Now:yyyyMMdd_HHmmss}.pdf");
        doc.GeneratePdf(yol);
        return yol;
    }

    /// <summary>
    /// UseShellExecute is needed so the OS opens the PDF in its associated viewer; without it,
    /// Process.Start would try to run the file as a program.
    /// </summary>
    static void Ac(string yol) => Process.Start(new ProcessStartInfo(yol) { UseShellExecute = true });

    /// <summary>
    /// Puts the logo in a fixed 210-pt slot only when it loaded. The title, the site name with the
    /// selected month, and the generation time go right-aligned in the remaining width.
    /// </summary>
    static void Baslik(IContainer c, string baslik)
    {
        var logo = LogoBytes();
        c.Row(row =>
        {
            if (logo != null) row.ConstantItem(210).AlignMiddle().Image(logo).FitWidth();
            row.RelativeItem().AlignRight().Column(col =>
            {
                col.Item().Text(baslik).FontSize(16).Bold().FontColor("#1B194B");
                col.Item().Text($"{App.AktifSantiyeAd} · {AyAd[App.Ay]} {App.Yil}").FontSize(10).FontColor("#6B7280");
                col.Item().Text($"Düzenlenme: {DateTime.Now:dd.MM.yyyy HH:mm}").FontSize(8).FontColor("#6B7280");
            });
        });
    }

    /// <summary>
    /// Shared page template that QuestPDF paginates: the body lambda fills the content column, and
    /// yatay switches to landscape A4, which the wide tabular reports request.
    /// </summary>
    static Document Belge(string baslik, Action<ColumnDescriptor> govde, bool yatay = false) => Document.Create(d =>
    {
        d.Page(p =>
        {
            p.Size(yatay ? PageSizes.A4.Landscape() : PageSizes.A4);
            p.Margin(28);
            p.DefaultTextStyle(t => t.FontSize(9).FontColor("#231F20"));
            p.Header().Element(c => Baslik(c, baslik));
            p.Content().PaddingTop(14).Column(govde);
            // Footer reads "PRILAVEL Şantiye Takip · current / total pages"; each span is styled
            // separately because the footer does not get its own default style.
            p.Footer().AlignCenter().Text(t => { t.Span("PRILAVEL Şantiye Takip · ").FontSize(8).FontColor("#6B7280"); t.CurrentPageNumber().FontSize(8).FontColor("#6B7280"); t.Span(" / ").FontSize(8).FontColor("#6B7280"); t.TotalPages().FontSize(8).FontColor("#6B7280"); });
        });
    });

    /// <summary>
    /// Hc and Cc style the header and body cells of ordinary tables. GHc and GCc are the 7-pt,
    /// tightly padded versions for the attendance grid, which can have up to 31 day columns.
    /// </summary>
    static IContainer Hc(IContainer c) => c.Background("#F4F5F7").Padding(5).DefaultTextStyle(t => t.SemiBold());
    static IContainer Cc(IContainer c) => c.BorderBottom(0.5f).BorderColor("#E1E3E8").Padding(5);
    static IContainer GHc(IContainer c) => c.Background("#1B194B").Padding(2).DefaultTextStyle(t => t.FontSize(7).SemiBold().FontColor("#FFFFFF"));
    static IContainer GCc(IContainer c) => c.BorderBottom(0.5f).BorderColor("#E1E3E8").PaddingVertical(2).PaddingHorizontal(1).DefaultTextStyle(t => t.FontSize(7));

    /// <summary>
    /// Tam maps to "X", Yarim to "/", and every other status to blank, matching the legend printed
    /// under each grid.
    /// </summary>
    static string Isaret(PuantajDurum d) => d == PuantajDurum.Tam ? "X" : d == PuantajDurum.Yarim ? "/" : "";

    // ---------------- PUANTAJ CETVELİ (aylık, grup grup) ----------------

    public static void PuantajCetveli()
    {
        // Day count of the selected month, for example 28 or 29 for February; it drives both the
        // number of day columns and the day loop.
        int gunSayisi = DateTime.DaysInMonth(App.Yil, App.Ay);
        var personeller = App.Data.GetPersoneller(App.AktifSantiyeId).ToList();
        var kalfaAd = App.Data.GetKalfalar(App.AktifSantiyeId).ToDictionary(k => k.Id, k => k.Ad);
        // Keyed by (person, day of month) so each grid cell is a single lookup; ToDictionary
        // throws if the data holds two records for the same person and day.
        var durum = App.Data.GetPuantajAy(App.AktifSantiyeId, App.Yil, App.Ay).ToDictionary(p => (p.PersonelId, p.Tarih.Day), p => p.Durum);

        // Renders one group as a heading plus a table. Empty groups return early, before touching
        // ilk, so they leave no blank page; because ilk is passed by ref, only the first non-empty
        // group starts without a page break.
        void grupTab(string ad, IEnumerable<Personel> liste, ref bool ilk, ColumnDescriptor col)
        {
            var ps = liste.ToList(); if (ps.Count == 0) return;
            if (!ilk) col.Item().PageBreak(); ilk = false;
            col.Item().Text(ad).FontSize(12).Bold().FontColor("#1B194B");
            col.Item().PaddingTop(4).Table(t =>
            {
                // One name column, one 15-pt column per day, and three totals columns. In a 31-day
                // month the fixed part is 31×15 + 82 = 547 pt; landscape A4 minus the 28-pt
                // margins leaves 786 pt, so about 239 pt go to names.
                t.ColumnsDefinition(c => { c.RelativeColumn(4); for (int g = 0; g < gunSayisi; g++) c.ConstantColumn(15); c.ConstantColumn(26); c.ConstantColumn(26); c.ConstantColumn(30); });
                t.Header(h =>
                {
                    h.Cell().Element(GHc).Text("Personel");
                    // Day headers run from 1 to gunSayisi, so their count matches the per-day
                    // columns.
                    for (int g = 1; g <= gunSayisi; g++) h.Cell().Element(GHc).AlignCenter().Text(g.ToString());
                    h.Cell().Element(GHc).AlignCenter().Text("Tam"); h.Cell().Element(GHc).AlignCenter().Text("Yar."); h.Cell().Element(GHc).AlignCenter().Text("Top.");
                });
                foreach (var p in ps)
                {
                    // Cells fill the table row by row, so each person must emit exactly 1 +
                    // gunSayisi + 3 cells, or the following rows shift.
                    int tam = 0, yar = 0;
                    t.Cell().Element(GCc).Text(p.Ad);
                    for (int g = 1; g <= gunSayisi; g++)
                    {
                        // A day with no record counts as Yok: blank in the grid and not added to
                        // either counter.
                        var d = durum.TryGetValue((p.Id, g), out var dd) ? dd : PuantajDurum.Yok;
                        if (d == PuantajDurum.Tam) tam++; else if (d == PuantajDurum.Yarim) yar++;
                        t.Cell().Element(GCc).AlignCenter().Text(Isaret(d));
                    }
                    t.Cell().Element(GCc).AlignCenter().Text(tam.ToString());
                    t.Cell().Element(GCc).AlignCenter().Text(yar.ToString());
                    // Half days count as 0.5; for example, 20 full days and 3 half days give 21.5.
                    t.Cell().Element(GCc).AlignCenter().Text(Num.Say(tam + yar * 0.5m));
                }
            });
            col.Item().PaddingTop(8).Text("X = Tam  ·  / = Yarım  ·  (boş) = Yok").FontSize(8).FontColor("#6B7280");
        }

        // Builds, saves and opens the landscape grid. Kalfa groups come first, in the order their
        // first member appears in personeller, and staff with no kalfa come last. A kalfa id that
        // is not in kalfaAd is labelled "?".
        Ac(Kaydet(Belge("PUANTAJ CETVELİ", col =>
        {
            // Shared by all grupTab calls through ref, so the page-break decision carries over
            // from one group to the next.
            bool ilk = true;
            // Kalfa ekipleri (her kalfanın bağlı personeli)
            foreach (var grp in personeller.Where(p => p.KalfaId != null).GroupBy(p => p.KalfaId!.Value))
                grupTab((kalfaAd.TryGetValue(grp.Key, out var ka) ? ka : "?") + " Ekibi", grp, ref ilk, col);
            // Prilavel doğrudan personeli
            grupTab("PRILAVEL Personeli", personeller.Where(p => p.KalfaId == null), ref ilk, col);
        }, yatay: true), "Puantaj"));
    }

    // ---------------- KALFA HAK EDİŞ (aylık + kümülatif) ----------------

    public static void KalfaHakedis()
    {
        // Periods are (year, month) tuples; if the site has none, the selected month is used as
        // the only period.
        var donemler = App.Data.GetDonemler(App.AktifSantiyeId);
        if (donemler.Count == 0) donemler = new[] { (App.Yil, App.Ay) };
        // Flattens the data to one row per kalfa per period. HakedisHesapla is called once for
        // each period, and each row carries its month name and year as a label.
        var satirlar = donemler.SelectMany(d => App.Data.HakedisHesapla(App.AktifSantiyeId, d.Item1, d.Item2).Select(h => (Donem: $"{AyAd[d.Item2]} {d.Item1}", H: h))).ToList();

        Ac(Kaydet(Belge("KALFA HAK EDİŞ İCMALİ (AYLIK)", col =>
        {
            col.Item().Table(t =>
            {
                t.ColumnsDefinition(c => { c.RelativeColumn(1.4f); c.RelativeColumn(2); c.RelativeColumn(1); c.RelativeColumn(1); c.RelativeColumn(1); c.RelativeColumn(1); c.RelativeColumn(1); c.RelativeColumn(1); });
                // Eight header cells; they must match the eight columns defined above and the
                // eight cells written for each row.
                t.Header(h => { h.Cell().Element(Hc).Text("Dönem"); h.Cell().Element(Hc).Text("Kalfa"); h.Cell().Element(Hc).AlignRight().Text("İmalat"); h.Cell().Element(Hc).AlignRight().Text("Ek İş"); h.Cell().Element(Hc).AlignRight().Text("Brüt"); h.Cell().Element(Hc).AlignRight().Text("Teminat"); h.Cell().Element(Hc).AlignRight().Text("Avans"); h.Cell().Element(Hc).AlignRight().Text("NET"); });
                foreach (var (donem, h) in satirlar)
                {
                    t.Cell().Element(Cc).Text(donem); t.Cell().Element(Cc).Text(h.KalfaAd);
                    t.Cell().Element(Cc).AlignRight().Text(Num.Para(h.ImalatTutari)); t.Cell().Element(Cc).AlignRight().Text(Num.Para(h.EkIsTutari));
                    t.Cell().Element(Cc).AlignRight().Text(Num.Para(h.Brut)); t.Cell().Element(Cc).AlignRight().Text(Num.Para(h.Teminat));
                    t.Cell().Element(Cc).AlignRight().Text(Num.Para(h.Avans)); t.Cell().Element(Cc).AlignRight().Text(Num.Para(h.Net));
                }
            });
            // The totals add up every row across all periods, not just one month.
            col.Item().AlignRight().PaddingTop(10).Text("Genel Toplam Net: " + Num.Para(satirlar.Sum(x => x.H.Net))).FontSize(11).Bold().FontColor("#1B194B");
            col.Item().AlignRight().Text("Toplam Teminat (biriken): " + Num.Para(satirlar.Sum(x => x.H.Teminat))).FontSize(9).FontColor("#D62027");
        }, yatay: true), "KalfaHakedis"));
    }

    /// <summary>
    /// Writes one row per period, with the period's totals over all kalfas plus running totals. The
    /// running totals add up in the order GetDonemler returns the periods; for example, nets of 100
    /// and then 50 show cumulative values of 100 and 150.
    /// </summary>
    public static void KalfaHakedisKumulatif()
    {
        var donemler = App.Data.GetDonemler(App.AktifSantiyeId);
        if (donemler.Count == 0) donemler = new[] { (App.Yil, App.Ay) };
        Ac(Kaydet(Belge("KALFA HAK EDİŞ — KÜMÜLATİF", col =>
        {
            col.Item().Table(t =>
            {
                t.ColumnsDefinition(c => { c.RelativeColumn(1.4f); c.RelativeColumn(1); c.RelativeColumn(1); c.RelativeColumn(1); c.RelativeColumn(1); });
                t.Header(h => { h.Cell().Element(Hc).Text("Dönem"); h.Cell().Element(Hc).AlignRight().Text("Bu Ay İmalat"); h.Cell().Element(Hc).AlignRight().Text("Bu Ay Net"); h.Cell().Element(Hc).AlignRight().Text("Kümülatif İmalat"); h.Cell().Element(Hc).AlignRight().Text("Kümülatif Net"); });
                // Declared inside the table lambda, so the running totals start at zero for each
                // document built.
                decimal kImalat = 0, kNet = 0;
                foreach (var d in donemler)
                {
                    var r = App.Data.HakedisHesapla(App.AktifSantiyeId, d.Item1, d.Item2);
                    decimal im = r.Sum(x => x.ImalatTutari), net = r.Sum(x => x.Net);
                    kImalat += im; kNet += net;
                    t.Cell().Element(Cc).Text($"{AyAd[d.Item2]} {d.Item1}");
                    t.Cell().Element(Cc).AlignRight().Text(Num.Para(im)); t.Cell().Element(Cc).AlignRight().Text(Num.Para(net));
                    t.Cell().Element(Cc).AlignRight().Text(Num.Para(kImalat)); t.Cell().Element(Cc).AlignRight().Text(Num.Para(kNet));
                }
            });
        }, yatay: true), "KalfaHakedis_Kumulatif"));
    }

    // ---------------- EK İŞ ONAY BELGESİ (kalfa/çalışan ödemesi) ----------------

    public static void EkIsOnay(string kalfaAd, DateOnly tarih, string aciklama, decimal yevmiye, decimal bedel)
    {
        // Amount is the number of day-rates times the rate per day; for example, 2.5 × 1,000 =
        // 2,500. The count is shown as a plain number, while the rate and the amount are shown as
        // money.
        var tutar = yevmiye * bedel;
        Ac(Kaydet(Belge("EK İŞ ÖDEME ONAY BELGESİ", col =>
        {
            col.Item().PaddingTop(4).Text($"Tarih: {tarih:dd.MM.yyyy}").FontSize(10).FontColor("#231F20");
            col.Item().PaddingTop(14).Text("Aşağıda belirtilen, kalfanın asıl iş tanımı dışındaki ek iş için yevmiye karşılığı ödeme yapılması uygundur.").FontSize(11);
            col.Item().PaddingTop(14).Table(t =>
            {
                t.ColumnsDefinition(cc => { cc.RelativeColumn(1.3f); cc.RelativeColumn(3); cc.RelativeColumn(1); cc.RelativeColumn(1); cc.RelativeColumn(1); });
                t.Header(h => { h.Cell().Element(Hc).Text("Kalfa"); h.Cell().Element(Hc).Text("İş (Açıklama)"); h.Cell().Element(Hc).AlignRight().Text("Yevmiye"); h.Cell().Element(Hc).AlignRight().Text("Bedel"); h.Cell().Element(Hc).AlignRight().Text("Toplam"); });
                // A blank description is shown as "-" in the table, but the sentence below says
                // "ek iş" instead.
                t.Cell().Element(Cc).Text(kalfaAd); t.Cell().Element(Cc).Text(string.IsNullOrWhiteSpace(aciklama) ? "-" : aciklama);
                t.Cell().Element(Cc).AlignRight().Text(Num.Say(yevmiye)); t.Cell().Element(Cc).AlignRight().Text(Num.Para(bedel)); t.Cell().Element(Cc).AlignRight().Text(Num.Para(tutar));
            });
            col.Item().PaddingTop(16).Text(txt =>
            {
                txt.Span(kalfaAd).SemiBold(); txt.Span(" kalfaya, ");
                txt.Span("\"" + (string.IsNullOrWhiteSpace(aciklama) ? "ek iş" : aciklama) + "\"").SemiBold();
                txt.Span(" işi için "); txt.Span(Num.Say(yevmiye) + " yevmiye").SemiBold();
                txt.Span(" karşılığında toplam "); txt.Span(Num.Para(tutar)).SemiBold().FontColor("#1B194B");
                txt.Span(" ödenmesi uygundur.");
            });
            // The local imza adds one column with a line and a role caption. Three signature
            // blocks are separated by 30-pt spacers, on a portrait page because yatay is not set.
            col.Item().PaddingTop(60).Row(r => { void imza(string rol) { r.RelativeItem().Column(c => { c.Item().LineHorizontal(0.8f).LineColor("#231F20"); c.Item().PaddingTop(4).AlignCenter().Text(rol).FontSize(10).FontColor("#6B7280"); }); } imza("Hazırlayan"); r.ConstantItem(30); imza("Onaylayan (Yönetim)"); r.ConstantItem(30); imza("Kalfa"); });
        }), "EkIsOnay"));
    }

    // ---------------- GÜNLÜK ŞANTİYE RAPORU ----------------

    public static void GunlukRapor(DateOnly tarih, string hava)
    {
        // The month's data is fetched with the year and month, then filtered to this day of the
        // month.
        int yil = tarih.Year, ay = tarih.Month, gun = tarih.Day;
        int aktif = App.AktifSantiyeId;
        var personeller = App.Data.GetPersoneller(aktif);
        var kalfalar = App.Data.GetKalfalar(aktif).ToDictionary(k => k.Id);
        // Status of each person on the given day; a duplicate record for the same person and day
        // makes ToDictionary throw.
        var durum = App.Data.GetPuantajAy(aktif, yil, ay).Where(p => p.Tarih.Day == gun).ToDictionary(p => p.PersonelId, p => p.Durum);
        // Maps a work item id to its name and unit, for the production table.
        var pozAd = App.Data.GetIsKalemleri(aktif).ToDictionary(p => p.Id, p => (p.Ad, p.Birim));
        var kalfaAd = kalfalar.ToDictionary(k => k.Key, k => k.Value.Ad);

        // Tam or Yarim counts as working; Yok, or having no record that day, puts the person in
        // the off-duty (İzinli) column.
        bool calisti(int pid) => durum.TryGetValue(pid, out var d) && (d == PuantajDurum.Tam || d == PuantajDurum.Yarim);

        // Adds one row with the working and off-duty counts for a group and adds both to the grand
        // totals through ref. Empty groups add no row.
        void tablo(string etiket, List<Personel> uyeler, ref int tC, ref int tI, TableDescriptor t)
        {
            if (uyeler.Count == 0) return;
            // Everyone who is not working is counted as off duty; for example, 8 members with 6
            // working gives 2.
            var c = uyeler.Count(p => calisti(p.Id)); var i = uyeler.Count - c; tC += c; tI += i;
            t.Cell().Element(Cc).Text(etiket); t.Cell().Element(Cc).AlignRight().Text(c.ToString()); t.Cell().Element(Cc).AlignRight().Text(i.ToString());
        }

        // The Turkish culture makes ToUpper turn "i" into "İ", so group names in capitals read
        // correctly.
        var tr = new CultureInfo("tr-TR");
        Ac(Kaydet(Belge("GÜNLÜK ŞANTİYE RAPORU", col =>
        {
            // The weekday name comes from GunAd, indexed by DayOfWeek.
            col.Item().Text($"Tarih: {tarih:dd.MM.yyyy}  {GunAd[(int)tarih.DayOfWeek]}").FontSize(12).Bold().FontColor("#231F20");
            // Blank weather prints a dotted line so it can be filled in by hand.
            col.Item().PaddingTop(2).Text("Hava Durumu: " + (string.IsNullOrWhiteSpace(hava) ? "............................................" : hava)).FontSize(10);

            // Çalışan sayısı — grup bazında çalışan / izinli
            col.Item().PaddingTop(14).Text("ÇALIŞAN SAYISI").Bold().FontColor("#1B194B");
            col.Item().PaddingTop(4).Table(t =>
            {
                t.ColumnsDefinition(c => { c.RelativeColumn(); c.ConstantColumn(90); c.ConstantColumn(90); });
                t.Header(h => { h.Cell().Element(Hc).Text("Grup"); h.Cell().Element(Hc).AlignRight().Text("Çalışan"); h.Cell().Element(Hc).AlignRight().Text("İzinli"); });
                int tC = 0, tI = 0;

                // Kalfa ekipleri — kalfanın branşına (yoksa adına) göre gruplanır.
                foreach (var grp in personeller.Where(p => p.KalfaId != null).GroupBy(p =>
                {
                    // k stays null when the kalfa id is unknown. The group key is the kalfa's
                    // branch, or its name if the branch is blank, or "?". Different kalfas with
                    // the same branch end up in one row.
                    kalfalar.TryGetValue(p.KalfaId!.Value, out var k);
                    if (!string.IsNullOrWhiteSpace(k?.Brans)) return k!.Brans;
                    return k?.Ad ?? "?";
                }).OrderBy(g => g.Key))
                    tablo(grp.Key.ToUpper(tr), grp.ToList(), ref tC, ref tI, t);

                // Doğrudan personel — kategorisine göre gruplanır.
                foreach (var grp in personeller.Where(p => p.KalfaId == null).GroupBy(p => string.IsNullOrWhiteSpace(p.Kategori) ? "PRILAVEL ŞANTİYE" : p.Kategori).OrderBy(g => g.Key))
                    tablo(grp.Key, grp.ToList(), ref tC, ref tI, t);

                // The totals row is written after both loops, so tC and tI already include every
                // group.
                t.Cell().Element(c => c.Background("#1B194B").Padding(5)).Text("TOPLAM").FontColor("#FFFFFF").SemiBold();
                t.Cell().Element(c => c.Background("#1B194B").Padding(5)).AlignRight().Text(tC.ToString()).FontColor("#FFFFFF").SemiBold();
                t.Cell().Element(c => c.Background("#1B194B").Padding(5)).AlignRight().Text(tI.ToString()).FontColor("#FFFFFF").SemiBold();
            });

            // Yapılan işler — grupla, miktarı topla
            col.Item().PaddingTop(16).Text("İMALAT RAPORU").Bold().FontColor("#1B194B");
            // Production entries of the month, filtered to the report's day.
            var imalatlar = App.Data.GetImalatlar(aktif, yil, ay).Where(i => i.Tarih.Day == gun).ToList();
            if (imalatlar.Count == 0)
                col.Item().PaddingTop(4).Text("Bu güne imalat girilmemiş.").FontSize(10).FontColor("#6B7280");
            else col.Item().PaddingTop(4).Table(t =>
            {
                t.ColumnsDefinition(c => { c.RelativeColumn(3); c.ConstantColumn(110); c.RelativeColumn(2); });
                t.Header(h => { h.Cell().Element(Hc).Text("İş Kalemi"); h.Cell().Element(Hc).AlignRight().Text("Miktar"); h.Cell().Element(Hc).Text("Kalfa"); });
                // Groups by the (work item, kalfa) pair and sums Miktar, so the same item done by
                // two kalfas gives two rows.
                foreach (var g in imalatlar.GroupBy(i => (i.IsKalemiId, i.KalfaId)))
                {
                    // An unknown work item shows "?" with no unit.
                    var (ad, birim) = pozAd.TryGetValue(g.Key.IsKalemiId, out var pz) ? pz : ("?", "");
                    t.Cell().Element(Cc).Text(ad);
                    t.Cell().Element(Cc).AlignRight().Text(Num.Say(g.Sum(x => x.Miktar)) + " " + birim);
                    // A kalfa id that has no match in kalfaAd is shown as "-".
                    t.Cell().Element(Cc).Text(kalfaAd.TryGetValue(g.Key.KalfaId, out var ka) ? ka : "-");
                }
            });

            // Açıklamalar
            col.Item().PaddingTop(16).Text("AÇIKLAMALAR").Bold().FontColor("#1B194B");
            // Notes are matched on the full date and joined as bullet lines. The box keeps a
            // minimum height of 60 pt, so there is room to write by hand when there are no notes.
            var notlar = App.Data.GetNotlar(aktif).Where(n => n.Tarih == tarih).ToList();
            col.Item().PaddingTop(4).BorderBottom(0.5f).BorderColor("#E1E3E8").MinHeight(60)
                .Text(notlar.Count > 0 ? string.Join("\n", notlar.Select(n => "• " + n.Metin)) : "").FontSize(10);

            // İmzalar
            void imza(string rol)
            {
                // Draws the given role and an "Onay" block side by side with a 60-pt gap; it is
                // called once, with "Hazırlayan".
                col.Item().PaddingTop(60).Row(r => { r.RelativeItem().Column(c => { c.Item().LineHorizontal(0.8f).LineColor("#231F20"); c.Item().PaddingTop(4).AlignCenter().Text(rol).FontSize(10).FontColor("#6B7280"); }); r.ConstantItem(60); r.RelativeItem().Column(c => { c.Item().LineHorizontal(0.8f).LineColor("#231F20"); c.Item().PaddingTop(4).AlignCenter().Text("Onay").FontSize(10).FontColor("#6B7280"); }); });
            }
            imza("Hazırlayan");
        }), "GunlukRapor"));
    }

    /// <summary>
    /// Lists one row per diameter from DemirOzetHesapla for the selected month, with every quantity
    /// in tons, on a portrait page.
    /// </summary>
    public static void DemirOzeti()
    {
        var ozet = App.Data.DemirOzetHesapla(App.AktifSantiyeId, App.Yil, App.Ay);
        Ac(Kaydet(Belge("DEMİR ÖZETİ (ÇAP BAZINDA)", col =>
        {
            col.Item().Table(t =>
            {
                t.ColumnsDefinition(c => { c.RelativeColumn(1); c.RelativeColumn(1); c.RelativeColumn(1); c.RelativeColumn(1); c.RelativeColumn(1); c.RelativeColumn(1); });
                t.Header(h => { h.Cell().Element(Hc).Text("Çap"); h.Cell().Element(Hc).AlignRight().Text("Devir (t)"); h.Cell().Element(Hc).AlignRight().Text("Gelen (t)"); h.Cell().Element(Hc).AlignRight().Text("Toplam (t)"); h.Cell().Element(Hc).AlignRight().Text("Kalan (t)"); h.Cell().Element(Hc).AlignRight().Text("İŞLENEN (t)"); });
                foreach (var o in ozet)
                {
                    t.Cell().Element(Cc).Text(o.Cap); t.Cell().Element(Cc).AlignRight().Text(Num.Say(o.Devir)); t.Cell().Element(Cc).AlignRight().Text(Num.Say(o.Gelen));
                    t.Cell().Element(Cc).AlignRight().Text(Num.Say(o.Toplam)); t.Cell().Element(Cc).AlignRight().Text(Num.Say(o.Kalan)); t.Cell().Element(Cc).AlignRight().Text(Num.Say(o.Islenen));
                }
            });
            // Footer total is the sum of the processed (İşlenen) column over all diameters.
            col.Item().AlignRight().PaddingTop(10).Text("Toplam İşlenen: " + Num.Say(ozet.Sum(o => o.Islenen)) + " ton").FontSize(11).Bold().FontColor("#1B194B");
        }), "DemirOzeti"));
    }
}
