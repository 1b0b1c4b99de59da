/*
 * Builds the paths under the user's local application data folder for the main folder, the backup
 * folder, the database file and its connection string. Each folder getter creates its directory on
 * every read, so callers always get an existing path.
 */
using System.IO;

namespace EczaneKasaTakip.Data;

/// <summary>
/// Veritabanı ve yedek klasörü yollarını tek noktadan yönetir.
/// </summary>
public static class VeritabaniYolu
{
    public const string UygulamaKlasoru = "EczaneKasaTakip";
    public const string VeritabaniDosyaAdi = "eczane.db";

    public static string AnaKlasor
    {
        get
        {
            var klasor = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                UygulamaKlasoru);
            // CreateDirectory does nothing when the folder already exists, so repeated reads are
            // harmless.
            Directory.CreateDirectory(klasor);
            return klasor;
        }
    }

    public static string YedekKlasoru
    {
        get
        {
            var yedek = Path.Combine(AnaKlasor, "Yedekler");
            Directory.CreateDirectory(yedek);
            return yedek;
        }
    }

    public static string VeritabaniDosyasi => Path.Combine(AnaKlasor, VeritabaniDosyaAdi);
    /// <summary>
    /// Reading this creates the main folder as a side effect, through AnaKlasor.
    /// </summary>
    public static string BaglantiCumlesi => $"Data Source={VeritabaniDosyasi}";
}
