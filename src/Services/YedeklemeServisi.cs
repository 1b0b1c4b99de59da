using System.IO;
using EczaneKasaTakip.Common;
using EczaneKasaTakip.Data;
using Microsoft.Data.Sqlite;

namespace EczaneKasaTakip.Services;

/// <summary>
/// Veritabanı dosyasını (SQLite) kopyalayarak yedeğini alır ve geri yükler.
/// Bütün veri tek dosyada olduğundan yedek/geri yükleme çok basittir.
/// </summary>
public class YedeklemeServisi : IYedeklemeServisi
{
    public string VarsayilanYedekKlasoru => VeritabaniYolu.YedekKlasoru;

    /// <summary>
    /// The name has minute resolution. Two backups in the same minute get the same name, and
    /// YedekAlAsync overwrites the first.
    /// </summary>
    public string OnerilenYedekDosyaAdi() =>
        $"eczane-yedek-{DateTime.Now:yyyy-MM-dd_HH-mm}.db";

    public async Task YedekAlAsync(string hedefDosya)
    {
        var kaynak = VeritabaniYolu.VeritabaniDosyasi;
        if (!File.Exists(kaynak))
        {
            throw new IsKuraliHatasi("Yedeklenecek veritabanı bulunamadı.");
        }

        await Task.Run(() =>
        {
            // Önce WAL içeriğini ana dosyaya indir; aksi halde dosya eski kalır.
            using (var baglanti = new SqliteConnection(VeritabaniYolu.BaglantiCumlesi))
            {
                // This connection is closed before the pool is cleared below, so the checkpoint
                // runs and its connection is released before the copy.
                baglanti.Open();
                using var komut = baglanti.CreateCommand();
                komut.CommandText = "PRAGMA wal_checkpoint(TRUNCATE);";
                komut.ExecuteNonQuery();
            }

            // Kopyalamadan önce havuzdaki tüm bağlantıları kapat.
            SqliteConnection.ClearAllPools();

            var dizin = Path.GetDirectoryName(hedefDosya);
            // A bare file name has no directory part and is copied relative to the current
            // directory.
            if (!string.IsNullOrEmpty(dizin))
            {
                Directory.CreateDirectory(dizin);
            }

            File.Copy(kaynak, hedefDosya, overwrite: true);
        });
    }

    public async Task GeriYukleAsync(string kaynakDosya)
    {
        if (!File.Exists(kaynakDosya))
        {
            throw new IsKuraliHatasi("Geri yüklenecek yedek dosyası bulunamadı.");
        }

        var hedef = VeritabaniYolu.VeritabaniDosyasi;

        await Task.Run(() =>
        {
            // Dosyayı değiştirmeden önce tüm bağlantı havuzunu boşalt.
            SqliteConnection.ClearAllPools();

            // Eski gölge dosyaları temizle, yoksa eski WAL yeni veritabanının üzerine yazılır.
            foreach (var ek in new[] { "-wal", "-shm" })
            {
                var yol = hedef + ek;
                if (File.Exists(yol))
                {
                    File.Delete(yol);
                }
            }

            // The live database file is replaced as is, without any check on the copied file.
            File.Copy(kaynakDosya, hedef, overwrite: true);
        });
    }
}
