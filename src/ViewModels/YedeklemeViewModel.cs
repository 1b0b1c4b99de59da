/*
 * Backs the backup tab with two commands: one saves the database to a file the user picks, and the
 * other replaces the current data with a chosen backup after confirmation. Both commands call
 * IYedeklemeServisi while Calisiyor is true and report the outcome through IDialogServisi.
 * IsKuraliHatasi messages are shown as warnings and other failures as errors.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using Microsoft.Win32;
using EczaneKasaTakip.Common;
using EczaneKasaTakip.Data;
using EczaneKasaTakip.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace EczaneKasaTakip.ViewModels;

/// <summary>Yedekleme ve geri yükleme sekmesi.</summary>
public partial class YedeklemeViewModel : ObservableObject
{
    /// <summary>
    /// Shared by both file dialogs: .db backups are listed first, with an all-files fallback.
    /// </summary>
    private const string Filtre = "Veritabanı Yedeği (*.db)|*.db|Tüm Dosyalar (*.*)|*.*";

    private readonly IYedeklemeServisi _yedek;
    private readonly IDialogServisi _dialog;

    public YedeklemeViewModel(IYedeklemeServisi yedek, IDialogServisi dialog)
    {
        _yedek = yedek;
        _dialog = dialog;
    }

    /// <summary>
    /// Read from the service on each get; no change notification is raised for it.
    /// </summary>
    public string YedekKlasoru => _yedek.VarsayilanYedekKlasoru;

    public string VeritabaniKonumu => VeritabaniYolu.VeritabaniDosyasi;

    [ObservableProperty]
    private bool _calisiyor;

    [RelayCommand]
    private async Task YedekAlAsync()
    {
        var pencere = new SaveFileDialog
        {
            Title = "Yedeği Kaydet",
            FileName = _yedek.OnerilenYedekDosyaAdi(),
            Filter = Filtre,
            DefaultExt = ".db",
            AddExtension = true,
            InitialDirectory = _yedek.VarsayilanYedekKlasoru,
        };
        // ShowDialog returns bool?, so anything but true, including null, counts as cancel and
        // returns before Calisiyor is set.
        if (pencere.ShowDialog() != true) return;

        Calisiyor = true;
        try
        {
            await _yedek.YedekAlAsync(pencere.FileName);
            _dialog.Bilgi(
                "Yedek başarıyla alındı:\n" + pencere.FileName,
                "Bilgi");
        }
        catch (IsKuraliHatasi ex)
        {
            _dialog.Uyari(ex.Message, "Uyarı");
        }
        catch (Exception ex)
        {
            _dialog.Hata("Yedek alınırken bir hata oluştu:\n" + ex.Message, "Hata");
        }
        finally
        {
            // Cleared in finally, so the flag resets after success and after any failure.
            Calisiyor = false;
        }
    }

    /// <summary>Seçilen yedek, kullanıcıdan onay alındıktan sonra mevcut verilerin yerine geri yüklenir.</summary>
    [RelayCommand]
    private async Task GeriYukleAsync()
    {
        var pencere = new OpenFileDialog
        {
            Title = "Geri Yüklenecek Yedeği Seçin",
            Filter = Filtre,
            CheckFileExists = true,
            InitialDirectory = _yedek.VarsayilanYedekKlasoru,
        };
        if (pencere.ShowDialog() != true) return;

        // Confirmation comes after file selection, so cancelling either step returns without
        // touching the data.
        if (!_dialog.Onayla(
                "Mevcut veriler seçilen yedek ile değiştirilecek. Bu işlem geri alınamaz. Devam edilsin mi?",
                "Geri Yükleme Onayı"))
            return;

        Calisiyor = true;
        try
        {
            await _yedek.GeriYukleAsync(pencere.FileName);
            // The restore is followed only by this message, which asks the user to restart the
            // program.
            _dialog.Bilgi(
                "Geri yükleme tamamlandı. Değişikliklerin tam olarak uygulanması için lütfen programı kapatıp yeniden açın.",
                "Bilgi");
        }
        catch (IsKuraliHatasi ex)
        {
            _dialog.Uyari(ex.Message, "Uyarı");
        }
        catch (Exception ex)
        {
            _dialog.Hata("Geri yükleme sırasında bir hata oluştu:\n" + ex.Message, "Hata");
        }
        finally
        {
            Calisiyor = false;
        }
    }
}
