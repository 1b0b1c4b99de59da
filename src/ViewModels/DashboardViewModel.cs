using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneKasaTakip.Models;
using EczaneKasaTakip.Services;

namespace EczaneKasaTakip.ViewModels;

/// <summary>
/// Ana sayfa (Dashboard). Ay toplamları, durum özeti ve son mutabakatlar.
/// Açıldığında <see cref="YukleAsync"/> ile tazelenir.
/// </summary>
public partial class DashboardViewModel : ObservableObject, IYuklenebilir
{
    /// <summary>Ay başlıklarında kullanılan Türkçe tarih biçimi.</summary>
    private static readonly CultureInfo Kultur = new("tr-TR");

    private readonly IMutabakatServisi _mutabakat;
    private readonly IRaporServisi _rapor;
    private readonly IDialogServisi _dialog;
    private readonly MainViewModel _ana;
    private readonly RaporlarViewModel _raporlar;

    /// <summary>Özet kartlarındaki ay toplamları ve durum özeti.</summary>
    [ObservableProperty] private decimal _otomasyon;
    [ObservableProperty] private decimal _nakit;
    [ObservableProperty] private decimal _kart;
    [ObservableProperty] private decimal _eft;
    [ObservableProperty] private decimal _gider;
    [ObservableProperty] private decimal _veresiye;
    [ObservableProperty] private decimal _kasaFarki;
    [ObservableProperty] private MutabakatDurumu _durum;
    [ObservableProperty] private int _gunSayisi;
    [ObservableProperty] private int _denkGun;
    [ObservableProperty] private int _eksikGun;
    [ObservableProperty] private int _fazlaGun;
    [ObservableProperty] private bool _yukleniyor;
    /// <summary>Biri seçildiğinde, o günün ayrıntılı raporu açılır.</summary>
    [ObservableProperty] private GunSonuMutabakat? _seciliMutabakat;
    [ObservableProperty] private string _ayBasligi = string.Empty;

    /// <summary>Dashboard'daki son mutabakat özet tablosu (en yeni → en eski).</summary>
    public ObservableCollection<GunSonuMutabakat> SonMutabakatlar { get; } = new();

    public DashboardViewModel(
        IMutabakatServisi mutabakat,
        IRaporServisi rapor,
        IDialogServisi dialog,
        MainViewModel ana,
        RaporlarViewModel raporlar)
    {
        _mutabakat = mutabakat;
        _rapor = rapor;
        _dialog = dialog;
        _ana = ana;
        _raporlar = raporlar;
    }

    /// <summary>Listede bir mutabakat seçildiğinde o gün için tam rapor açılır.</summary>
    partial void OnSeciliMutabakatChanged(GunSonuMutabakat? value)
    {
        // Clearing the selection below calls this handler again with null; this return ends that
        // nested pass.
        if (value is null) return;

        var tarih = value.Tarih;
        SeciliMutabakat = null;          // tekrar seçilebilsin diye sıfırla
        // The day goes to the reports page before switching to it, so the page opens on that day.
        _raporlar.GunlukGoster(tarih);
        _ana.MenuSec(typeof(RaporlarViewModel));
    }

    public async Task YukleAsync()
    {
        Yukleniyor = true;
        try
        {
            // DB'de veri var mı diye BAKMADAN her zaman bulunulan ayı göster
            // (veri olmasa da, cari ayın toplamı otomatik olarak gözüksün).
            var bugun = DateTime.Today;
            // The month name comes from tr-TR, so month 3 gives "Mart"; the year follows as a
            // number.
            AyBasligi = $"{Kultur.DateTimeFormat.GetMonthName(bugun.Month)} {bugun.Year} Ayı Toplamı";

            var r = await _rapor.AylikRaporAsync(bugun.Year, bugun.Month);

            // Özet kartlarındaki toplamlar
            Otomasyon = r.ToplamOtomasyon;
            Nakit = r.ToplamNakit;
            Kart = r.ToplamKart;
            Eft = r.ToplamEft;
            Gider = r.ToplamGider;
            Veresiye = r.ToplamVeresiye;
            KasaFarki = r.ToplamFark;

            GunSayisi = r.GunSayisi;
            DenkGun = r.DenkGunSayisi;
            EksikGun = r.EksikGunSayisi;
            FazlaGun = r.FazlaGunSayisi;

            // Any short or over day overrides Denk, and ties favour Eksik: 2 short and 2 over
            // gives Eksik, 0 short and 1 over gives Fazla.
            if (EksikGun == 0 && FazlaGun == 0)
                Durum = MutabakatDurumu.Denk;
            else
                Durum = EksikGun >= FazlaGun ? MutabakatDurumu.Eksik : MutabakatDurumu.Fazla;

            // Son mutabakatlar tablosu
            SonMutabakatlar.Clear();
            // The table was cleared before this await, so it stays empty while loading and after a
            // failed load.
            var kayitlar = await _mutabakat.SonKayitlarAsync(10);
            foreach (var k in kayitlar) SonMutabakatlar.Add(k);
        }
        catch (Exception ex)
        {
            // Card values set before the failure are not reset, so the cards may show a partial
            // update.
            _dialog.Hata("Ana sayfa verileri yüklenirken bir hata oluştu:\n" + ex.Message, "Hata");
        }
        finally
        {
            // Runs on every path, so the loading flag is never left set after an error.
            Yukleniyor = false;
        }
    }
}
