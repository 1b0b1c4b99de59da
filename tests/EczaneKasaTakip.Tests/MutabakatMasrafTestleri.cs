/*
 * Drives the daily cash reconciliation and expense screens end to end against a real SQLite file
 * that TestOrtami creates for each test. Each test first seeds data through the services, then
 * loads a view model and runs its commands. It then reads the repositories or the collected dialog
 * warnings to check what was stored and what the user was told. BekletenMutabakatServisi wraps the
 * real reconciliation service so that one test can hold a load open while the selected day
 * changes.
 */
using EczaneKasaTakip.Common;
using EczaneKasaTakip.Models;
using EczaneKasaTakip.Repositories;
using EczaneKasaTakip.Services;
using EczaneKasaTakip.ViewModels;
using Xunit;

namespace EczaneKasaTakip.Tests;

/// <summary>Gün sonu mutabakatı ve masraf ekranlarının işleri.</summary>
public class MutabakatMasrafTestleri
{
    /// <summary>
    /// Read once when the class is first used, so every test here works against the same calendar
    /// day even if time passes during the run.
    /// </summary>
    private static readonly DateTime Bugun = DateTime.Today;

    /// <summary>
    /// With no record for today, the draft takes its opening cash from the carry-over of the latest
    /// earlier record and its expenses from today's entries only.
    /// </summary>
    [Fact]
    public async Task TaslakOncekiKaydinDevrindenVeGununMasraflarindanDolar()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var servis = ortam.Al<IMutabakatServisi>();
        var masraf = ortam.Al<IMasrafServisi>();
        // This is the older record, so its carry-over of 999 must lose to the newer one below.
        await servis.KaydetAsync(new GunSonuMutabakat { Tarih = Bugun.AddDays(-5), SayilanNakit = 2000, DevredenNakit = 999 });
        // This is the latest record before today, so the expected opening cash is its carry-over
        // of 300, not its counted 800.
        await servis.KaydetAsync(new GunSonuMutabakat { Tarih = Bugun.AddDays(-3), SayilanNakit = 800, DevredenNakit = 300 });
        await masraf.EkleAsync(new Masraf { Tarih = Bugun.AddHours(9), Tutar = 40 });
        await masraf.EkleAsync(new Masraf { Tarih = Bugun.AddHours(18), Tutar = 60.5m });
        // Exactly next midnight, so it belongs to tomorrow and stays out of today's total.
        await masraf.EkleAsync(new Masraf { Tarih = Bugun.AddDays(1), Tutar = 1000 });

        var vm = ortam.Al<MutabakatViewModel>();
        await vm.YukleAsync();

        // Expenses trace as 40 + 60.5 = 100.5; KayitVar is false because nothing is saved for
        // today yet.
        Assert.Equal((false, 300m, 100.5m), (vm.KayitVar, vm.AcilisNakdi, vm.Giderler));
    }

    /// <summary>
    /// A second save on the same day, even at a different time of day, must overwrite the first row
    /// rather than add another.
    /// </summary>
    [Fact]
    public async Task KaydetmeEklerAyniGunTekrarKaydetmeGunceller()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var vm = ortam.Al<MutabakatViewModel>();
        await vm.YukleAsync();
        vm.OtomasyonTutari = 1000;
        vm.SayilanNakit = 600;
        await vm.KaydetCommand.ExecuteAsync(null);
        Assert.True(vm.KayitVar);
        var ilk = Assert.Single(await ortam.Al<IMutabakatRepository>().TumunuGetirAsync());

        // The time is 14:30 on the same day; Tarih is expected back as midnight, with the Id and
        // creation time kept from the first save.
        await ortam.Al<IMutabakatServisi>().KaydetAsync(
            new GunSonuMutabakat { Tarih = Bugun.AddHours(14.5), OtomasyonTutari = 1200, SayilanNakit = 700 });

        var son = Assert.Single(await ortam.Al<IMutabakatRepository>().TumunuGetirAsync());
        Assert.Equal((ilk.Id, Bugun, 1200m, 700m, ilk.OlusturmaTarihi),
            (son.Id, son.Tarih, son.OtomasyonTutari, son.SayilanNakit, son.OlusturmaTarihi));
    }

    /// <summary>
    /// Each rejected save raises its own warning and writes nothing.
    /// </summary>
    [Fact]
    public async Task NegatifTutarVeFazlaDevirUyariylaReddedilir()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var vm = ortam.Al<MutabakatViewModel>();
        await vm.YukleAsync();

        vm.Eft = -1;
        await vm.KaydetCommand.ExecuteAsync(null);
        // Reset so the second save fails only on the carry-over rule: 150 left for tomorrow
        // exceeds the 100 counted.
        vm.Eft = 0;
        vm.SayilanNakit = 100;
        vm.DevredenNakit = 150;
        await vm.KaydetCommand.ExecuteAsync(null);

        // Order matters: the negative-amount message comes from the first save and the carry-over
        // message from the second.
        Assert.Equal(new[] { "Tutarlar negatif olamaz.", "Ertesi güne bırakılan nakit, sayılan nakitten fazla olamaz." },
            ortam.Dialog.Uyarilar);
        Assert.False(vm.KayitVar);
        Assert.Empty(await ortam.Al<IMutabakatRepository>().TumunuGetirAsync());
    }

    [Fact]
    public async Task SilmeGununKaydiniKaldirir()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var vm = ortam.Al<MutabakatViewModel>();
        await vm.YukleAsync();
        vm.SayilanNakit = 100;
        await vm.KaydetCommand.ExecuteAsync(null);

        await vm.SilCommand.ExecuteAsync(null);

        Assert.False(vm.KayitVar);
        Assert.Empty(await ortam.Al<IMutabakatRepository>().TumunuGetirAsync());
    }

    /// <summary>
    /// Changing the day while a load is still pending must leave the screen showing the newly
    /// chosen day's data.
    /// </summary>
    [Fact]
    public async Task YuklenirkenSecilenGununVerisiGelir()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var asil = ortam.Al<IMutabakatServisi>();
        await asil.KaydetAsync(new GunSonuMutabakat { Tarih = Bugun.AddDays(-1), SayilanNakit = 500 });
        var servis = new BekletenMutabakatServisi(asil);
        // Built by hand rather than from the container so it uses the gated service; it shares the
        // environment's dialog recorder.
        var vm = new MutabakatViewModel(servis, ortam.Dialog);

        // Not awaited yet, so the load stays parked at the gate inside GunHazirlaAsync.
        var yukleme = vm.YukleAsync();
        vm.Tarih = Bugun.AddDays(-1);
        // Releases the paused load only after the day has already been changed.
        servis.Kapi.SetResult();
        await yukleme;

        // Tarih keeps the changed day and the fields hold that day's record: KayitVar is true and
        // counted cash is 500.
        Assert.Equal((Bugun.AddDays(-1), true, 500m), (vm.Tarih, vm.KayitVar, vm.SayilanNakit));
    }

    /// <summary>Günü, test kapıyı açana dek hazırlamaz; gerisi gerçek servise gider.</summary>
    private sealed class BekletenMutabakatServisi(IMutabakatServisi asil) : IMutabakatServisi
    {
        /// <summary>
        /// Single-use gate: once the test sets it, all pending and later GunHazirlaAsync calls
        /// continue.
        /// </summary>
        public TaskCompletionSource Kapi { get; } = new();
        /// <summary>
        /// Only day preparation waits on the gate; every other member below forwards straight to
        /// the real service.
        /// </summary>
        public async Task<GunSonuMutabakat> GunHazirlaAsync(DateTime gun) { await Kapi.Task; return await asil.GunHazirlaAsync(gun); }
        public Task<GunSonuMutabakat> GunGetirAsync(DateTime gun) => asil.GunGetirAsync(gun);
        public Task<decimal> GunlukGiderToplamiAsync(DateTime gun) => asil.GunlukGiderToplamiAsync(gun);
        public Task<GunSonuMutabakat> KaydetAsync(GunSonuMutabakat m) => asil.KaydetAsync(m);
        public Task SilAsync(DateTime gun) => asil.SilAsync(gun);
        public Task<IReadOnlyList<GunSonuMutabakat>> SonKayitlarAsync(int adet) => asil.SonKayitlarAsync(adet);
        public Task<IReadOnlyList<GunSonuMutabakat>> AralikGetirAsync(DateTime bas, DateTime son) => asil.AralikGetirAsync(bas, son);
    }

    /// <summary>Fark = Otomasyon − (Sayılan − Açılış) − Kart − EFT − Gider − Veresiye.</summary>
    [Theory]
    [InlineData(0, MutabakatDurumu.Denk)]
    [InlineData(0.004, MutabakatDurumu.Denk)]
    [InlineData(-0.004, MutabakatDurumu.Denk)]
    [InlineData(0.005, MutabakatDurumu.Eksik)]
    [InlineData(-0.005, MutabakatDurumu.Fazla)]
    public void KasaFarkiVeDurumModeldeVeEkrandaAyni(double fark, MutabakatDurumu durum)
    {
        // The base amounts trace to zero: 900 − (600 − 100) − 300 − 50 − 20 − 30 = 0, so the
        // theory's fark is exactly the expected KasaFarki.
        var m = new GunSonuMutabakat
        {
            OtomasyonTutari = 900 + (decimal)fark, SayilanNakit = 600, AcilisNakdi = 100,
            KrediKarti = 300, Eft = 50, Giderler = 20, Veresiye = 30
        };
        // A null service is passed because only the calculated properties are read; the test
        // relies on construction and these setters not touching it.
        var vm = new MutabakatViewModel(null!, new KayitDialog())
        {
            OtomasyonTutari = m.OtomasyonTutari, SayilanNakit = m.SayilanNakit, AcilisNakdi = m.AcilisNakdi,
            KrediKarti = m.KrediKarti, Eft = m.Eft, Giderler = m.Giderler, Veresiye = m.Veresiye
        };

        // Magnitudes up to 0.004 count as Denk; from 0.005 upward, a positive difference is Eksik
        // and a negative one is Fazla.
        Assert.Equal(((decimal)fark, durum), (m.KasaFarki, m.Durum));
        Assert.Equal(((decimal)fark, durum), (vm.KasaFarki, vm.Durum));
    }

    /// <summary>
    /// Zero and negative amounts are refused both by the service, which throws, and by the screen,
    /// which warns instead.
    /// </summary>
    [Fact]
    public async Task SifirVeNegatifMasrafReddedilir()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        // The service throws directly and raises no warning, which is why exactly one warning is
        // expected below.
        await Assert.ThrowsAsync<IsKuraliHatasi>(() => ortam.Al<IMasrafServisi>().EkleAsync(new Masraf { Tarih = Bugun, Tutar = 0 }));

        var vm = ortam.Al<MasrafViewModel>();
        await vm.YukleAsync();
        vm.GirisTutar = -5;
        await vm.KaydetCommand.ExecuteAsync(null);

        Assert.Equal("Masraf tutarı sıfırdan büyük olmalıdır.", Assert.Single(ortam.Dialog.Uyarilar));
        Assert.Empty(await ortam.Al<IMasrafRepository>().TumunuGetirAsync());
    }

    /// <summary>
    /// A day's list covers midnight up to, but not including, the next midnight, whatever time of
    /// day is passed in.
    /// </summary>
    [Fact]
    public async Task GununListesiGeceYarisindanErtesiGeceYarisinaKadardir()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var servis = ortam.Al<IMasrafServisi>();
        var gun = new DateTime(2026, 5, 20);
        // This is 23:59:59 of the previous day, one second before the window opens.
        await servis.EkleAsync(new Masraf { Tarih = gun.AddDays(-1).AddSeconds(86399), Tutar = 1 });
        await servis.EkleAsync(new Masraf { Tarih = gun, Tutar = 10 });
        // This is 23:59:59, the last second still inside the day.
        await servis.EkleAsync(new Masraf { Tarih = gun.AddSeconds(86399), Tutar = 20.25m });
        await servis.EkleAsync(new Masraf { Tarih = gun.AddDays(1), Tutar = 300 });

        // A 15:00 argument still selects the whole day.
        var liste = await servis.GunGetirAsync(gun.AddHours(15));

        // Entries come newest first, so the 23:59:59 entry precedes the midnight one; the total is
        // 10 + 20.25.
        Assert.Equal(new[] { 20.25m, 10m }, liste.Select(m => m.Tutar));
        Assert.Equal(30.25m, await servis.GunlukToplamAsync(gun));
    }

    /// <summary>
    /// Selecting a row loads it into the input fields and turns saving into an update of that same
    /// row.
    /// </summary>
    [Fact]
    public async Task SecilenMasrafDegistirilipKaydedilinceAyniSatirGuncellenir()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        await ortam.Al<IMasrafServisi>().EkleAsync(new Masraf { Tarih = Bugun, Kategori = MasrafKategorisi.Su, Tutar = 50 });
        var vm = ortam.Al<MasrafViewModel>();
        await vm.YukleAsync();

        vm.SeciliKayit = vm.Kayitlar.Single();
        Assert.Equal(("Güncelle", 50m, MasrafKategorisi.Su), (vm.KaydetEtiketi, vm.GirisTutar, vm.GirisKategori));
        vm.GirisTutar = 75;
        vm.GirisKategori = MasrafKategorisi.Elektrik;
        await vm.KaydetCommand.ExecuteAsync(null);

        var kayit = Assert.Single(await ortam.Al<IMasrafRepository>().TumunuGetirAsync());
        Assert.Equal((75m, MasrafKategorisi.Elektrik), (kayit.Tutar, kayit.Kategori));
        // After the update the form returns to add mode, and the daily total reflects the new 75.
        Assert.Equal(("Ekle", 75m), (vm.KaydetEtiketi, vm.GunlukToplam));
    }

    [Fact]
    public async Task SatirdanSilinenMasrafKalkar()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        await ortam.Al<IMasrafServisi>().EkleAsync(new Masraf { Tarih = Bugun, Tutar = 50 });
        var vm = ortam.Al<MasrafViewModel>();
        await vm.YukleAsync();

        // Delete takes the row itself as the command parameter and removes it from both the list
        // and the database.
        await vm.SilCommand.ExecuteAsync(vm.Kayitlar.Single());

        Assert.Empty(vm.Kayitlar);
        Assert.Empty(await ortam.Al<IMasrafRepository>().TumunuGetirAsync());
    }
}
