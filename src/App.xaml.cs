/*
 * Starts the program: it sets the Turkish culture, installs handlers that report unhandled
 * exceptions, builds the dependency injection container and prepares the database. It then passes
 * through a license or trial gate and a first-setup dialog before it shows the main window.
 * Explicit shutdown mode is held during those dialogs, so closing one does not end the process by
 * itself. Only after the main window is assigned does closing it end the program. A database
 * failure or a cancelled dialog ends the process with exit code -1, and the container is disposed
 * on exit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using EczaneKasaTakip.Data;
using EczaneKasaTakip.Repositories;
using EczaneKasaTakip.Services;
using EczaneKasaTakip.ViewModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace EczaneKasaTakip;

/// <summary>
/// Eczane Kasa Takip Sistemi'nin giriş noktası.
/// Hizmet kaydı, veritabanı hazırlığı ve ilk kurulum burada yapılır.
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Null until OnStartup builds the container, which is why OnExit disposes it with a null
    /// check.
    /// </summary>
    private ServiceProvider? _saglayici;

    /// <summary>
    /// Async void is needed because the WPF override returns void, so exceptions thrown after the
    /// await go to DispatcherUnhandledException. base.OnStartup runs only at the very end, after
    /// all dialogs.
    /// </summary>
    protected override async void OnStartup(StartupEventArgs e)
    {
        // Runs once only, because a second OverrideMetadata call for the same type throws.
        KulturAyarla();

        // Program açılırken bir sorun olursa sessizce kapanmak yerine hatayı gösteririz.
        // Hızlı/asenkron hatalar (ör. async void olay işleyicilerinden gelenler) da yakalanır.
        ShutdownMode = ShutdownMode.OnExplicitShutdown;
        DispatcherUnhandledException += (_, args) =>
        {
            try
            {
                // The full exception text, with its stack trace, goes to a desktop file. A failed
                // write is swallowed so the message box still appears.
                File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "_ekts_hata.txt"), args.Exception.ToString());
            }
            catch
            {
            }
            MessageBox.Show("Beklenmeyen bir hata oluştu:\n\n" + args.Exception.Message, "Eczane Kasa Takip Sistemi", MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking the exception handled keeps the program running after the message. A start
            // that failed before the main window, with no dialog left open, would stay alive with
            // no window in explicit shutdown mode, so it ends here.
            args.Handled = true;
            if (ShutdownMode == ShutdownMode.OnExplicitShutdown && !Windows.Cast<Window>().Any(p => p.IsVisible))
                Shutdown(-1);
        };
        TaskScheduler.UnobservedTaskException += (_, args) =>
        {
            // The event is raised on the finalizer thread, so the message box is marshalled to the
            // UI thread. GetBaseException unwraps the AggregateException to its innermost cause.
            args.SetObserved();
            Dispatcher.Invoke(() => MessageBox.Show("Beklenmeyen bir hata oluştu:\n\n" + args.Exception.GetBaseException().Message, "Eczane Kasa Takip Sistemi", MessageBoxButton.OK, MessageBoxImage.Error));
        };

        var hizmetler = new ServiceCollection();
        HizmetleriKaydet(hizmetler);
        // Everything except the two dialog windows is a singleton, so each resolve below returns
        // one shared instance for the life of the process.
        _saglayici = hizmetler.BuildServiceProvider();

        // Veritabanını hazırla.
        try
        {
            var baslatici = _saglayici.GetRequiredService<VeritabaniBaslatici>();
            // Awaited before the license, trial and settings services are resolved.
            await baslatici.HazirlaAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show("Veritabanı başlatılırken bir hata oluştu:\n" + ex.Message,
                "Eczane Kasa Takip Sistemi", MessageBoxButton.OK, MessageBoxImage.Error);
            // Explicit shutdown mode is still active here, so only Shutdown ends the process.
            Shutdown(-1);
            return;
        }

        // With a license, both the trial and the license window are skipped. Without one, an
        // active trial records this run and continues. Otherwise the license window must return
        // true.
        var lisans = _saglayici.GetRequiredService<ILisansServisi>();
        if (!lisans.LisansliMi)
        {
            var demo = _saglayici.GetRequiredService<IDemoServisi>();
            if (demo.DemoAktif)
            {
                // Deneme süresi devam ediyor: program açılmasını engellemeden deneme gününü işaretle.
                demo.CalismaKaydet();
            }
            else
            {
                var lisansPenceresi = _saglayici.GetRequiredService<LisansPenceresi>();
                if (lisansPenceresi.ShowDialog() != true)
                {
                    Shutdown(-1);
                    return;
                }
                // Deneme yeni başlatıldıysa bu açılış da deneme günü olarak işaretlenir.
                if (demo.DemoAktif)
                {
                    demo.CalismaKaydet();
                }
            }
        }

        var ayarlar = _saglayici.GetRequiredService<IAyarServisi>();
        // Kuruldu is set by the setup window, so this dialog appears on each start until setup is
        // completed once.
        if (!ayarlar.Kuruldu)
        {
            var ilkKurulum = _saglayici.GetRequiredService<IlkKurulumPenceresi>();
            if (ilkKurulum.ShowDialog() != true)
            {
                // Eczane bilgileri girilmeden devam edilemez.
                Shutdown(-1);
                return;
            }
        }

        var anaPencere = _saglayici.GetRequiredService<MainWindow>();
        // MainWindow is assigned before the mode switch, so closing this window then ends the
        // process.
        MainWindow = anaPencere;
        ShutdownMode = ShutdownMode.OnMainWindowClose;
        anaPencere.Show();

        base.OnStartup(e);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Disposing the provider disposes the IDisposable singletons it created.
        _saglayici?.Dispose();
        base.OnExit(e);
    }

    /// <summary>
    /// Tüm uygulama genelinde Türkçe kültür (para birimi, tarih, sayı biçimleri) kullanılır.
    /// </summary>
    private static void KulturAyarla()
    {
        // The DefaultThread properties cover threads created later, and the current thread is set
        // directly. The Language override makes WPF bindings format with tr-TR instead of en-US.
        var kultur = new CultureInfo("tr-TR");
        CultureInfo.DefaultThreadCurrentCulture = kultur;
        CultureInfo.DefaultThreadCurrentUICulture = kultur;
        Thread.CurrentThread.CurrentCulture = kultur;
        Thread.CurrentThread.CurrentUICulture = kultur;
        FrameworkElement.LanguageProperty.OverrideMetadata(
            typeof(FrameworkElement),
            new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(kultur.IetfLanguageTag)));
    }

    /// <summary>
    /// Dialog windows are transient because a closed Window cannot be shown again, so each resolve
    /// needs a new instance.
    /// </summary>
    private static void HizmetleriKaydet(IServiceCollection h)
    {
        // Veritabanı bağlamları bu kayıttan oluşturulur.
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
        h.AddSingleton<IDialogServisi, DialogServisi>();
        h.AddSingleton<IMailServisi, MailServisi>();
        h.AddSingleton<IAyarServisi, AyarServisi>();
        h.AddSingleton<ILisansServisi, LisansServisi>();
        h.AddSingleton<IDemoServisi, DemoServisi>();
        h.AddSingleton<ISurumServisi, SurumServisi>();
        h.AddSingleton<INavigasyonServisi, NavigasyonServisi>();

        h.AddSingleton<MainViewModel>();
        h.AddSingleton<DashboardViewModel>();
        h.AddSingleton<MutabakatViewModel>();
        h.AddSingleton<MasrafViewModel>();
        h.AddSingleton<RaporlarViewModel>();
        h.AddSingleton<YedeklemeViewModel>();
        h.AddSingleton<AyarlarViewModel>();

        h.AddSingleton<MainWindow>();
        h.AddTransient<IlkKurulumPenceresi>();
        h.AddTransient<LisansPenceresi>();
    }
}
