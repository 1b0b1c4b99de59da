/*
 * Exercises application start-up through a TestOrtami per test, from which services are taken with
 * Al<T>. The areas covered are creating and upgrading the database, the device code and license
 * activation, the trial period and the settings file. Several tests also build fresh AyarServisi,
 * LisansServisi or DemoServisi instances by hand and expect them to see what the environment's
 * instances wrote, so both must read the same ayarlar.json under VeritabaniYolu.AnaKlasor. Trial
 * tests set DenemeBaslangic and SonCalisma directly to put the clock checks into a chosen case.
 */
using System.Text.RegularExpressions;
using EczaneKasaTakip.Data;
using EczaneKasaTakip.Models;
using EczaneKasaTakip.Repositories;
using EczaneKasaTakip.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Xunit;

namespace EczaneKasaTakip.Tests;

/// <summary>Açılış: veritabanı hazırlığı, lisans ve deneme kapısı, ayarlar.</summary>
public class BaslangicTestleri
{
    /// <summary>
    /// A midnight date, so it matches a reconciliation keyed by day; expenses are placed at hours
    /// within it.
    /// </summary>
    private static readonly DateTime Gun = new(2026, 3, 10);

    [Fact]
    public async Task BosKlasordeVeritabaniKurulurVeKayitlarOkunur()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var mutabakatlar = ortam.Al<IMutabakatRepository>();
        var masraflar = ortam.Al<IMasrafRepository>();

        await mutabakatlar.EkleAsync(new GunSonuMutabakat { Tarih = Gun, SayilanNakit = 900, AcilisNakdi = 150, DevredenNakit = 200, Aciklama = "ş ğ ı İ" });
        // Stored at 10:00 yet expected back from GunGetirAsync(Gun), so the day lookup must take
        // any time of that day, not only midnight.
        await masraflar.EkleAsync(new Masraf { Tarih = Gun.AddHours(10), Kategori = MasrafKategorisi.Kargo, Tutar = 42.5m });

        var mutabakat = await mutabakatlar.GunGetirAsync(Gun);
        Assert.Equal((900m, 150m, 200m, "ş ğ ı İ"), (mutabakat.SayilanNakit, mutabakat.AcilisNakdi, mutabakat.DevredenNakit, mutabakat.Aciklama));
        var masraf = Assert.Single(await masraflar.GunGetirAsync(Gun));
        Assert.Equal((MasrafKategorisi.Kargo, 42.5m), (masraf.Kategori, masraf.Tutar));
    }

    [Fact]
    public async Task IlkGoctekiVeritabaniKaydiKorunarakYukseltilir()
    {
        // No HazirAsync here: the database is first taken only to the first migration, so the
        // AcilisNakdi and DevredenNakit columns do not exist yet.
        using var ortam = new TestOrtami();
        await using (var ctx = await ortam.Al<IDbContextFactory<UygulamaDbContext>>().CreateDbContextAsync())
        {
            await ctx.GetService<IMigrator>().MigrateAsync("20260601100000_IlkOlusturma");
            // The interpolated values become SQL parameters; the insert names every NOT NULL
            // column of the first schema and leaves Aciklama null.
            await ctx.Database.ExecuteSqlAsync(
                $"INSERT INTO Mutabakatlar (Tarih, SayilanNakit, KrediKarti, Eft, OtomasyonTutari, Giderler, Veresiye, Nobetci, OlusturmaTarihi) VALUES ({Gun}, {500m}, {0m}, {0m}, {800m}, {0m}, {0m}, {true}, {Gun})");
        }

        // Applying the remaining migrations must keep the row and give the added columns 0, as the
        // assertion below checks.
        await ortam.Al<VeritabaniBaslatici>().HazirlaAsync();

        var kayit = await ortam.Al<IMutabakatRepository>().GunGetirAsync(Gun);
        Assert.Equal((500m, 800m, true, 0m, 0m),
            (kayit.SayilanNakit, kayit.OtomasyonTutari, kayit.Nobetci, kayit.AcilisNakdi, kayit.DevredenNakit));
    }

    [Fact]
    public void CihazKoduCrockfordBicimindeVeKararli()
    {
        using var ortam = new TestOrtami();
        var kod = ortam.Al<ILisansServisi>().CihazKodu;

        // Four groups of four characters from the 32 Crockford symbols, which leave out I, L, O
        // and U.
        Assert.Matches(new Regex("^[0-9A-HJKMNP-TV-Z]{4}(-[0-9A-HJKMNP-TV-Z]{4}){3}$"), kod);
        // A second instance over a fresh settings service must give the same code, so the code may
        // not change from one instance to the next.
        Assert.Equal(kod, new LisansServisi(new AyarServisi()).CihazKodu);
    }

    /// <summary>
    /// Each of these inputs must be refused, leave the service unlicensed and not create the
    /// settings file.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("bu bir anahtar değil!")]
    [InlineData("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA==")]
    public void GecersizAnahtarReddedilirVeKaydedilmez(string anahtar)
    {
        using var ortam = new TestOrtami();
        var lisans = ortam.Al<ILisansServisi>();

        Assert.False(lisans.Etkinlestir(anahtar));
        Assert.False(lisans.LisansliMi);
        Assert.False(File.Exists(Path.Combine(VeritabaniYolu.AnaKlasor, "ayarlar.json")));
    }

    [Fact]
    public void DenemeBaslamadanUcGunKalirVeBaslatincaEtkinlesir()
    {
        using var ortam = new TestOrtami();
        var demo = ortam.Al<IDemoServisi>();
        // Before Baslat: not started, the full 3 days shown, neither active nor expired.
        Assert.Equal((false, 3, false, false), (demo.DemoBasladiMi, demo.KalanGun, demo.DemoAktif, demo.SuresiDoldu));

        var once = DateTime.Now;
        demo.Baslat();

        Assert.True(demo.DemoAktif);
        // The end lies 3 days after the start, which is bounded by the times taken just before and
        // just after Baslat.
        Assert.InRange(demo.BitisTarihi!.Value, once.AddDays(3), DateTime.Now.AddDays(3));
        // Başlangıç ayarlara yazıldığı için yeni bir örnek de aynı denemeyi görür.
        Assert.True(new DemoServisi(new AyarServisi()).DemoAktif);
    }

    [Fact]
    public void DortGunOnceBaslayanDenemeninSuresiDolar()
    {
        using var ortam = new TestOrtami();
        var ayar = ortam.Al<IAyarServisi>();
        // Both timestamps are 4 days back, so there is no clock rollback and only the 3-day limit
        // makes the trial expire; KalanGun is expected at 0.
        ayar.DenemeBaslangic = ayar.SonCalisma = DateTime.Now.AddDays(-4);

        var demo = new DemoServisi(ayar);
        Assert.Equal((true, false, 0), (demo.SuresiDoldu, demo.DemoAktif, demo.KalanGun));
    }

    [Fact]
    public void SaatGeriAlinincaDenemeKapanir()
    {
        using var ortam = new TestOrtami();
        var ayar = ortam.Al<IAyarServisi>();
        ayar.DenemeBaslangic = DateTime.Now.AddHours(-1);
        // A last run 13 hours ahead of now reads as a clock set back, so the trial closes although
        // only one hour of it was used.
        ayar.SonCalisma = DateTime.Now.AddHours(13);

        var demo = new DemoServisi(ayar);
        Assert.Equal((true, false, 0), (demo.SuresiDoldu, demo.DemoAktif, demo.KalanGun));
    }

    [Fact]
    public void CalismaKaydiSonCalismayiGeriAlmaz()
    {
        using var ortam = new TestOrtami();
        var ayar = ortam.Al<IAyarServisi>();
        var demo = ortam.Al<IDemoServisi>();
        var ileri = DateTime.Now.AddHours(1);
        // CalismaKaydet must leave a later SonCalisma alone and never move it backwards; an
        // earlier value is moved up to now, as the second half checks.
        ayar.SonCalisma = ileri;

        demo.CalismaKaydet();
        Assert.Equal(ileri, ayar.SonCalisma);

        ayar.SonCalisma = DateTime.Now.AddHours(-1);
        demo.CalismaKaydet();
        // The 5-second window allows for the time between CalismaKaydet and the check.
        Assert.InRange(ayar.SonCalisma!.Value, DateTime.Now.AddSeconds(-5), DateTime.Now);
    }

    [Fact]
    public void AyarlarYeniOrnektenOkunurBozukDosyaVarsayilanVerir()
    {
        using var ortam = new TestOrtami();
        var ayar = ortam.Al<IAyarServisi>();
        ayar.EczaneAdi = "Şifa";
        ayar.EczaciAdi = "Ayşe İnce";
        ayar.Kuruldu = true;
        ayar.DenemeBaslangic = Gun;
        // Kaydet writes the file; the new AyarServisi below must read it back with the Turkish
        // letters intact.
        ayar.Kaydet();

        var okunan = new AyarServisi();
        Assert.Equal(("Şifa", "Ayşe İnce", true, (DateTime?)Gun), (okunan.EczaneAdi, okunan.EczaciAdi, okunan.Kuruldu, okunan.DenemeBaslangic));

        File.WriteAllText(Path.Combine(VeritabaniYolu.AnaKlasor, "ayarlar.json"), "{ bozuk");
        var bozuk = new AyarServisi();
        // Unreadable JSON must give defaults rather than an exception: an empty name, not
        // installed and no trial start.
        Assert.Equal((string.Empty, false, (DateTime?)null), (bozuk.EczaneAdi, bozuk.Kuruldu, bozuk.DenemeBaslangic));
    }
}
