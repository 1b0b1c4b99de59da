/*
 * Checks the monthly and daily report figures and the dashboard's month summary, all computed from
 * reconciliation records saved through the real service. The Gun helper fixes the card, EFT,
 * expense and credit amounts, so each record's difference depends only on the two figures passed
 * in. The last test checks that picking a record on the dashboard switches to the reports page for
 * that day.
 */
using EczaneKasaTakip.Models;
using EczaneKasaTakip.Services;
using EczaneKasaTakip.ViewModels;
using Xunit;

namespace EczaneKasaTakip.Tests;

/// <summary>Aylık ve günlük raporlar, ana sayfa.</summary>
public class RaporTestleri
{
    /// <summary>
    /// The fixed extras sum to 10 + 5 + 2 + 1 = 18 and opening cash is left unset, so the
    /// difference is otomasyon − nakit − 18; 100 and 82 give an even day.
    /// </summary>
    private static GunSonuMutabakat Gun(DateTime tarih, decimal otomasyon, decimal nakit, bool nobetci = false) =>
        new() { Tarih = tarih, OtomasyonTutari = otomasyon, SayilanNakit = nakit, KrediKarti = 10, Eft = 5, Giderler = 2, Veresiye = 1, Nobetci = nobetci };

    [Fact]
    public async Task ArtikYilSubatindaIlkVeSonGunSayilirSonrakiAyinIlkGunuSayilmaz()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var servis = ortam.Al<IMutabakatServisi>();
        // Farklar: 1. gün 18 eksik, 29. gün 0 (denk), 1 Mart hariç.
        await servis.KaydetAsync(Gun(new DateTime(2028, 2, 1), 118, 82));
        // The last day of a leap-year February must fall inside the month.
        await servis.KaydetAsync(Gun(new DateTime(2028, 2, 29), 100, 82));
        // This is the first day of the next month; its 5000 would swamp the totals if the range
        // leaked past the month's end.
        await servis.KaydetAsync(Gun(new DateTime(2028, 3, 1), 5000, 0));

        var r = await ortam.Al<IRaporServisi>().AylikRaporAsync(2028, 2);

        Assert.Equal(new[] { new DateTime(2028, 2, 29), new DateTime(2028, 2, 1) }, r.Gunler.Select(g => g.Tarih));
        // These are the totals of the two February days only: 118 + 100 = 218, 82 + 82 = 164,
        // twice each fixed extra, and 18 + 0 for the difference.
        Assert.Equal((218m, 164m, 20m, 10m, 4m, 2m, 18m),
            (r.ToplamOtomasyon, r.ToplamNakit, r.ToplamKart, r.ToplamEft, r.ToplamGider, r.ToplamVeresiye, r.ToplamFark));
        Assert.Equal((2, 1, 1, 0), (r.GunSayisi, r.DenkGunSayisi, r.EksikGunSayisi, r.FazlaGunSayisi));
    }

    /// <summary>
    /// Without a reconciliation the amounts are zero and Durum is null, yet the day's expense
    /// entries are still listed.
    /// </summary>
    [Fact]
    public async Task MutabakatsizGununRaporuSifirVeMasraflariGosterir()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var gun = new DateTime(2026, 4, 7);
        await ortam.Al<IMasrafServisi>().EkleAsync(new Masraf { Tarih = gun.AddHours(11), Kategori = MasrafKategorisi.Yemek, Tutar = 85 });

        var r = await ortam.Al<IRaporServisi>().GunlukRaporAsync(gun);

        // GiderToplami stays 0 despite the 85 expense, so the report's expense total comes from
        // the reconciliation record, not from the expense list.
        Assert.Equal((false, 0m, 0m, 0m, (MutabakatDurumu?)null, false),
            (r.MutabakatVar, r.OtomasyonTutari, r.GiderToplami, r.KasaFarki, r.Durum, r.Nobetci));
        Assert.Equal(85m, Assert.Single(r.Masraflar).Tutar);
    }

    [Fact]
    public async Task AnaSayfaBuAyinToplamlariniVeEnYeniOnKaydiGosterir()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var ayBasi = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        var servis = ortam.Al<IMutabakatServisi>();
        for (var i = 0; i < 12; i++)
            await servis.KaydetAsync(Gun(ayBasi.AddDays(i), 100, 82));
        // This is the last day of the previous month, and its 999 must not reach this month's
        // totals.
        await servis.KaydetAsync(Gun(ayBasi.AddDays(-1), 999, 0));

        var vm = ortam.Al<DashboardViewModel>();
        await vm.YukleAsync();

        // Twelve days at 100 and 82 give 1200 and 984, plus 12 × 10 for card and a zero
        // difference.
        Assert.Equal((1200m, 984m, 120m, 0m, 12), (vm.Otomasyon, vm.Nakit, vm.Kart, vm.KasaFarki, vm.GunSayisi));
        // Only the ten newest records appear, newest first, at day offsets 11 down to 2 from the
        // month's start.
        Assert.Equal(Enumerable.Range(1, 10).Select(i => ayBasi.AddDays(12 - i)), vm.SonMutabakatlar.Select(m => m.Tarih));
    }

    [Fact]
    public async Task AyinDurumuDenkEsitlikteEksikAksiHaldeFazla()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var ayBasi = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        var servis = ortam.Al<IMutabakatServisi>();
        var vm = ortam.Al<DashboardViewModel>();

        // 100 − 82 − 18 = 0, so the single day is even and the month is Denk.
        await servis.KaydetAsync(Gun(ayBasi, 100, 82));
        await vm.YukleAsync();
        Assert.Equal(MutabakatDurumu.Denk, vm.Durum);

        // This day is 110 − 82 − 18 = 10 short, while the next one is 90 − 82 − 18 = −10 over.
        await servis.KaydetAsync(Gun(ayBasi.AddDays(1), 110, 82));
        await servis.KaydetAsync(Gun(ayBasi.AddDays(2), 90, 82));
        await vm.YukleAsync();
        // The month's total difference is 0 here, yet the expected status is Eksik, so the status
        // is not taken from the total alone.
        Assert.Equal((MutabakatDurumu.Eksik, 1, 1, 1), (vm.Durum, vm.DenkGun, vm.EksikGun, vm.FazlaGun));

        // A second over day makes the over days outnumber the others, and the month becomes Fazla.
        await servis.KaydetAsync(Gun(ayBasi.AddDays(3), 90, 82));
        await vm.YukleAsync();
        Assert.Equal(MutabakatDurumu.Fazla, vm.Durum);
    }

    [Fact]
    public async Task SecilenKayitOGununRaporunuAcar()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var ana = ortam.Al<MainViewModel>();
        // All three are singletons, so these are the same instances the navigation code works
        // with.
        var dashboard = ortam.Al<DashboardViewModel>();
        var raporlar = ortam.Al<RaporlarViewModel>();
        var kayit = Gun(new DateTime(2026, 2, 3), 100, 82);

        // Only the property is set; no command is run.
        dashboard.SeciliMutabakat = kayit;

        Assert.Equal(kayit.Tarih, raporlar.GunlukTarih);
        Assert.Equal(typeof(RaporlarViewModel), ana.SeciliMenu!.GorunumModeliTuru);
        Assert.Same(raporlar, ortam.Al<INavigasyonServisi>().AktifGorunumModeli);
        Assert.Null(dashboard.SeciliMutabakat);
    }
}
