/*
 * First-run dialog that collects the pharmacy and pharmacist names, pre-filled from the current
 * settings, and saves them together with the setup flag.
 */
using System.Windows;
using EczaneKasaTakip.Services;

namespace EczaneKasaTakip;

public partial class IlkKurulumPenceresi : Window
{
    private readonly IAyarServisi _ayar;

    public IlkKurulumPenceresi(IAyarServisi ayar)
    {
        InitializeComponent();
        _ayar = ayar;

        EczaneAdiKutu.Text = ayar.EczaneAdi;
        EczaciAdiKutu.Text = ayar.EczaciAdi;
    }

    private void Kaydet_Click(object sender, RoutedEventArgs e)
    {
        string eczaneAdi = EczaneAdiKutu.Text.Trim();
        string eczaciAdi = EczaciAdiKutu.Text.Trim();

        // Both names are trimmed and must be non-empty. On a failure DialogResult stays unset, so
        // the window stays open.
        if (eczaneAdi.Length == 0 || eczaciAdi.Length == 0)
        {
            MessageBox.Show("Lütfen eczane adı ve eczacı adı soyadı bilgilerini girin.",
                "Eksik Bilgi", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        _ayar.EczaneAdi = eczaneAdi;
        _ayar.EczaciAdi = eczaciAdi;
        // Setting Kuruldu here is what stops App from showing this dialog on later starts.
        _ayar.Kuruldu = true;
        _ayar.Kaydet();

        DialogResult = true;
        Close();
    }
}
