/*
 * License gate that App shows when there is no license and no active trial. It shows the device
 * code and offers a trial unless the trial has expired. It can copy the device code or the IBAN to
 * the clipboard, and it checks an entered key. It closes with true after a trial starts or a key
 * is accepted. Any other close leaves DialogResult unset, and App then ends the program.
 */
using System.Windows;
using EczaneKasaTakip.Services;

namespace EczaneKasaTakip;

/// <summary>
/// Deneme/lisans kapısı: cihaz bilgisini gösterir, deneme başlatmaya veya lisans anahtarı
/// girmeye izin verir.
/// </summary>
public partial class LisansPenceresi : Window
{
    private readonly ILisansServisi _lisans;
    private readonly IDemoServisi _demo;

    public LisansPenceresi(ILisansServisi lisans, IDemoServisi demo)
    {
        InitializeComponent();
        _lisans = lisans;
        _demo = demo;

        CihazKoduKutu.Text = lisans.CihazKodu;
        DemoDurumunuUygula();
    }

    /// <summary>
    /// An expired trial collapses the trial button. Otherwise the labels are built from ToplamGun,
    /// so a value of 14 gives "14 Gün Ücretsiz Dene".
    /// </summary>
    private void DemoDurumunuUygula()
    {
        if (_demo.SuresiDoldu)
        {
            // Deneme bitti: deneme düğmesini ve açıklamayı gizle, sonucu göster.
            DemoDugmesi.Visibility = Visibility.Collapsed;
            DemoAciklama.Visibility = Visibility.Collapsed;
            DemoDolduYazi.Visibility = Visibility.Visible;
        }
        else
        {
            DemoDugmesiYazi.Text = $"{_demo.ToplamGun} Gün Ücretsiz Dene";
            DemoAciklama.Text = $"Tüm özellikleri {_demo.ToplamGun} gün boyunca ücretsiz kullanın. "
                                + "Deneme süresince oluşturduğunuz veriler, satın aldığınızda olduğu gibi kalır.";
        }
    }

    private void Demo_Click(object sender, RoutedEventArgs e)
    {
        // After closing, App checks DemoAktif again and records this run as a trial day.
        _demo.Baslat();
        DialogResult = true;
        Close();
    }

    private void Kopyala_Click(object sender, RoutedEventArgs e)
    {
        // A failed clipboard call is swallowed, so no confirmation is shown and the window stays
        // usable.
        try
        {
            Clipboard.SetText(_lisans.CihazKodu);
            MessageBox.Show("Cihaz kodu panoya kopyalandı.", "Kopyalandı",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch
        {
        }
    }

    private void Iban_Kopyala_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            Clipboard.SetText(IbanKutu.Text);
            MessageBox.Show("IBAN panoya kopyalandı.", "Kopyalandı",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch
        {
        }
    }

    private void Etkinlestir_Click(object sender, RoutedEventArgs e)
    {
        // On a rejected key the window stays open so the key can be corrected.
        if (_lisans.Etkinlestir(AnahtarKutu.Text))
        {
            MessageBox.Show("Lisans başarıyla etkinleştirildi.", "Etkinleştirme",
                MessageBoxButton.OK, MessageBoxImage.Information);
            DialogResult = true;
            Close();
        }
        else
        {
            MessageBox.Show("Girdiğiniz lisans anahtarı geçersiz veya bu cihaza ait değil.\n"
                            + "Lütfen cihaz kodunuzu doğru ilettiğinizden ve anahtarı eksiksiz yapıştırdığınızdan emin olun.",
                "Geçersiz Anahtar", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
