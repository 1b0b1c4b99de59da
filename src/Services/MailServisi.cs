/*
 * Opens a pre-filled feedback message in the default mail handler through a mailto URI; if
 * starting it throws for any reason, a dialog shows the feedback address instead.
 */
using System.Diagnostics;
using System.Windows;

namespace EczaneKasaTakip.Services;

/// <summary>
/// Geri bildirim gönderimini varsayılan e-posta uygulamasında açar.
/// Açılamazsa adres dialogda gösterilir, geri bildirim kaybolmaz.
/// </summary>
public class MailServisi : IMailServisi
{
    private readonly IDialogServisi _dialog;

    public MailServisi(IDialogServisi dialog)
    {
        _dialog = dialog;
    }

    public string GeriBildirimAdresi => "info@geribildirim.example";

    public void GeriBildirimGonder()
    {
        try
        {
            // Subject and body are percent-encoded so spaces, newlines and Turkish letters survive
            // inside the mailto query string.
            var konu = Uri.EscapeDataString("Eczane Kasa Takip Sistemi - Geri Bildirim");
            var govde = Uri.EscapeDataString(
                "Merhaba Kemal Bey,\n\n" +
                "Eczane Kasa Takip Sistemi hakkında geri bildirimim:\n\n");

            // UseShellExecute lets Windows pass the mailto URI to the registered handler instead
            // of treating it as a program path.
            Process.Start(new ProcessStartInfo(
                $"mailto:{GeriBildirimAdresi}?subject={konu}&body={govde}")
            { UseShellExecute = true });
        }
        catch
        {
            _dialog.Bilgi(
                "Varsayılan e-posta uygulaması açılamadı. Geri bildirimlerinizi şu adrese gönderebilirsiniz:\n\n" +
                GeriBildirimAdresi,
                "Geri Bildirim");
        }
    }
}
