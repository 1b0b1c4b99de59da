/*
 * Backs a settings page. Editable pharmacy and pharmacist names are read from the settings service
 * once, at construction, and written back only when the save command runs. The page also shows
 * fixed "about" values and offers a feedback command that the mail service handles.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneKasaTakip.Data;
using EczaneKasaTakip.Services;

namespace EczaneKasaTakip.ViewModels;

/// <summary>
/// Ayarlar sayfası: eczane/eczacı bilgileri, hakkında bilgileri ve geri bildirim
/// gönderme alanı.
/// </summary>
public partial class AyarlarViewModel : ObservableObject
{
    private readonly IMailServisi _mail;
    private readonly IAyarServisi _ayar;
    private readonly IDialogServisi _dialog;

    [ObservableProperty]
    private string _eczaneAdi;

    [ObservableProperty]
    private string _eczaciAdi;

    public AyarlarViewModel(IMailServisi mail, IAyarServisi ayar, IDialogServisi dialog)
    {
        _mail = mail;
        _ayar = ayar;
        _dialog = dialog;

        // Setting the backing fields directly means no change notifications fire while the object
        // is being constructed.
        _eczaneAdi = ayar.EczaneAdi;
        _eczaciAdi = ayar.EczaciAdi;
    }

    [RelayCommand]
    private void BilgileriKaydet()
    {
        // A null or whitespace-only entry is stored as an empty string, and surrounding spaces are
        // removed, so "  Merkez  " is saved as "Merkez".
        _ayar.EczaneAdi = (EczaneAdi ?? string.Empty).Trim();
        _ayar.EczaciAdi = (EczaciAdi ?? string.Empty).Trim();
        _ayar.Kaydet();
        _dialog.Bilgi("Bilgiler kaydedildi. Raporlarda bu bilgiler görünecektir.", "Bilgi");
    }

    // --- Hakkında ---
    public string UygulamaAdi => "Eczane Kasa Takip Sistemi";

    public string Surum =>
        Assembly.GetExecutingAssembly().GetName().Version?.ToString(3) ?? "1.0.0";

    public string VeritabaniKonumu => VeritabaniYolu.VeritabaniDosyasi;

    public string MutabakatFormulu =>
        "Kasa Farkı = Otomasyon − (Sayılan Nakit − Açılış Nakdi) − Kredi Kartı − EFT − Giderler − Veresiye";

    public string Telif => "© 2026 Eczane Kasa Takip Sistemleri";
    public string Gelistirici => "Ecz.Tkn Mehmet Kaya";
    public string GeriBildirimAdresi => _mail.GeriBildirimAdresi;

    [RelayCommand]
    private void GeriBildirim() => _mail.GeriBildirimGonder();
}
