/*
 * Builds an isolated app environment for each test. It creates a fresh temp folder, sets it as
 * XDG_DATA_HOME, and registers a service container like the app's, with the dialog service swapped
 * for a recorder. Callers construct it, usually await HazirAsync to create the database, and
 * resolve services with Al. Disposing it releases the database file, clears the variable and
 * deletes the folder.
 */
using EczaneKasaTakip.Data;
using EczaneKasaTakip.Repositories;
using EczaneKasaTakip.Services;
using EczaneKasaTakip.ViewModels;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// Testler aynı ortam değişkenini (veri klasörü) paylaştığından sırayla çalışır.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EczaneKasaTakip.Tests;

/// <summary>
/// Her test için boş bir veri klasörü (VeritabaniYolu, Linux'ta XDG_DATA_HOME altını kullanır) ve
/// App.HizmetleriKaydet'teki gibi birleştirilmiş hizmetler. Yalnız iletişim kutuları, ekrana
/// çıkmadan kaydedilir.
/// </summary>
public sealed class TestOrtami : IDisposable
{
    /// <summary>
    /// A GUID in N format, 32 hex digits without hyphens, keeps each test's folder unique.
    /// </summary>
    public string Klasor { get; } = Path.Combine(Path.GetTempPath(), "ekts-test-" + Guid.NewGuid().ToString("N"));
    public KayitDialog Dialog { get; } = new();
    public ServiceProvider Saglayici { get; }

    public TestOrtami()
    {
        Directory.CreateDirectory(Klasor);
        // Set before the container is built, because the database path, and with it the connection
        // string used below, is derived from this variable.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Klasor);

        var h = new ServiceCollection();
        h.AddDbContextFactory<UygulamaDbContext>(
            secenekler => secenekler.UseSqlite(VeritabaniYolu.BaglantiCumlesi),
            ServiceLifetime.Singleton);
        h.AddSingleton<VeritabaniBaslatici>();
        h.AddSingleton<IMasrafRepository, MasrafRepository>();
        h.AddSingleton<IMutabakatRepository, MutabakatRepository>();
        h.AddSingleton<IMasrafServisi, MasrafServisi>();
        h.AddSingleton<IMutabakatServisi, MutabakatServisi>();
        h.AddSingleton<IRaporServisi, RaporServisi>();
        h.AddSingleton<IPdfRaporServisi, PdfRaporServisi>();
        h.AddSingleton<IPaylasimServisi, PaylasimServisi>();
        h.AddSingleton<IYedeklemeServisi, YedeklemeServisi>();
        // The recorder built above is registered, so tests can read its messages through Dialog.
        h.AddSingleton<IDialogServisi>(Dialog);
        h.AddSingleton<IMailServisi, MailServisi>();
        h.AddSingleton<IAyarServisi, AyarServisi>();
        h.AddSingleton<ILisansServisi, LisansServisi>();
        h.AddSingleton<IDemoServisi, DemoServisi>();
        h.AddSingleton<ISurumServisi, SurumServisi>();
        h.AddSingleton<INavigasyonServisi, NavigasyonServisi>();
        // View models are singletons too, so Al returns the same instance every time; the
        // navigation test relies on this.
        h.AddSingleton<MainViewModel>();
        h.AddSingleton<DashboardViewModel>();
        h.AddSingleton<MutabakatViewModel>();
        h.AddSingleton<MasrafViewModel>();
        h.AddSingleton<RaporlarViewModel>();
        h.AddSingleton<YedeklemeViewModel>();
        h.AddSingleton<AyarlarViewModel>();
        Saglayici = h.BuildServiceProvider();
    }

    /// <summary>
    /// Throws if T was not registered rather than returning null.
    /// </summary>
    public T Al<T>() where T : notnull => Saglayici.GetRequiredService<T>();

    /// <summary>Veritabanını App.OnStartup'taki gibi hazırlar.</summary>
    public async Task<TestOrtami> HazirAsync()
    {
        // Returning this lets a test chain the database setup onto construction.
        await Al<VeritabaniBaslatici>().HazirlaAsync();
        return this;
    }

    public void Dispose()
    {
        // Disposing the provider first and then clearing SQLite's connection pools releases open
        // handles on the database file, so the folder can be deleted.
        Saglayici.Dispose();
        SqliteConnection.ClearAllPools();
        // Removed so that the next test does not inherit this folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        // A failed delete only leaves a temp folder behind and does not fail the test.
        try { Directory.Delete(Klasor, true); } catch (IOException) { }
    }
}

/// <summary>Mesajları toplar; her onay sorusuna evet der.</summary>
public sealed class KayitDialog : IDialogServisi
{
    /// <summary>
    /// Holds warnings in the order they were raised; tests compare the whole list.
    /// </summary>
    public List<string> Uyarilar { get; } = new();
    public List<string> Hatalar { get; } = new();

    public void Bilgi(string mesaj, string baslik = "Bilgi") { }
    public void Uyari(string mesaj, string baslik = "Uyarı") => Uyarilar.Add(mesaj);
    public void Hata(string mesaj, string baslik = "Hata") => Hatalar.Add(mesaj);
    /// <summary>
    /// Every confirmation is accepted, so actions that ask first go ahead.
    /// </summary>
    public bool Onayla(string mesaj, string baslik = "Onay") => true;
}
