// QuestPDF yerine geçen stand-in (paket buradaki kayıttan alınamıyor). Tam bir yerleşim motoru değil:
// yalnız Reports.cs ve App.xaml.cs'in çağırdığı üyeler; çizimi PdfSharpCore yapar.
// Sütun/tablo içeriği sayfalara bölünür (tablo başlığı her sayfada yinelenir, satır bölünmez),
// başlık ve alt bilgi her sayfaya çizilir, sayfa numaraları gerçek değerleriyle yazılır.
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace QuestPDF
{
    public static class Settings
    {
        /// <summary>
        /// Nothing in this stub reads License, so leaving it null has no effect here; QuestPDF
        /// refuses to generate a document until a license type has been set.
        /// </summary>
        public static LicenseType? License { get; set; }
    }
}

namespace QuestPDF.Infrastructure
{
    /// <summary>
    /// Only Community is defined here; QuestPDF's enum also has Professional and Enterprise.
    /// </summary>
    public enum LicenseType { Community }

    /// <summary>Bir öğenin yerleşeceği yuva.</summary>
    public interface IContainer { }

    public interface IDocumentContainer
    {
        void Page(Action<PageDescriptor> handler);
    }

    /// <summary>Kalıtılan yazı biçimi; her yöntem yeni bir biçim döndürür.</summary>
    public sealed record TextStyle
    {
        internal float Boyut { get; init; } = 12;
        internal bool Kalin { get; init; }
        internal string Renk { get; init; } = "#000000";

        public static TextStyle Default { get; } = new();
        public TextStyle FontSize(float v) => this with { Boyut = v };
        public TextStyle Bold() => this with { Kalin = true };
        /// <summary>
        /// SemiBold gives the same bold font as Bold in this stub, whereas QuestPDF sets a lighter
        /// weight (600) than Bold (700).
        /// </summary>
        public TextStyle SemiBold() => this with { Kalin = true };
        public TextStyle FontColor(string renk) => this with { Renk = renk };
    }

    // ---------------- yerleşim öğeleri ----------------

    internal sealed record Ortam(XGraphics G, TextStyle Stil, int Sayfa = 0, int Toplam = 0);

    internal sealed class Kap : IContainer
    {
        public Eleman? Cocuk;
        public Eleman? Sahip;
        public Kap(Eleman? sahip = null, Eleman? cocuk = null) { Sahip = sahip; Cocuk = cocuk; }
        public IContainer Sar(Sar e) { Cocuk = e; return e.Ic; }
    }

    internal abstract class Eleman
    {
        public abstract float Yukseklik(Ortam o, float w);
        public virtual float Genislik(Ortam o, float w) => w;
        /// <summary>İçinde (ne kadar derinde olursa olsun) sayfa sonu var mı?</summary>
        public virtual bool Kesme => false;
        public abstract void Ciz(Ortam o, float x, float y, float w, float h);

        /// <summary>h yüksekliğe sığan parça ve kalan; zorla (sayfada henüz bir şey yok) ise sığmasa da bir parça verilir.</summary>
        public virtual (Eleman? Bu, Eleman? Kalan) Bol(Ortam o, float w, float h, bool zorla)
            => zorla || Yukseklik(o, w) <= h ? (this, null) : (null, this);

        internal static XColor Rgb(string hex)
        {
            var s = hex.TrimStart('#');
            return XColor.FromArgb(Convert.ToInt32(s[..2], 16), Convert.ToInt32(s[2..4], 16), Convert.ToInt32(s[4..6], 16));
        }
    }

    /// <summary>Tek çocuklu sarmalayıcı: iç boşluk, zemin, kenar, biçim, hiza.</summary>
    internal class Sar : Eleman
    {
        public Kap Ic;
        public float L, T, R, B, EnAz;
        public string? Zemin;
        public string KenarRenk = "#000000";
        public float KenarAlt;
        public Func<TextStyle, TextStyle>? Bicim;
        public int Yatay = -1; // -1 yok, 0 sol, 1 orta, 2 sağ
        public bool Dikey;

        public Sar() { Ic = new Kap(this); }
        private Eleman? C => Ic.Cocuk;
        private Ortam IcO(Ortam o) => Bicim is null ? o : o with { Stil = Bicim(o.Stil) };
        private float CocukG(Ortam o, float w) => C is null ? 0 : Yatay < 0 ? w : Math.Min(w, C.Genislik(o, w));

        public override float Yukseklik(Ortam o, float w)
        {
            var io = IcO(o); float iw = w - L - R;
            return Math.Max(EnAz, T + B + (C?.Yukseklik(io, CocukG(io, iw)) ?? 0));
        }
        public override float Genislik(Ortam o, float w) => L + R + (C?.Genislik(IcO(o), w - L - R) ?? 0);
        public override bool Kesme => C?.Kesme ?? false;

        public override void Ciz(Ortam o, float x, float y, float w, float h)
        {
            if (Zemin is not null) o.G.DrawRectangle(new XSolidBrush(Rgb(Zemin)), x, y, w, h);
            var io = IcO(o);
            if (C is not null)
            {
                float iw = w - L - R, ih = h - T - B, cw = CocukG(io, iw);
                float cx = x + L + (Yatay == 1 ? (iw - cw) / 2 : Yatay == 2 ? iw - cw : 0);
                float ch = Dikey ? C.Yukseklik(io, cw) : ih;
                C.Ciz(io, cx, y + T + (Dikey ? (ih - ch) / 2 : 0), cw, ch);
            }
            if (KenarAlt > 0) o.G.DrawLine(new XPen(Rgb(KenarRenk), KenarAlt), x, y + h, x + w, y + h);
        }

        public override (Eleman? Bu, Eleman? Kalan) Bol(Ortam o, float w, float h, bool zorla)
        {
            if (C is null || !Kesme && Yukseklik(o, w) <= h) return base.Bol(o, w, h, zorla);
            var io = IcO(o);
            var (a, b) = C.Bol(io, CocukG(io, w - L - R), h - T - B, zorla);
            return (a is null ? null : Kopya(a), b is null ? null : Kopya(b));
        }

        private Sar Kopya(Eleman c)
        {
            var k = (Sar)MemberwiseClone();
            k.Ic = new Kap(k, c);
            return k;
        }
    }

    internal sealed class SayfaSonu : Eleman
    {
        public override bool Kesme => true;
        public override float Yukseklik(Ortam o, float w) => 0;
        public override void Ciz(Ortam o, float x, float y, float w, float h) { }
    }

    internal sealed class Sutun : Eleman
    {
        public readonly List<Kap> Ogeler;
        public Sutun(List<Kap>? ogeler = null) { Ogeler = ogeler ?? new(); }

        public override float Yukseklik(Ortam o, float w) => Ogeler.Sum(k => k.Cocuk?.Yukseklik(o, w) ?? 0);
        public override float Genislik(Ortam o, float w) => Ogeler.Select(k => k.Cocuk?.Genislik(o, w) ?? 0).DefaultIfEmpty(0).Max();
        public override bool Kesme => Ogeler.Any(k => k.Cocuk?.Kesme == true);

        public override void Ciz(Ortam o, float x, float y, float w, float h)
        {
            foreach (var e in Ogeler.Select(k => k.Cocuk).OfType<Eleman>())
            {
                float eh = e.Yukseklik(o, w);
                e.Ciz(o, x, y, w, eh);
                y += eh;
            }
        }

        public override (Eleman? Bu, Eleman? Kalan) Bol(Ortam o, float w, float h, bool zorla)
        {
            var bu = new List<Kap>();
            for (int i = 0; i < Ogeler.Count; i++)
            {
                var e = Ogeler[i].Cocuk;
                if (e is null) continue;
                if (e is SayfaSonu)
                {
                    if (zorla && bu.Count == 0) continue; // sayfa başındaki kesme boş sayfa açmaz
                    return (bu.Count > 0 ? new Sutun(bu) : null, new Sutun(Ogeler.Skip(i + 1).ToList()));
                }
                float eh = e.Yukseklik(o, w);
                if (!e.Kesme && eh <= h) { bu.Add(Ogeler[i]); h -= eh; continue; }
                var (a, b) = e.Bol(o, w, h, zorla && bu.Count == 0);
                if (a is not null) bu.Add(new Kap(null, a));
                if (b is null) { h -= a!.Yukseklik(o, w); continue; } // öğenin hepsi bu sayfaya kondu
                var kalan = Ogeler.Skip(i + 1).ToList();
                kalan.Insert(0, new Kap(null, b));
                return (bu.Count > 0 ? new Sutun(bu) : null, new Sutun(kalan));
            }
            return (new Sutun(bu), null);
        }
    }

    internal sealed class Satir : Eleman
    {
        public readonly List<(Kap Kap, float Sabit, float Oran)> Ogeler = new();

        private float[] Genislikler(float w)
        {
            float kalan = w - Ogeler.Sum(x => x.Sabit), oranT = Ogeler.Sum(x => x.Oran);
            return Ogeler.Select(x => x.Sabit + (oranT > 0 ? Math.Max(0, kalan) * x.Oran / oranT : 0)).ToArray();
        }
        public override float Yukseklik(Ortam o, float w)
        {
            var g = Genislikler(w);
            return Ogeler.Select((x, i) => x.Kap.Cocuk?.Yukseklik(o, g[i]) ?? 0).DefaultIfEmpty(0).Max();
        }
        public override void Ciz(Ortam o, float x, float y, float w, float h)
        {
            var g = Genislikler(w);
            for (int i = 0; i < Ogeler.Count; i++) { Ogeler[i].Kap.Cocuk?.Ciz(o, x, y, g[i], h); x += g[i]; }
        }
    }

    internal sealed class Tablo : Eleman
    {
        public readonly List<(float Sabit, float Oran)> Sutunlar = new();
        public List<Kap> Baslik = new();
        public List<Kap> Hucreler = new();

        private float[] Genislikler(float w)
        {
            float kalan = w - Sutunlar.Sum(x => x.Sabit), oranT = Sutunlar.Sum(x => x.Oran);
            return Sutunlar.Select(x => x.Sabit + (oranT > 0 ? Math.Max(0, kalan) * x.Oran / oranT : 0)).ToArray();
        }
        private List<List<Kap>> Satirlar(List<Kap> h) => h.Chunk(Math.Max(1, Sutunlar.Count)).Select(s => s.ToList()).ToList();
        private float SatirY(Ortam o, List<Kap> s, float[] g)
            => s.Select((k, i) => k.Cocuk?.Yukseklik(o, g[i]) ?? 0).DefaultIfEmpty(0).Max();

        public override float Yukseklik(Ortam o, float w)
        {
            var g = Genislikler(w);
            return Satirlar(Baslik).Concat(Satirlar(Hucreler)).Sum(s => SatirY(o, s, g));
        }

        public override void Ciz(Ortam o, float x, float y, float w, float h)
        {
            var g = Genislikler(w);
            foreach (var s in Satirlar(Baslik).Concat(Satirlar(Hucreler)))
            {
                float sh = SatirY(o, s, g), cx = x;
                for (int i = 0; i < s.Count; i++) { s[i].Cocuk?.Ciz(o, cx, y, g[i], sh); cx += g[i]; }
                y += sh;
            }
        }

        public override (Eleman? Bu, Eleman? Kalan) Bol(Ortam o, float w, float h, bool zorla)
        {
            var g = Genislikler(w);
            var satirlar = Satirlar(Hucreler);
            h -= Satirlar(Baslik).Sum(s => SatirY(o, s, g));
            int n = 0;
            while (n < satirlar.Count && SatirY(o, satirlar[n], g) <= h) h -= SatirY(o, satirlar[n++], g);
            if (n == 0 && !zorla) return (null, this);
            n = Math.Max(n, Math.Min(1, satirlar.Count));
            if (n == satirlar.Count) return (this, null);
            Tablo Parca(IEnumerable<List<Kap>> s)
            {
                var t = new Tablo { Baslik = Baslik, Hucreler = s.SelectMany(x => x).ToList() };
                t.Sutunlar.AddRange(Sutunlar);
                return t;
            }
            return (Parca(satirlar.Take(n)), Parca(satirlar.Skip(n)));
        }
    }

    internal sealed class Resim : Eleman
    {
        private readonly XImage _img;
        public Resim(byte[] veri) { _img = XImage.FromStream(() => new MemoryStream(veri)); }
        public override float Yukseklik(Ortam o, float w) => w * _img.PixelHeight / Math.Max(1, _img.PixelWidth);
        public override void Ciz(Ortam o, float x, float y, float w, float h) => o.G.DrawImage(_img, x, y, w, Yukseklik(o, w));
    }

    internal sealed class Cizgi : Eleman
    {
        public float Kalinlik;
        public string Boya = "#000000";
        public override float Yukseklik(Ortam o, float w) => Kalinlik;
        public override void Ciz(Ortam o, float x, float y, float w, float h)
            => o.G.DrawLine(new XPen(Rgb(Boya), Kalinlik), x, y + Kalinlik / 2, x + w, y + Kalinlik / 2);
    }

    /// <summary>Satırlara sarılan metin; span'ler aynı satırda akar.</summary>
    internal sealed class Yazi : Eleman
    {
        /// <summary>Tur: 0 metin, 1 sayfa numarası, 2 toplam sayfa.</summary>
        public readonly List<(string Metin, int Tur, List<Func<TextStyle, TextStyle>> Stil)> Parcalar = new();

        private static readonly string Aile = new XFont("Arial", 10).FontFamily.Name == "Arial" ? "Arial" : "DejaVu Sans";
        private static readonly Dictionary<(float, bool), XFont> Fontlar = new();

        private static XFont Font(TextStyle s)
        {
            lock (Fontlar)
            {
                if (!Fontlar.TryGetValue((s.Boyut, s.Kalin), out var f))
                    Fontlar[(s.Boyut, s.Kalin)] = f = new XFont(Aile, s.Boyut, s.Kalin ? XFontStyle.Bold : XFontStyle.Regular,
                        new XPdfFontOptions(PdfFontEncoding.Unicode));
                return f;
            }
        }

        private record Kelime(string Metin, XFont Font, string Renk, float X);
        private record SatirD(List<Kelime> Kelimeler, float Genislik, float Yukseklik);

        private List<SatirD> Diz(Ortam o, float w)
        {
            var satirlar = new List<SatirD>();
            var cur = new List<Kelime>();
            float x = 0, lh = 0;
            void Bitir()
            {
                float gen = cur.Count == 0 ? 0 : cur.Max(k => k.X + (float)o.G.MeasureString(k.Metin.TrimEnd(), k.Font).Width);
                satirlar.Add(new SatirD(cur, gen, lh));
                cur = new(); x = 0; lh = 0;
            }
            foreach (var (metin, tur, stiller) in Parcalar)
            {
                var s = stiller.Aggregate(o.Stil, (a, f) => f(a));
                var font = Font(s);
                var m = tur == 1 ? o.Sayfa.ToString() : tur == 2 ? o.Toplam.ToString() : metin;
                var satirParcalari = m.Replace("\r", "").Split('\n');
                for (int p = 0; p < satirParcalari.Length; p++)
                {
                    if (p > 0) Bitir();
                    foreach (var kelime in System.Text.RegularExpressions.Regex.Matches(satirParcalari[p], @"\S*\s*").Select(k => k.Value).Where(k => k.Length > 0))
                    {
                        float kg = (float)o.G.MeasureString(kelime.TrimEnd(), font).Width;
                        if (cur.Count > 0 && x + kg > w + 0.01f) Bitir();
                        cur.Add(new Kelime(kelime, font, s.Renk, x));
                        x += (float)o.G.MeasureString(kelime, font).Width;
                        lh = Math.Max(lh, (float)font.GetHeight());
                    }
                    lh = Math.Max(lh, (float)font.GetHeight());
                }
            }
            if (cur.Count > 0 || satirlar.Count == 0) Bitir();
            return satirlar;
        }

        /// <summary>
        /// Yazi has no Bol of its own, so a text block is never split across pages: it moves whole
        /// to the next page or, when forced, overflows the page. QuestPDF breaks a text block
        /// between lines and continues it on the next page.
        /// </summary>
        public override float Yukseklik(Ortam o, float w) => Diz(o, w).Sum(s => s.Yukseklik);
        public override float Genislik(Ortam o, float w) => Math.Min(w, Diz(o, w).Max(s => s.Genislik) + 0.5f);

        public override void Ciz(Ortam o, float x, float y, float w, float h)
        {
            foreach (var s in Diz(o, w))
            {
                foreach (var k in s.Kelimeler)
                    o.G.DrawString(k.Metin.TrimEnd(), k.Font, new XSolidBrush(Rgb(k.Renk)), x + k.X, y, XStringFormats.TopLeft);
                y += s.Yukseklik;
            }
        }
    }
}

namespace QuestPDF.Helpers
{
    public sealed class PageSize
    {
        public float Width { get; }
        public float Height { get; }
        public PageSize(float width, float height) { Width = width; Height = height; }
        public PageSize Landscape() => new(Math.Max(Width, Height), Math.Min(Width, Height));
    }

    public static class PageSizes
    {
        public static PageSize A4 => new(595.4f, 842f);
    }
}

namespace QuestPDF.Fluent
{
    public sealed class Document : IDocumentContainer
    {
        private readonly List<PageDescriptor> _sayfalar = new();

        public static Document Create(Action<IDocumentContainer> handler)
        {
            var d = new Document();
            handler(d);
            return d;
        }

        public void Page(Action<PageDescriptor> handler)
        {
            var p = new PageDescriptor();
            handler(p);
            _sayfalar.Add(p);
        }

        /// <summary>Önce içerik sayfalara bölünür (toplam sayfa için), sonra her sayfa çizilir.</summary>
        public void GeneratePdf(string filePath)
        {
            var olcu = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
            var plan = new List<(PageDescriptor P, Eleman? Icerik, float Bh, float Ah)>();
            foreach (var p in _sayfalar)
            {
                var o = new Ortam(olcu, p.Stil);
                float w = p.Boyut.Width - 2 * p.Kenar;
                float bh = p.Ust.Cocuk?.Yukseklik(o, w) ?? 0, ah = p.Alt.Cocuk?.Yukseklik(o, w) ?? 0;
                float ih = p.Boyut.Height - 2 * p.Kenar - bh - ah;
                var kalan = p.Govde.Cocuk;
                do
                {
                    // Passing true forces at least part of the content onto every page, even when
                    // that part is taller than ih, so oversized content is drawn past the page
                    // area; QuestPDF instead stops with a layout exception when an element cannot
                    // fit on an empty page.
                    var (bu, sonra) = kalan is null ? (null, null) : kalan.Bol(o, w, ih, true);
                    plan.Add((p, bu, bh, ah));
                    kalan = sonra;
                } while (kalan is not null);
            }

            using var pdf = new PdfDocument();
            for (int i = 0; i < plan.Count; i++)
            {
                var (p, icerik, bh, ah) = plan[i];
                var sayfa = pdf.AddPage();
                sayfa.Width = XUnit.FromPoint(p.Boyut.Width);
                sayfa.Height = XUnit.FromPoint(p.Boyut.Height);
                using var g = XGraphics.FromPdfPage(sayfa);
                var o = new Ortam(g, p.Stil, i + 1, plan.Count);
                float m = p.Kenar, w = p.Boyut.Width - 2 * m;
                p.Ust.Cocuk?.Ciz(o, m, m, w, bh);
                icerik?.Ciz(o, m, m + bh, w, p.Boyut.Height - 2 * m - bh - ah);
                p.Alt.Cocuk?.Ciz(o, m, p.Boyut.Height - m - ah, w, ah);
            }
            pdf.Save(filePath);
        }
    }

    public sealed class PageDescriptor
    {
        internal PageSize Boyut = PageSizes.A4;
        internal float Kenar;
        internal TextStyle Stil = TextStyle.Default;
        internal readonly Kap Ust = new(), Govde = new(), Alt = new();

        public void Size(PageSize size) => Boyut = size;
        public void Margin(float value) => Kenar = value;
        public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => Stil = handler(Stil);
        public IContainer Header() => Ust;
        public IContainer Content() => Govde;
        public IContainer Footer() => Alt;
    }

    public sealed class ColumnDescriptor
    {
        internal readonly Sutun Sutun = new();
        public IContainer Item() { var k = new Kap(); Sutun.Ogeler.Add(k); return k; }
    }

    public sealed class RowDescriptor
    {
        internal readonly Satir Satir = new();
        public IContainer ConstantItem(float size) { var k = new Kap(); Satir.Ogeler.Add((k, size, 0)); return k; }
        public IContainer RelativeItem(float size = 1) { var k = new Kap(); Satir.Ogeler.Add((k, 0, size)); return k; }
    }

    public sealed class TableColumnsDefinitionDescriptor
    {
        internal readonly List<(float, float)> Sutunlar = new();
        public void ConstantColumn(float width) => Sutunlar.Add((width, 0));
        public void RelativeColumn(float width = 1) => Sutunlar.Add((0, width));
    }

    public sealed class TableCellDescriptor
    {
        internal readonly List<Kap> Hucreler = new();
        public IContainer Cell() { var k = new Kap(); Hucreler.Add(k); return k; }
    }

    public sealed class TableDescriptor
    {
        internal readonly Tablo Tablo = new();
        public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler)
        {
            var d = new TableColumnsDefinitionDescriptor();
            handler(d);
            Tablo.Sutunlar.AddRange(d.Sutunlar);
        }
        public void Header(Action<TableCellDescriptor> handler)
        {
            var d = new TableCellDescriptor();
            handler(d);
            Tablo.Baslik.AddRange(d.Hucreler);
        }
        public IContainer Cell() { var k = new Kap(); Tablo.Hucreler.Add(k); return k; }
    }

    public sealed class TextSpanDescriptor
    {
        internal readonly List<Func<TextStyle, TextStyle>> Stil = new();
        private TextSpanDescriptor Ekle(Func<TextStyle, TextStyle> f) { Stil.Add(f); return this; }
        public TextSpanDescriptor FontSize(float v) => Ekle(s => s.FontSize(v));
        public TextSpanDescriptor Bold() => Ekle(s => s.Bold());
        public TextSpanDescriptor SemiBold() => Ekle(s => s.SemiBold());
        public TextSpanDescriptor FontColor(string renk) => Ekle(s => s.FontColor(renk));
    }

    public sealed class TextDescriptor
    {
        internal readonly Yazi Yazi = new();
        private TextSpanDescriptor Ekle(string metin, int tur)
        {
            var d = new TextSpanDescriptor();
            Yazi.Parcalar.Add((metin, tur, d.Stil));
            return d;
        }
        public TextSpanDescriptor Span(string? text) => Ekle(text ?? "", 0);
        public TextSpanDescriptor CurrentPageNumber() => Ekle("", 1);
        public TextSpanDescriptor TotalPages() => Ekle("", 2);
    }

    public sealed class ImageDescriptor
    {
        public void FitWidth() { } // resim verilen genişliğe oranıyla yerleşir
    }

    public sealed class LineDescriptor
    {
        internal Cizgi Cizgi = new();
        public void LineColor(string renk) => Cizgi.Boya = renk;
    }

    public static class ContainerExtensions
    {
        private static Kap K(IContainer c) => (Kap)c;
        private static IContainer Sar(IContainer c, Sar e) => K(c).Sar(e);

        public static void Element(this IContainer c, Action<IContainer> handler) => handler(c);
        public static IContainer Element(this IContainer c, Func<IContainer, IContainer> handler) => handler(c);

        public static IContainer Padding(this IContainer c, float v) => Sar(c, new Sar { L = v, T = v, R = v, B = v });
        public static IContainer PaddingTop(this IContainer c, float v) => Sar(c, new Sar { T = v });
        public static IContainer PaddingVertical(this IContainer c, float v) => Sar(c, new Sar { T = v, B = v });
        public static IContainer PaddingHorizontal(this IContainer c, float v) => Sar(c, new Sar { L = v, R = v });
        public static IContainer Background(this IContainer c, string renk) => Sar(c, new Sar { Zemin = renk });
        public static IContainer BorderBottom(this IContainer c, float v) => Sar(c, new Sar { KenarAlt = v });
        public static IContainer BorderColor(this IContainer c, string renk)
        {
            if (K(c).Sahip is Sar s) s.KenarRenk = renk;
            return c;
        }
        public static IContainer DefaultTextStyle(this IContainer c, Func<TextStyle, TextStyle> handler) => Sar(c, new Sar { Bicim = handler });
        public static IContainer MinHeight(this IContainer c, float v) => Sar(c, new Sar { EnAz = v });
        public static IContainer AlignLeft(this IContainer c) => Sar(c, new Sar { Yatay = 0 });
        public static IContainer AlignCenter(this IContainer c) => Sar(c, new Sar { Yatay = 1 });
        public static IContainer AlignRight(this IContainer c) => Sar(c, new Sar { Yatay = 2 });
        public static IContainer AlignMiddle(this IContainer c) => Sar(c, new Sar { Dikey = true });

        public static void PageBreak(this IContainer c) => K(c).Cocuk = new SayfaSonu();

        public static void Column(this IContainer c, Action<ColumnDescriptor> handler)
        {
            var d = new ColumnDescriptor();
            handler(d);
            K(c).Cocuk = d.Sutun;
        }

        public static void Row(this IContainer c, Action<RowDescriptor> handler)
        {
            var d = new RowDescriptor();
            handler(d);
            K(c).Cocuk = d.Satir;
        }

        public static void Table(this IContainer c, Action<TableDescriptor> handler)
        {
            var d = new TableDescriptor();
            handler(d);
            K(c).Cocuk = d.Tablo;
        }

        public static TextSpanDescriptor Text(this IContainer c, string? text)
        {
            var d = new TextDescriptor();
            K(c).Cocuk = d.Yazi;
            return d.Span(text);
        }

        public static void Text(this IContainer c, Action<TextDescriptor> handler)
        {
            var d = new TextDescriptor();
            handler(d);
            K(c).Cocuk = d.Yazi;
        }

        public static ImageDescriptor Image(this IContainer c, byte[] imageData)
        {
            K(c).Cocuk = new Resim(imageData);
            return new ImageDescriptor();
        }

        public static LineDescriptor LineHorizontal(this IContainer c, float thickness)
        {
            var d = new LineDescriptor();
            d.Cizgi.Kalinlik = thickness;
            K(c).Cocuk = d.Cizgi;
            return d;
        }
    }
}
