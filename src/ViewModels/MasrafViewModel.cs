/*
 * Manages one day's expense list and a single entry form that serves both adding and editing.
 * Tarih drives loading: each change starts VeriYukleAsync, which fetches the day's records and
 * total. That load fills the list only if Tarih has not changed again meanwhile. Selecting a
 * record copies it into the form and switches to edit mode. Saving or deleting ends with Temizle
 * and a reload.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneKasaTakip.Common;
using EczaneKasaTakip.Models;
using EczaneKasaTakip.Services;

namespace EczaneKasaTakip.ViewModels;

/// <summary>
/// Gün içinde kaydedilen masrafların listesi, ekleme ve silme akışını yönetir.
/// </summary>
public partial class MasrafViewModel : ObservableObject, IYuklenebilir
{
    private readonly IMasrafServisi _servis;
    private readonly IDialogServisi _dialog;

    /// <summary>
    /// Cleared and refilled on every completed load, never edited in place.
    /// </summary>
    public ObservableCollection<Masraf> Kayitlar { get; } = new();
    /// <summary>Listelenen gün; değiştiğinde liste yeniden yüklenir.</summary>
    [ObservableProperty]
    private DateTime _tarih = DateTime.Today;
    /// <summary>
    /// Comes from the service's own total, not summed from Kayitlar.
    /// </summary>
    [ObservableProperty]
    private decimal _gunlukToplam;
    [ObservableProperty]
    private bool _yukleniyor;

    // giriş formu
    [ObservableProperty]
    private DateTime _girisTarihi = DateTime.Today;
    [ObservableProperty]
    private MasrafKategorisi _girisKategori = MasrafKategorisi.Yemek;
    [ObservableProperty]
    private decimal _girisTutar;
    [ObservableProperty]
    private string? _girisAciklama;
    [ObservableProperty]
    private Masraf? _seciliKayit;
    [ObservableProperty]
    private bool _duzenlemeModu;

    public MasrafViewModel(IMasrafServisi servis, IDialogServisi dialog)
    {
        _servis = servis;
        _dialog = dialog;
        // All enum values in declaration order, offered as choices for GirisKategori.
        Kategoriler = (MasrafKategorisi[])Enum.GetValues(typeof(MasrafKategorisi));
    }

    public MasrafKategorisi[] Kategoriler { get; }
    /// <summary>
    /// Has no backing field, so its change is announced from OnDuzenlemeModuChanged.
    /// </summary>
    public string KaydetEtiketi => DuzenlemeModu ? "Güncelle" : "Ekle";

    public async Task YukleAsync()
    {
        GirisTarihi = DateTime.Today;

        // Farklı bir gün listeleniyorsa bugüne dönülür; yükleme tarih değişiminde tetiklenir.
        if (Tarih.Date != DateTime.Today)
        {
            // Setting Tarih already triggers a load through OnTarihChanged, so returning here
            // avoids loading twice.
            Tarih = DateTime.Today;
            return;
        }

        // When the list already shows today, Tarih does not change and no load is triggered, so
        // the load is started explicitly.
        await VeriYukleAsync();
    }

    private async Task VeriYukleAsync()
    {
        Yukleniyor = true;
        // Captured before the awaits so it can be compared with Tarih afterwards.
        var tarih = Tarih;
        try
        {
            // Failures here are shown in an error dialog, and the finally block always clears
            // Yukleniyor.
            var kayitlar = await _servis.GunGetirAsync(tarih);
            var toplam = await _servis.GunlukToplamAsync(tarih);
            // A date change meanwhile has started its own load, which fills the list instead.
            if (tarih != Tarih) return;
            Kayitlar.Clear();
            foreach (var kayit in kayitlar) Kayitlar.Add(kayit);
            GunlukToplam = toplam;
        }
        catch (Exception hata) { _dialog.Hata("Masraflar yüklenirken bir hata oluştu:\n" + hata.Message, "Hata"); }
        finally { Yukleniyor = false; }
    }

    partial void OnTarihChanged(DateTime value) => _ = VeriYukleAsync();

    [RelayCommand]
    private async Task KaydetAsync()
    {
        // Only IsKuraliHatasi is caught; the form then keeps its input for correction, and other
        // exceptions propagate.
        try
        {
            // Edit mode without a selected record falls through to adding a new record.
            if (DuzenlemeModu && SeciliKayit is not null)
            {
                // The changes go to a copy, so a rejected update leaves the listed record as it was.
                // Only the date part is kept, and the time of day is dropped.
                var guncel = new Masraf { Id = SeciliKayit.Id, OlusturmaTarihi = SeciliKayit.OlusturmaTarihi, Tarih = GirisTarihi.Date, Kategori = GirisKategori, Tutar = GirisTutar, Aciklama = GirisAciklama };
                await _servis.GuncelleAsync(guncel);
                _dialog.Bilgi("Masraf kaydı güncellendi.", "Bilgi");
            }
            else
            {
                var kayit = new Masraf { Tarih = GirisTarihi.Date, Kategori = GirisKategori, Tutar = GirisTutar, Aciklama = GirisAciklama };
                await _servis.EkleAsync(kayit);
                _dialog.Bilgi("Masraf kaydı oluşturuldu.", "Bilgi");
            }
            // Runs only after a successful save, so a rejected input is never cleared.
            Temizle();
            await VeriYukleAsync();
        }
        catch (IsKuraliHatasi hata) { _dialog.Uyari(hata.Message, "Uyarı"); }
    }

    partial void OnSeciliKayitChanged(Masraf? value)
    {
        // Ignores the null that Temizle sets, since Temizle resets the form itself.
        if (value is null) return;
        GirisTarihi = value.Tarih;
        GirisKategori = value.Kategori;
        GirisTutar = value.Tutar;
        GirisAciklama = value.Aciklama;
        DuzenlemeModu = true;
    }

    partial void OnDuzenlemeModuChanged(bool value) => OnPropertyChanged(nameof(KaydetEtiketi));

    [RelayCommand]
    private async Task SilAsync(Masraf? kayit)
    {
        // A command parameter takes precedence; without one, the selected record is deleted, and
        // with neither nothing happens.
        if (kayit is null) kayit = SeciliKayit;
        if (kayit is null) return;
        // Declining the confirmation leaves the list, selection and form unchanged.
        if (!_dialog.Onayla("Silme işlemini onaylıyor musunuz?", "Onay")) return;
        await _servis.SilAsync(kayit);
        Temizle();
        await VeriYukleAsync();
    }

    [RelayCommand]
    private void Temizle()
    {
        SeciliKayit = null;
        DuzenlemeModu = false;
        GirisTutar = 0;
        GirisAciklama = null;
        GirisKategori = MasrafKategorisi.Yemek;
        // Resets the form date to the listed day, not to today.
        GirisTarihi = Tarih;
    }
}
