/*
 * Builds the daily and monthly cash reconciliation reports as A4 PDFs with QuestPDF and writes
 * each one to a caller-given path. Both public builders follow the same sequence: page setup, an
 * optional demo watermark, a header, a content column and a footer. The content column holds a
 * summary table, then either a detail table or a short message when there are no rows. The
 * pharmacy name, pharmacist name and demo flag are read from the injected services on every call,
 * so changed settings show up in the next report. The logo bytes are loaded once and cached in a
 * static field shared by all instances.
 */
using System.Globalization;
using System.IO;
using EczaneKasaTakip.Models;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using WpfApp = System.Windows.Application;

namespace EczaneKasaTakip.Services;

/// <summary>
/// Günlük ve aylık PDF raporlarını QuestPDF ile üretir.
/// Üst başlık: "[Eczane Adı] Eczanesi",
///             "Eczane Kasa Takip Sistemleri" küçük marka satırında.
/// Alt bilgi: telif satırı ve geliştirici iletişim bilgisi.
/// Logo: ekts.png
/// </summary>
public class PdfRaporServisi : IPdfRaporServisi
{
    /// <summary>
    /// Runs once, before the type is first used, so the Community license is set before any
    /// Document.Create call in this class.
    /// </summary>
    static PdfRaporServisi()
    {
        QuestPDF.Settings.License = LicenseType.Community;
    }

    /// <summary>
    /// Turkish culture drives thousands grouping, month and day names, and the lower-casing in
    /// UstBaslik.
    /// </summary>
    private static readonly CultureInfo Kultur = new("tr-TR");

    /// <summary>
    /// Brand red, used for the main title, section titles, table header cells and highlighted date
    /// cells.
    /// </summary>
    private const string Kirmizi = "#D32027";
    private const string KoyuMetin = "#1F2733";
    private const string Ikincil = "#6B7785";

    /// <summary>
    /// Filled lazily by the first Logo call and then reused by every later header.
    /// </summary>
    private static byte[]? _logo;

    public PdfRaporServisi(IAyarServisi ayar, IDemoServisi demo)
    {
        _ayar = ayar;
        _demo = demo;
    }

    private readonly IAyarServisi _ayar;
    private readonly IDemoServisi _demo;

    /// <summary>
    /// Üst başlık metni — Ayarlar'daki eczane adı + " Eczanesi".
    /// Ad boşsa sistem adı kullanılır ve marka satırı gizlenir.
    /// </summary>
    private (string Ust, bool MarkaGoster) UstBaslik()
    {
        // A null name or a whitespace-only name both end up empty here, so both take the
        // system-name branch.
        string ad = (_ayar.EczaneAdi ?? string.Empty).Trim();
        if (ad.Length == 0)
            return ("Eczane Kasa Takip Sistemleri", false);

        // Ad zaten "eczane" içeriyorsa " Eczanesi" tekrar eklenmez
        if (!ad.ToLower(Kultur).Contains("eczane"))
            ad += " Eczanesi";
        // Example: "Merkez" becomes "Merkez Eczanesi", while "Merkez Eczanesi" is left as is
        // because it already contains "eczane". Either way the small brand line is shown.
        return (ad, true);
    }

    /// <summary>Sorumlu eczacı adı — boşsa boş string.</summary>
    private string Eczaci() => (_ayar.EczaciAdi ?? string.Empty).Trim();

    private static byte[] Logo()
    {
        // After the first successful load, the resource is not read again.
        if (_logo != null) return _logo;
        // The pack URI points to Assets/ekts.png inside the WPF application's resources. The
        // result is dereferenced without a null check, so a missing resource fails at the CopyTo
        // below.
        var info = WpfApp.GetResourceStream(
            new Uri("pack://application:,,,/Assets/ekts.png"));
        using var ms = new MemoryStream();
        info!.Stream.CopyTo(ms);
        _logo = ms.ToArray();
        return _logo;
    }

    /// <summary>
    /// Example: 1234.5m gives "1.234,50 ₺", because tr-TR groups thousands with a dot and uses a
    /// comma for decimals.
    /// </summary>
    private static string Tl(decimal d) => d.ToString("#,##0.00", Kultur) + " ₺";

    /// <summary>
    /// Ensures an EczaneKasaTakip folder exists under the user's temp directory and returns a path
    /// in it. CreateDirectory does nothing if the folder already exists. The file itself is not
    /// created here.
    /// </summary>
    public string GeciciYol(string dosyaAdi)
    {
        string klasor = Path.Combine(
            Path.GetTempPath(), "EczaneKasaTakip");
        Directory.CreateDirectory(klasor);
        return Path.Combine(klasor, dosyaAdi);
    }

    public void GunlukOlustur(GunlukRapor rapor, string yol)
    {
        // GeneratePdf at the end renders the whole document and writes it to yol.
        Document.Create(belge =>
        {
            belge.Page(sayfa =>
            {
                sayfa.Size(PageSizes.A4);
                sayfa.Margin(32);
                sayfa.DefaultTextStyle(t => t.FontSize(11).FontColor(KoyuMetin));

                // The watermark is a foreground layer, so it is drawn over the page content.
                Filigran(sayfa);

                var (ust, marka) = UstBaslik();
                Baslik(sayfa, ust, marka, "Günlük Kasa Raporu",
                    rapor.Tarih.ToString("dd MMMM yyyy dddd", Kultur),
                    Eczaci());

                sayfa.Content().PaddingVertical(16).Column(sutun =>
                {
                    sutun.Spacing(18);

                    sutun.Item().Element(c => BolumBasligi(c, "Kasa Mutabakatı"));

                    // Only a notice is added; the summary table below is still rendered with
                    // whatever values the report carries.
                    if (!rapor.MutabakatVar)
                    {
                        sutun.Item().Text("Bu gün için mutabakat kaydı bulunmuyor.")
                            .Italic().FontColor(Ikincil);
                    }

                    // Each tuple becomes one label/value row, in this order. A null Durum is shown
                    // as "-" instead of being passed to DurumMetni.
                    sutun.Item().Element(c => OzetTablo(c, new (string, string)[]
                    {
                        ("Otomasyon (Toplam Satış)", Tl(rapor.OtomasyonTutari)),
                        ("Sayılan Nakit", Tl(rapor.SayilanNakit)),
                        ("Açılış Nakdi (Dünden Devir)", Tl(rapor.AcilisNakdi)),
                        ("Ertesi Güne Bırakılan", Tl(rapor.DevredenNakit)),
                        ("Kredi Kartı", Tl(rapor.KrediKarti)),
                        ("EFT / Havale", Tl(rapor.Eft)),
                        ("Giderler", Tl(rapor.GiderToplami)),
                        ("Veresiye", Tl(rapor.VeresiyeToplami)),
                        ("Kasa Farkı", Tl(rapor.KasaFarki)),
                        ("Durum", rapor.Durum is null
                            ? "-" : DurumMetni(rapor.Durum.Value)),
                        ("Nöbet Durumu", rapor.Nobetci ? "Nöbet Günü" : "Normal Gün")
                    }));

                    // Masraflar
                    sutun.Item().Element(c => BolumBasligi(c, "Günün Masrafları"));
                    // Instead of an empty table, a notice is shown when there are no expenses.
                    if (rapor.Masraflar.Count == 0)
                    {
                        sutun.Item().Text("Bu gün için masraf kaydı bulunmuyor.")
                            .Italic().FontColor(Ikincil);
                    }
                    else
                    {
                        sutun.Item().Table(tablo =>
                        {
                            tablo.ColumnsDefinition(c =>
                            {
                                // Relative widths 2:2:4 give the description column half of the
                                // table width.
                                c.RelativeColumn(2);
                                c.RelativeColumn(2);
                                c.RelativeColumn(4);
                            });

                            BaslikHucre(tablo, "Kategori");
                            BaslikHucre(tablo, "Tutar");
                            BaslikHucre(tablo, "Açıklama");

                            foreach (var m in rapor.Masraflar)
                            {
                                Hucre(tablo, KategoriMetni(m.Kategori));
                                Hucre(tablo, Tl(m.Tutar));
                                // A null description yields an empty cell, so the row still gets
                                // its third cell.
                                Hucre(tablo, m.Aciklama ?? "");
                            }
                        });
                    }
                });

                Altbilgi(sayfa, _demo.DemoAktif);
            });
        }).GeneratePdf(yol);
    }

    public void AylikOlustur(AylikRapor rapor, string yol)
    {
        // rapor.Ay must be 1–12; for example 3 gives "Mart" in tr-TR. Values outside that range
        // make GetMonthName throw.
        string ayAdi = Kultur.DateTimeFormat.GetMonthName(rapor.Ay);

        Document.Create(belge =>
        {
            belge.Page(sayfa =>
            {
                sayfa.Size(PageSizes.A4);
                sayfa.Margin(32);
                sayfa.DefaultTextStyle(t => t.FontSize(11).FontColor(KoyuMetin));

                Filigran(sayfa);

                var (ust, marka) = UstBaslik();
                Baslik(sayfa, ust, marka, "Aylık Kasa Raporu",
                    $"{ayAdi} {rapor.Yil}",
                    Eczaci());

                sayfa.Content().PaddingVertical(16).Column(sutun =>
                {
                    sutun.Spacing(18);

                    sutun.Item().Element(c => BolumBasligi(c, "Aylık Özet"));

                    // The final row shows three day counts as "balanced / short / over", separated
                    // by slashes.
                    sutun.Item().Element(c => OzetTablo(c, new (string, string)[]
                    {
                        ("Toplam Otomasyon", Tl(rapor.ToplamOtomasyon)),
                        ("Toplam Nakit", Tl(rapor.ToplamNakit)),
                        ("Toplam Kredi Kartı", Tl(rapor.ToplamKart)),
                        ("Toplam EFT / Havale", Tl(rapor.ToplamEft)),
                        ("Toplam Gider", Tl(rapor.ToplamGider)),
                        ("Toplam Veresiye", Tl(rapor.ToplamVeresiye)),
                        ("Toplam Kasa Farkı", Tl(rapor.ToplamFark)),
                        ("Denk / Eksik / Fazla Gün",
                            $"{rapor.DenkGunSayisi} / {rapor.EksikGunSayisi} / {rapor.FazlaGunSayisi}")
                    }));

                    sutun.Item().Element(c => BolumBasligi(c, "Günlük Dağılım"));

                    // With no days, the breakdown table is replaced by a notice, but the monthly
                    // summary above is still printed.
                    if (rapor.Gunler.Count == 0)
                    {
                        sutun.Item().Text("Bu ay için mutabakat kaydı bulunmuyor.")
                            .Italic().FontColor(Ikincil);
                    }
                    else
                    {
                        sutun.Item().Table(tablo =>
                        {
                            tablo.ColumnsDefinition(c =>
                            {
                                // Six columns. Cells are filled row by row, so each day below must
                                // add exactly six cells in the same order as the headers.
                                c.RelativeColumn(2.8f);
                                c.RelativeColumn(3f);
                                c.RelativeColumn(3f);
                                c.RelativeColumn(3f);
                                c.RelativeColumn(3f);
                                c.RelativeColumn(2f);
                            });

                            BaslikHucre(tablo, "Tarih");
                            BaslikHucre(tablo, "Otomasyon");
                            BaslikHucre(tablo, "Nakit + Kart");
                            BaslikHucre(tablo, "Kasa Farkı");
                            BaslikHucre(tablo, "Durum");
                            BaslikHucre(tablo, "Nöbet");

                            foreach (var g in rapor.Gunler)
                            {
                                // On duty days the date cell uses the red header-style highlight,
                                // and the last column shows "Nöbet".
                                if (g.Nobetci)
                                    HucreVurgu(tablo, g.Tarih.ToString("dd.MM.yyyy", Kultur));
                                else
                                    Hucre(tablo, g.Tarih.ToString("dd.MM.yyyy", Kultur));

                                Hucre(tablo, Tl(g.OtomasyonTutari));
                                // This column adds counted cash and credit card only; EFT is not
                                // included in it.
                                Hucre(tablo, Tl(g.SayilanNakit + g.KrediKarti));
                                Hucre(tablo, Tl(g.KasaFarki));
                                Hucre(tablo, DurumMetni(g.Durum));
                                Hucre(tablo, g.Nobetci ? "Nöbet" : "—");
                            }
                        });
                    }
                });

                Altbilgi(sayfa, _demo.DemoAktif);
            });
        }).GeneratePdf(yol);
    }

    // ---- Ortak parçalar ----------------------------------------------------

    private void Filigran(PageDescriptor sayfa)
    {
        // Without an active demo, no watermark is drawn.
        if (!_demo.DemoAktif) return;

        // The color is ARGB: the 22 alpha byte makes the brand red mostly transparent, so the
        // rotated text sits faintly over the page.
        sayfa.Foreground().AlignCenter().AlignMiddle()
            .Rotate(-35)
            .Text("DENEME SÜRÜMÜ")
            .Bold().FontSize(70)
            .FontColor("#22D32027");
    }

    /// <summary>
    /// The header row has a fixed 56-point logo box, a flexible text column, and a fixed 160-point
    /// right-aligned date. The brand line and the pharmacist line appear only when their inputs
    /// allow it.
    /// </summary>
    private static void Baslik(PageDescriptor sayfa,
        string ustBaslik, bool markaGoster,
        string altBaslik, string tarih, string eczaci)
    {
        sayfa.Header().Row(satir =>
        {
            // FitArea scales the cached logo to fit the 56×56 box.
            satir.ConstantItem(56).Height(56).Image(Logo()).FitArea();

            satir.RelativeItem().PaddingLeft(14).Column(c =>
            {
                // Üst: eczane adı
                c.Item().Text(ustBaslik)
                    .FontSize(20).Bold().FontColor(Kirmizi);
                // Küçük marka: "Eczane Kasa Takip Sistemleri"
                if (markaGoster)
                {
                    c.Item().Text("Eczane Kasa Takip Sistemleri")
                        .FontSize(9).FontColor(Ikincil);
                }
                // Alt: rapor adı/dönemi
                c.Item().PaddingTop(2).Text(altBaslik)
                    .FontSize(13).SemiBold().FontColor(KoyuMetin);
                // Eczacı satırı
                if (eczaci.Length > 0)
                {
                    c.Item().Text("Sorumlu Eczacı: " + eczaci)
                        .FontSize(10).FontColor(Ikincil);
                }
            });

            satir.ConstantItem(160).AlignRight().AlignMiddle()
                .Text(tarih).FontSize(11).FontColor(Ikincil);
        });
    }

    private static void Altbilgi(PageDescriptor sayfa, bool demo)
    {
        sayfa.Footer().PaddingTop(8).BorderTop(1).BorderColor("#E4E8ED")
            .PaddingTop(6)
            .Column(kolon =>
            {
                if (demo)
                {
                    kolon.Item().PaddingBottom(4).Text(
                        "DENEME SÜRÜMÜ — Bu rapor, Eczane Kasa Takip Sistemi deneme sürümüyle oluşturulmuştur.")
                        .Bold().FontSize(9).FontColor(Kirmizi);
                }

                // Two equal relative items, left- and right-aligned, split the footer line in
                // half.
                kolon.Item().Row(satir =>
                {
                    satir.RelativeItem().AlignLeft().Text(
                        "© 2026 Eczane Kasa Takip Sistemleri · www.ornek-yazilim.example")
                        .FontSize(9).FontColor(Ikincil);
                    satir.RelativeItem().AlignRight().Text(
                        "Geliştirici: Ecz.Tkn Deniz Kaya · info@ornek-yazilim.example")
                        .FontSize(9).FontColor(Ikincil);
                });
            });
    }

    private static void BolumBasligi(IContainer c, string metin)
    {
        c.Text(metin).FontSize(14).Bold().FontColor(Kirmizi);
    }

    /// <summary>
    /// Two columns at a 3:2 ratio. Each tuple adds a shaded label cell and a right-aligned value
    /// cell, so the row count equals the array length.
    /// </summary>
    private static void OzetTablo(IContainer c, (string Ad, string Deger)[] satirlar)
    {
        c.Table(tablo =>
        {
            tablo.ColumnsDefinition(col =>
            {
                col.RelativeColumn(3);
                col.RelativeColumn(2);
            });

            foreach (var (ad, deger) in satirlar)
            {
                tablo.Cell().Background("#FAFBFC").Padding(8).Text(ad).SemiBold();
                tablo.Cell().Padding(8).AlignRight().Text(deger);
            }
        });
    }

    /// <summary>
    /// White semibold text on brand red. HucreVurgu uses the same style, so a highlighted date
    /// looks like a header cell.
    /// </summary>
    private static void BaslikHucre(TableDescriptor tablo, string metin)
    {
        tablo.Cell().Background(Kirmizi).Padding(6)
            .Text(metin).FontColor("#FFFFFF").SemiBold().FontSize(9.5f);
    }

    /// <summary>
    /// A light bottom border separates the data rows.
    /// </summary>
    private static void Hucre(TableDescriptor tablo, string metin)
    {
        tablo.Cell().BorderBottom(1).BorderColor("#EEF1F5").Padding(6)
            .Text(metin).FontSize(9.5f);
    }

    private static void HucreVurgu(TableDescriptor tablo, string metin)
    {
        tablo.Cell().Background(Kirmizi).Padding(6)
            .Text(metin).FontColor("#FFFFFF").SemiBold().FontSize(9.5f);
    }

    /// <summary>
    /// Any status other than the three listed values renders as "-".
    /// </summary>
    private static string DurumMetni(MutabakatDurumu d) => d switch
    {
        MutabakatDurumu.Denk => "Kasa Denk",
        MutabakatDurumu.Eksik => "Kasa Eksiği",
        MutabakatDurumu.Fazla => "Kasa Fazlası",
        _ => "-"
    };

    /// <summary>
    /// Categories not listed here, including any added to the enum later, print as "Diğer".
    /// </summary>
    private static string KategoriMetni(MasrafKategorisi k) => k switch
    {
        MasrafKategorisi.Personel => "Personel",
        MasrafKategorisi.Elektrik => "Elektrik",
        MasrafKategorisi.Su => "Su",
        MasrafKategorisi.Internet => "İnternet",
        MasrafKategorisi.Kargo => "Kargo",
        MasrafKategorisi.Temizlik => "Temizlik",
        MasrafKategorisi.Yemek => "Yemek",
        MasrafKategorisi.Kirtasiye => "Kırtasiye",
        _ => "Diğer"
    };
}
