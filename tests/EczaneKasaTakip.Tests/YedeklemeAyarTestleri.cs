/*
 * Covers backup, restore and settings persistence. Say checks backups by opening the produced file
 * directly, apart from the app's services, while restores are checked afterwards through the
 * repository. One test skips HazirAsync on purpose so that no database exists.
 */
using EczaneKasaTakip.Common;
using EczaneKasaTakip.Data;
using EczaneKasaTakip.Models;
using EczaneKasaTakip.Repositories;
using EczaneKasaTakip.Services;
using EczaneKasaTakip.ViewModels;
using Microsoft.Data.Sqlite;
using Xunit;

namespace EczaneKasaTakip.Tests;

/// <summary>Yedekleme, geri yükleme ve ayarlar sayfası.</summary>
public class YedeklemeAyarTestleri
{
    /// <summary>
    /// Counts reconciliation rows in a SQLite file; ReadOnly keeps the check from changing the
    /// file, and Pooling=False releases the handle as soon as the connection is disposed.
    /// </summary>
    private static long Say(string dosya)
    {
        using var baglanti = new SqliteConnection($"Data Source={dosya};Mode=ReadOnly;Pooling=False");
        baglanti.Open();
        using var komut = baglanti.CreateCommand();
        komut.CommandText = "SELECT COUNT(*) FROM Mutabakatlar";
        // SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long.
        return (long)komut.ExecuteScalar()!;
    }

    [Fact]
    public async Task YedekWalIcerigiyleAlinirVeGeriYuklenir()
    {
        using var ortam = await new TestOrtami().HazirAsync();
        var servis = ortam.Al<IMutabakatServisi>();
        await servis.KaydetAsync(new GunSonuMutabakat { Tarih = new DateTime(2026, 1, 5), SayilanNakit = 10 });
        await servis.KaydetAsync(new GunSonuMutabakat { Tarih = new DateTime(2026, 1, 6), SayilanNakit = 20 });
        // Kayıtlar henüz ana dosyaya değil, WAL dosyasına yazılmış durumda.
        Assert.True(new FileInfo(VeritabaniYolu.VeritabaniDosyasi + "-wal").Length > 0);
        // The test does not create the yedek subfolder, so the backup itself must cope with a
        // missing directory.
        var yedek = Path.Combine(ortam.Klasor, "yedek", "eczane-yedek.db");

        await ortam.Al<IYedeklemeServisi>().YedekAlAsync(yedek);
        // Both rows are present even though they sat in the WAL file, so the backup carries data
        // not yet checkpointed.
        Assert.Equal(2, Say(yedek));

        // Saved after the backup, so the restore must drop it.
        await servis.KaydetAsync(new GunSonuMutabakat { Tarih = new DateTime(2026, 1, 7), SayilanNakit = 30 });
        await ortam.Al<IYedeklemeServisi>().GeriYukleAsync(yedek);

        var kayitlar = await ortam.Al<IMutabakatRepository>().TumunuGetirAsync();
        // Sorted because the repository's order is not what this test checks.
        Assert.Equal(new[] { 10m, 20m }, kayitlar.Select(k => k.SayilanNakit).Order());
    }

    [Fact]
    public async Task EksikVeritabaniVeEksikYedekIsKuraliHatasiVerir()
    {
        // HazirAsync is skipped, so no database file exists.
        using var ortam = new TestOrtami();
        var yedekleme = ortam.Al<IYedeklemeServisi>();

        await Assert.ThrowsAsync<IsKuraliHatasi>(() => yedekleme.YedekAlAsync(Path.Combine(ortam.Klasor, "yedek.db")));
        // Restoring from a file that does not exist is refused the same way.
        await Assert.ThrowsAsync<IsKuraliHatasi>(() => yedekleme.GeriYukleAsync(Path.Combine(ortam.Klasor, "yok.db")));
    }

    [Fact]
    public void BilgilerKirpilarakKaydedilir()
    {
        using var ortam = new TestOrtami();
        var vm = ortam.Al<AyarlarViewModel>();
        vm.EczaneAdi = "  Merkez Eczanesi ";
        // The leading tab and the trailing spaces must be trimmed.
        vm.EczaciAdi = "\tZeynep Işık  ";

        vm.BilgileriKaydetCommand.Execute(null);

        // A separate AyarServisi reads the stored values, showing they were persisted rather than
        // only held by the view model.
        var okunan = new AyarServisi();
        Assert.Equal(("Merkez Eczanesi", "Zeynep Işık"), (okunan.EczaneAdi, okunan.EczaciAdi));
    }
}
