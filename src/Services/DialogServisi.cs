/*
 * Shows standard WPF message boxes for information, warning, error and yes/no questions, each with
 * a default Turkish title; the three notice methods share one OK-button helper.
 */
using System.Windows;
using MessageBox = System.Windows.MessageBox;

namespace EczaneKasaTakip.Services;

/// <summary>
/// Standart Windows iletişim kutuları.
/// </summary>
public class DialogServisi : IDialogServisi
{
    public void Bilgi(string mesaj, string baslik = "Bilgi")
        => Goster(mesaj, baslik, MessageBoxImage.Information);

    public void Uyari(string mesaj, string baslik = "Uyarı")
        => Goster(mesaj, baslik, MessageBoxImage.Warning);

    public void Hata(string mesaj, string baslik = "Hata")
        => Goster(mesaj, baslik, MessageBoxImage.Error);

    /// <summary>
    /// Returns true only when the result is Yes; any other result counts as a refusal.
    /// </summary>
    public bool Onayla(string mesaj, string baslik = "Onay")
        => MessageBox.Show(mesaj, baslik, MessageBoxButton.YesNo, MessageBoxImage.Question)
           == MessageBoxResult.Yes;

    private static void Goster(string mesaj, string baslik, MessageBoxImage ikon)
        => MessageBox.Show(mesaj, baslik, MessageBoxButton.OK, ikon);
}
