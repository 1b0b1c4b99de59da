using Windows.Foundation;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;
using Microsoft.Win32;

namespace EczaneKasaTakip.Services;

/// <summary>
/// PDF raporları için kaydetme yolu sorma, dosya açma ve
/// Windows paylaşım penceresiyle (HWND üzerinden) paylaşım.
/// </summary>
public class PaylasimServisi : IPaylasimServisi
{
    // IDataTransferManager arayüz kimliği
    private static readonly Guid _dtmIid = new Guid("a5caee9b-8708-49d1-8d36-67d25a8da00c");

    public string? KaydetYoluSor(string onerilenAd)
    {
        var dlg = new SaveFileDialog
        {
            Title = "Raporu PDF olarak kaydet",
            FileName = onerilenAd,
            Filter = "PDF Dosyası (*.pdf)|*.pdf",
            DefaultExt = ".pdf",
            AddExtension = true,
            InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
        };
        // ShowDialog returns a nullable bool, so cancelling or closing the dialog gives null.
        return dlg.ShowDialog() == true ? dlg.FileName : null;
    }

    public void DosyaAc(string yol)
    {
        System.Diagnostics.Process.Start(
            new System.Diagnostics.ProcessStartInfo(yol) { UseShellExecute = true });
    }

    public async Task WhatsAppPaylasAsync(string dosyaYolu, string baslik)
    {
        try
        {
            // Get a StorageFile (required for UWP share pipeline)
            var file = await StorageFile.GetFileFromPathAsync(dosyaYolu);

            // EnsureHandle creates the HWND even if the main window has not been shown yet; the
            // share UI needs a real window handle.
            var hwnd = new System.Windows.Interop.WindowInteropHelper(
                System.Windows.Application.Current.MainWindow).EnsureHandle();

            // Share UI is bound to the window handle through IDataTransferManagerInterop
            var interop = DataTransferManager.As<IDataTransferManagerInterop>();

            // The GUID is copied into a local because GetForWindow takes it by ref.
            var winrtDtmIid = _dtmIid;
            var dtm = WinRT.MarshalInterface<DataTransferManager>.FromAbi(
                interop.GetForWindow(hwnd, ref winrtDtmIid));

            // The window's manager is the same on every share, so the handler removes itself once
            // it has filled this share's data.
            TypedEventHandler<DataTransferManager, DataRequestedEventArgs>? isleyici = null;
            isleyici = delegate(DataTransferManager sender, DataRequestedEventArgs e)
            {
                dtm.DataRequested -= isleyici;
                var request = e.Request;
                request.Data.Properties.Title = baslik;
                request.Data.SetStorageItems(new[] { file });
            };
            dtm.DataRequested += isleyici;

            // Returning here skips the Explorer and WhatsApp fallbacks; any exception above falls
            // through to them.
            interop.ShowShareUIForWindow(hwnd);
            return;
        }
        catch
        {
            // Fail-safe: select the file in Explorer and open WhatsApp / WhatsApp Web
        }

        try
        {
            System.Diagnostics.Process.Start(
                new System.Diagnostics.ProcessStartInfo(
                    "explorer.exe", $"/select,\"{dosyaYolu}\""));
        }
        catch
        {
            // Ignore
        }

        try
        {
            // Only the title text goes into the link; the PDF has to be attached by hand from the
            // Explorer window opened above.
            System.Diagnostics.Process.Start(
                new System.Diagnostics.ProcessStartInfo("whatsapp://send?text=" + Uri.EscapeDataString(baslik))
                { UseShellExecute = true });
        }
        catch
        {
            // If the whatsapp: scheme cannot be launched, the web version opens in the default
            // browser.
            System.Diagnostics.Process.Start(
                new System.Diagnostics.ProcessStartInfo("https://web.whatsapp.com/") { UseShellExecute = true });
        }
    }

    // COM interface for WinRT DataTransferManager HWND association (Windows Shell IDataTransferManagerInterop)
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.Guid("3A3DCD6C-3EAB-43DC-BCDE-45671CE800C8")]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    private interface IDataTransferManagerInterop
    {
        /// <summary>
        /// Returns a raw interface pointer, which the caller wraps with MarshalInterface.FromAbi.
        /// </summary>
        IntPtr GetForWindow(
            [System.Runtime.InteropServices.In] IntPtr appWindow,
            [System.Runtime.InteropServices.In] ref Guid riid);

        void ShowShareUIForWindow([System.Runtime.InteropServices.In] IntPtr appWindow);
    }
}
