using Microsoft.Win32;

namespace EczaneKasaTakip.Services;

/// <summary>
/// 3 gün demo erişimi. Başlangıç ve son çalışma zamanı hem ayarlarda hem de
/// HKCU kayıt defterinde tutulur; ayar dosyası silinse bile süre uzamaz.
/// Yerel saat geriye alınırsa erişim kapatılır.
/// </summary>
public class DemoServisi : IDemoServisi
{
    /// <summary>
    /// The trial length is in days, so BitisTarihi is the start plus exactly 72 hours.
    /// </summary>
    private const int DemoGun = 3;
    private const string RegYol = @"Software\EczaneKasaTakip";
    private const string RegBaslangic = "Dnm";
    private const string RegSonCalisma = "Son";

    /// <summary>
    /// A backward clock shift smaller than this, such as a one-hour daylight-saving change, does
    /// not close access.
    /// </summary>
    private static readonly TimeSpan Tolerans = TimeSpan.FromHours(12);

    private readonly IAyarServisi _ayar;

    public DemoServisi(IAyarServisi ayar)
    {
        _ayar = ayar;
    }

    public int ToplamGun => DemoGun;

    /// <summary>Ayardaki ve kayıt defterindeki başlangıç tarihlerinin en eskisi.</summary>
    private DateTime? Baslangic => EnEski(_ayar.DenemeBaslangic, RegOku(RegBaslangic));

    /// <summary>O ana kadar görülmüş en son çalışma zamanı (yerel saat).</summary>
    private DateTime? SonCalisma => EnYeni(_ayar.SonCalisma, RegOku(RegSonCalisma));

    public bool DemoBasladiMi => Baslangic.HasValue;

    /// <summary>Demonun bittiği an = başlangıçtan DemoGun gün sonra.</summary>
    public DateTime? BitisTarihi
    {
        get
        {
            var baslangic = Baslangic;
            if (!baslangic.HasValue)
                return null;

            return baslangic.Value.AddDays(DemoGun);
        }
    }

    /// <summary>Saat, bilinen en son çalışmadan 12 saatten fazla geriye alındıysa true.</summary>
    private bool SaatGeriAlindi
    {
        get
        {
            var son = SonCalisma;
            // Example: if the last run was at 20:00, any time before 08:00 that same day counts as
            // a rewound clock.
            return son.HasValue && DateTime.Now < son.Value - Tolerans;
        }
    }

    public int KalanGun
    {
        get
        {
            if (!Baslangic.HasValue)
                return DemoGun;

            if (SaatGeriAlindi)
                return 0;

            // BitisTarihi is non-null here because Baslangic was checked above. Partial days round
            // up, so 2.1 days left shows 3 and 0.2 shows 1. A negative remainder is clamped to 0.
            var kalan = (BitisTarihi!.Value - DateTime.Now).TotalDays;
            return (int)Math.Max(0d, Math.Ceiling(kalan));
        }
    }

    /// <summary>Demo süresi doldu mu? Saat geri alma dahil.</summary>
    public bool SuresiDoldu
    {
        get
        {
            if (!DemoBasladiMi)
                return false;

            if (SaatGeriAlindi)
                return true;

            var simdi = DateTime.Now;
            var bitis = BitisTarihi;
            if (!bitis.HasValue)
                return false;

            return simdi >= bitis.Value;
        }
    }

    public bool DemoAktif => DemoBasladiMi && !SuresiDoldu;

    /// <summary>Demoyu başlatır; zaten başladıysa yalnızca çalışma zamanını kaydeder.</summary>
    public void Baslat()
    {
        // Calling this again never moves the start date; only the last-run time can advance.
        if (DemoBasladiMi)
        {
            CalismaKaydet();
            return;
        }

        var simdi = DateTime.Now;
        _ayar.DenemeBaslangic = simdi;
        _ayar.SonCalisma = simdi;
        _ayar.Kaydet();
        // The start time is written to both stores, and Baslangic takes the earlier one, so
        // deleting either copy does not reset the trial.
        RegYaz(RegBaslangic, simdi);
        RegYaz(RegSonCalisma, simdi);
    }

    /// <summary>Şimdiki zaman bilinen son çalışmadan sonraysa ayarlara ve kayıt defterine işler.</summary>
    public void CalismaKaydet()
    {
        var simdi = DateTime.Now;
        var son = SonCalisma;
        // The last-run time only moves forward. A rewound clock therefore never lowers the
        // reference that SaatGeriAlindi compares against.
        if (son.HasValue && simdi <= son.Value)
            return;

        _ayar.SonCalisma = simdi;
        _ayar.Kaydet();
        RegYaz(RegSonCalisma, simdi);
    }

    /// <summary>
    /// If one side is null, the other side is returned; if both are null, the result is null.
    /// </summary>
    private static DateTime? EnEski(DateTime? a, DateTime? b)
    {
        if (a.HasValue && b.HasValue)
            return a.Value <= b.Value ? a : b;

        return a ?? b;
    }

    private static DateTime? EnYeni(DateTime? a, DateTime? b)
    {
        if (a.HasValue && b.HasValue)
            return a.Value >= b.Value ? a : b;

        return a ?? b;
    }

    private static DateTime? RegOku(string ad)
    {
        try
        {
            using var anahtar = Registry.CurrentUser.OpenSubKey(RegYol);
            // A missing key, a non-string value or unparsable text gives null, and the settings
            // value alone then decides.
            if (anahtar?.GetValue(ad) is string metin && long.TryParse(metin, out var ticks))
                return new DateTime(ticks, DateTimeKind.Local);
        }
        catch
        {
            // yoksay
        }

        return null;
    }

    private static void RegYaz(string ad, DateTime deger)
    {
        try
        {
            using var anahtar = Registry.CurrentUser.CreateSubKey(RegYol);
            // The value is stored as a tick-count string, which RegOku reads back as local time. A
            // failed write leaves only the settings copy.
            anahtar.SetValue(ad, deger.Ticks.ToString());
        }
        catch
        {
            // yoksay
        }
    }
}
