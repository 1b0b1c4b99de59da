/*
 * Runs the main window's shell: the left menu, the title, the about panel texts, the demo notice
 * and the update notice. The constructor fills the menu with six entries, each holding a label, an
 * icon and the view model type to show. Selecting an entry, either directly or through MenuSec,
 * reaches OnSeciliMenuChanged, which asks the navigation service to switch pages and rewrites the
 * title. Baslat must be called after construction to select the first entry and start a background
 * version check. The link commands hand addresses to the operating system's default handler.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneKasaTakip.Services;
using MaterialDesignThemes.Wpf;

namespace EczaneKasaTakip.ViewModels;

/// <summary>
/// Ana pencerenin sol menüsünü ve içerik alanını yöneten kabuk görünüm modeli.
/// </summary>
public partial class MainViewModel : ObservableObject
{
    /// <summary>
    /// Shared title prefix: it is the initial Baslik value and the first part of every title built
    /// in OnSeciliMenuChanged.
    /// </summary>
    public const string UygulamaAdi = "Eczane Kasa Takip Sistemi";

    // -----------------------------------------------------------------
    // Kodda saklanan bağlantılar:
    //   SiteUrl          — Satın Al / Web Sitesi / güncelleme indirme
    //   InstagramUrl     — Instagram
    // -----------------------------------------------------------------
    private const string SiteUrl = "https://www.pharmacy-ledger.example";
    private const string InstagramUrl = "https://instagram.com/pharmacyledger";

    /// <summary>
    /// All four services are supplied once through the constructor and never replaced.
    /// </summary>
    private readonly INavigasyonServisi _navigasyon;
    private readonly IMailServisi _mail;
    private readonly IDemoServisi _demo;
    private readonly ISurumServisi _surum;

    /// <summary>Sayfa içi gezinme (bkz. <see cref="INavigasyonServisi"/>).</summary>
    public INavigasyonServisi Navigasyon => _navigasyon;

    // -----------------------------------------------------------------
    // Hakkımızda / Destek / Lisans paneli
    // -----------------------------------------------------------------
    public string Telif => "© 2026 Eczane Kasa Takip Sistemleri";
    public string Gelistirici => "Geliştirici: Ecz.Tkn Deniz Kaya";
    public string Eposta => "info@pharmacy-ledger.example";
    public string WebSitesi => "www.pharmacy-ledger.example";
    public string InstagramAdi => "@pharmacyledger";
    public string TakipMesaji => "Güncellemeler için web sitemizi ve sosyal medyamızı takip edin.";
    public string DestekEtiketi => "Destek: " + Eposta;

    /// <summary>Demo sürümü açıkken deneme mesajını gösterir.</summary>
    public bool DemoModuMu => _demo.DemoAktif;
    /// <summary>
    /// Computed on every read from the demo service, so with KalanGun = 5 it reads "DENEME SÜRÜMÜ —
    /// 5 gün kaldı. …".
    /// </summary>
    public string DemoMesaji =>
        "DENEME SÜRÜMÜ — " + _demo.KalanGun + " gün kaldı. Tüm özellikler açık; " +
        "satın alarak kalıcı kullanabilirsiniz.";

    /// <summary>
    /// Order matters: Baslat selects index 0, so the first entry added becomes the start page.
    /// </summary>
    public ObservableCollection<MenuOgesi> MenuOgeleri { get; } = new();

    /// <summary>
    /// Assigning this property runs OnSeciliMenuChanged, which is what actually changes the page.
    /// </summary>
    [ObservableProperty]
    private MenuOgesi? _seciliMenu;

    [ObservableProperty]
    private string _baslik = UygulamaAdi;

    [ObservableProperty]
    private bool _yeniSurumVar;

    [ObservableProperty]
    private string _guncellemeMesaji = string.Empty;

    /// <summary>
    /// Stays null until SurumKontrolAsync finds a newer version; GuncellemeyiIndir then falls back
    /// to SiteUrl.
    /// </summary>
    private string? _indirmeUrl;

    public MainViewModel(
        INavigasyonServisi navigasyon,
        IMailServisi mail,
        IDemoServisi demo,
        ISurumServisi surum)
    {
        _navigasyon = navigasyon;
        _mail = mail;
        _demo = demo;
        _surum = surum;
        MenuOgeleri.Add(new MenuOgesi("Ana Sayfa", PackIconKind.ViewDashboard, typeof(DashboardViewModel)));
        MenuOgeleri.Add(new MenuOgesi("Gün Sonu Mutabakatı", PackIconKind.Calculator, typeof(MutabakatViewModel)));
        MenuOgeleri.Add(new MenuOgesi("Masraflar", PackIconKind.Wallet, typeof(MasrafViewModel)));
        MenuOgeleri.Add(new MenuOgesi("Raporlar", PackIconKind.ChartBar, typeof(RaporlarViewModel)));
        MenuOgeleri.Add(new MenuOgesi("Yedekleme", PackIconKind.DatabaseExport, typeof(YedeklemeViewModel)));
        MenuOgeleri.Add(new MenuOgesi("Ayarlar", PackIconKind.Cog, typeof(AyarlarViewModel)));
    }

    /// <summary>İlk menü öğesini etkin yapar. Ana sayfa <c>Loaded</c> olayında çağırır.</summary>
    public void Baslat()
    {
        // Needs at least one menu entry, which the constructor guarantees. The version check that
        // follows is not awaited, so Baslat returns before it finishes.
        SeciliMenu = MenuOgeleri[0];
        // Yeni sürüm kontrolü — arka planda, sessizce
        _ = SurumKontrolAsync();
    }

    /// <summary>Son sürümü kontrol eder, yeni sürüm varsa uyarı gösterir.</summary>
    private async Task SurumKontrolAsync()
    {
        var surum = await _surum.KontrolEtAsync();
        // A null result means there is nothing newer, and the update message and flag keep their
        // defaults.
        if (surum is null) return;

        _indirmeUrl = surum.IndirmeUrl;
        // With Notlar "Hata düzeltmeleri" and Surum "2.1", the message becomes "Yeni sürüm 2.1
        // hazır.  Hata düzeltmeleri"; blank notes add nothing.
        string notlar = string.IsNullOrWhiteSpace(surum.Notlar) ? "" : "  " + surum.Notlar;
        GuncellemeMesaji = "Yeni sürüm " + surum.Surum + " hazır." + notlar;
        // Set after the message, so the message is already filled when the flag turns true.
        YeniSurumVar = true;
    }

    // ---- Sol menü alt bölüm komutları ----

    [RelayCommand]
    private void SatinAl() => Baglanti(SiteUrl);

    /// <summary>
    /// Opens the same address as SatinAl.
    /// </summary>
    [RelayCommand]
    private void WebSite() => Baglanti(SiteUrl);

    [RelayCommand]
    private void Instagram() => Baglanti(InstagramUrl);

    /// <summary>
    /// A reported download address is used only if WebAdresi accepts it; otherwise the web site
    /// opens instead.
    /// </summary>
    [RelayCommand]
    private void GuncellemeyiIndir() => Baglanti(WebAdresi(_indirmeUrl) ?? SiteUrl);

    /// <summary>
    /// Returns the normalized absolute form of an http or https address after trimming. A blank
    /// value, a relative path, or any other scheme such as ftp or file returns null.
    /// </summary>
    private static string? WebAdresi(string? url)
    {
        if (string.IsNullOrWhiteSpace(url)) return null;
        if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri)) return null;
        return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps ? uri.AbsoluteUri : null;
    }

    private static void Baglanti(string url)
    {
        // UseShellExecute = true lets the OS open the address with its registered handler instead
        // of treating it as an executable; any failure is swallowed.
        try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); }
        catch { /* tarayıcı açılamazsa sessizce geç */ }
    }

    [RelayCommand]
    private void GeriBildirim() => _mail.GeriBildirimGonder();

    /// <summary>
    /// Verilen görünüm modelini taşıyan menü öğesini seçili hale getirir.
    /// </summary>
    public void MenuSec(Type gorunumModeliTuru)
    {
        // Linear search; the first entry whose type matches exactly is selected. If none matches,
        // the current selection and page stay unchanged.
        foreach (var oge in MenuOgeleri)
        {
            if (oge.GorunumModeliTuru == gorunumModeliTuru)
            {
                SeciliMenu = oge;
                return;
            }
        }
    }

    partial void OnSeciliMenuChanged(MenuOgesi? value)
    {
        // A null selection leaves both the current page and the title as they are.
        if (value is null) return;
        // Sayfa değişimi navigasyon servisine bırakılır, başlık seçime göre güncellenir.
        _navigasyon.Git(value.GorunumModeliTuru);
        // For example, choosing "Raporlar" gives "Eczane Kasa Takip Sistemi  -  Raporlar".
        Baslik = UygulamaAdi + "  -  " + value.Etiket;
    }
}
