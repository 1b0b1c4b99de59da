/*
 * Drives the reports tab: it builds daily and monthly reports through IRaporServisi, turns them
 * into PDFs with IPdfRaporServisi, and saves or shares them through IPaylasimServisi. Changing the
 * daily date, the month or the year starts a new build through the generated change hooks, without
 * awaiting it. Both builds share the single Yukleniyor flag, so whichever build finishes first
 * clears it. Export commands first make sure a report exists, then write the PDF. Errors are shown
 * through IDialogServisi rather than thrown.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Threading.Tasks;
using EczaneKasaTakip.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace EczaneKasaTakip.ViewModels;

/// <summary>
/// Raporlar sekmesi: günlük ve aylık rapor üretimi, PDF olarak çıktı alma
/// ve WhatsApp üzerinden paylaşım.
/// </summary>
public partial class RaporlarViewModel : ObservableObject, IYuklenebilir
{
    private readonly IRaporServisi _rapor;
    private readonly IPdfRaporServisi _pdf;
    private readonly IPaylasimServisi _paylasim;
    private readonly IDialogServisi _dialog;

    public RaporlarViewModel(IRaporServisi rapor, IPdfRaporServisi pdf,
        IPaylasimServisi paylasim, IDialogServisi dialog)
    {
        _rapor = rapor;
        _pdf = pdf;
        _paylasim = paylasim;
        _dialog = dialog;

        // Ay ve yıl seçenekleri
        var tr = new System.Globalization.CultureInfo("tr-TR");
        // Month names come from the Turkish culture whatever the machine's culture is; item i
        // holds month number i, from 1 to 12.
        var aylar = new List<AyOgesi>();
        for (int i = 1; i <= 12; i++)
            aylar.Add(new AyOgesi(i, tr.DateTimeFormat.GetMonthName(i)));
        Aylar = aylar;

        var buYil = DateTime.Today.Year;
        var yillar = new List<int>();
        // Offers seven years, counting down from the current year: for year Y the list is Y, Y-1,
        // down to Y-6.
        for (int y = buYil; y >= buYil - 6; y--)
            yillar.Add(y);
        Yillar = yillar;

        // The backing fields are set directly, so the change hooks do not fire and start builds
        // during construction; the index is the month minus one because the list starts at month
        // 1.
        _seciliAy = Aylar[DateTime.Today.Month - 1];
        _seciliYil = buYil;
    }

    public IReadOnlyList<AyOgesi> Aylar { get; }
    public IReadOnlyList<int> Yillar { get; }

    [ObservableProperty]
    private bool _yukleniyor;

    /// <summary>
    /// Runs the daily build and then the monthly one, one after the other.
    /// </summary>
    public async Task YukleAsync()
    {
        await GunlukRaporOlusturAsync();
        await AylikRaporOlusturAsync();
    }

    // ---------------- Günlük rapor ----------------

    [ObservableProperty]
    private DateTime _gunlukTarih = DateTime.Today;

    [ObservableProperty]
    private GunlukRapor? _gunlukRapor;

    [RelayCommand]
    private async Task GunlukRaporOlusturAsync()
    {
        Yukleniyor = true;
        try
        {
            GunlukRapor = await _rapor.GunlukRaporAsync(GunlukTarih);
        }
        catch (Exception ex)
        {
            _dialog.Hata("Günlük rapor hazırlanırken bir hata oluştu:\n" + ex.Message, "Hata");
        }
        finally
        {
            Yukleniyor = false;
        }
    }

    /// <summary>
    /// The rebuild is fire-and-forget; its exceptions are caught inside the method and shown as a
    /// dialog.
    /// </summary>
    partial void OnGunlukTarihChanged(DateTime value) => _ = GunlukRaporOlusturAsync();

    /// <summary>Verilen tarihi seçer; tarih değişirse günlük rapor yeniden hazırlanır.</summary>
    public void GunlukGoster(DateTime tarih)
    {
        // Only the date part is kept, so passing the same day with a different time does not
        // change the property and does not trigger a rebuild.
        GunlukTarih = tarih.Date;
    }

    /// <summary>
    /// Builds the daily report only when none exists yet; if that build fails, GunlukRapor stays
    /// null.
    /// </summary>
    private async Task EnsureGunlukAsync()
    {
        if (GunlukRapor is null)
            await GunlukRaporOlusturAsync();
    }

    // ---------------- Aylık rapor ----------------

    [ObservableProperty]
    private AyOgesi _seciliAy;

    [ObservableProperty]
    private int _seciliYil;

    [ObservableProperty]
    private AylikRapor? _aylikRapor;

    [RelayCommand]
    private async Task AylikRaporOlusturAsync()
    {
        Yukleniyor = true;
        try
        {
            // SeciliAy.No is the 1-based month number, not the list index.
            AylikRapor = await _rapor.AylikRaporAsync(SeciliYil, SeciliAy.No);
        }
        catch (Exception ex)
        {
            _dialog.Hata("Aylık rapor hazırlanırken bir hata oluştu:\n" + ex.Message, "Hata");
        }
        finally
        {
            Yukleniyor = false;
        }
    }

    partial void OnSeciliAyChanged(AyOgesi value) => _ = AylikRaporOlusturAsync();
    partial void OnSeciliYilChanged(int value) => _ = AylikRaporOlusturAsync();

    private async Task EnsureAylikAsync()
    {
        if (AylikRapor is null)
            await AylikRaporOlusturAsync();
    }

    // ---------------- Paylaşım ----------------

    [RelayCommand]
    private async Task GunlukPdfKaydetAsync()
    {
        await EnsureGunlukAsync();
        // The suggested file name carries the selected date in yyyy-MM-dd form; a null path means
        // the user cancelled, so nothing is written.
        var yol = _paylasim.KaydetYoluSor($"Eczane-Gunluk-Rapor-{GunlukTarih:yyyy-MM-dd}.pdf");
        if (yol is null) return;

        try
        {
            _pdf.GunlukOlustur(GunlukRapor!, yol);
            // The saved file is opened first, then the path is confirmed to the user.
            _paylasim.DosyaAc(yol);
            _dialog.Bilgi("Rapor PDF olarak kaydedildi:\n" + yol, "Bilgi");
        }
        catch (Exception ex)
        {
            _dialog.Hata("PDF oluşturulurken bir hata oluştu:\n" + ex.Message, "Hata");
        }
    }

    [RelayCommand]
    private async Task GunlukWhatsAppAsync()
    {
        await EnsureGunlukAsync();
        try
        {
            // Writes to a temporary path from the PDF service instead of asking the user, then
            // hands that file and a caption with the dd.MM.yyyy date to the sharing service.
            var yol = _pdf.GeciciYol($"Eczane-Gunluk-Rapor-{GunlukTarih:yyyy-MM-dd}.pdf");
            _pdf.GunlukOlustur(GunlukRapor!, yol);
            await _paylasim.WhatsAppPaylasAsync(
                yol, $"Eczane Kasa Takip - {GunlukTarih:dd.MM.yyyy} günlük kasa raporu");
        }
        catch (Exception ex)
        {
            _dialog.Hata("Rapor gönderilirken bir hata oluştu:\n" + ex.Message, "Hata");
        }
    }

    [RelayCommand]
    private async Task AylikPdfKaydetAsync()
    {
        await EnsureAylikAsync();
        // The month is zero-padded to two digits, so month 3 of year Y gives
        // Eczane-Aylik-Rapor-Y-03.pdf.
        var yol = _paylasim.KaydetYoluSor($"Eczane-Aylik-Rapor-{SeciliYil}-{SeciliAy.No:00}.pdf");
        if (yol is null) return;

        try
        {
            _pdf.AylikOlustur(AylikRapor!, yol);
            _paylasim.DosyaAc(yol);
            _dialog.Bilgi("Rapor PDF olarak kaydedildi:\n" + yol, "Bilgi");
        }
        catch (Exception ex)
        {
            _dialog.Hata("PDF oluşturulurken bir hata oluştu:\n" + ex.Message, "Hata");
        }
    }

    [RelayCommand]
    private async Task AylikWhatsAppAsync()
    {
        await EnsureAylikAsync();
        try
        {
            var tr = new System.Globalization.CultureInfo("tr-TR");
            // The month name is again taken in Turkish, so the caption matches the month list.
            var ayAdi = tr.DateTimeFormat.GetMonthName(SeciliAy.No);

            var yol = _pdf.GeciciYol($"Eczane-Aylik-Rapor-{SeciliYil}-{SeciliAy.No:00}.pdf");
            _pdf.AylikOlustur(AylikRapor!, yol);
            await _paylasim.WhatsAppPaylasAsync(
                yol, $"Eczane Kasa Takip - {ayAdi} {SeciliYil} aylık kasa raporu");
        }
        catch (Exception ex)
        {
            _dialog.Hata("Rapor gönderilirken bir hata oluştu:\n" + ex.Message, "Hata");
        }
    }
}
