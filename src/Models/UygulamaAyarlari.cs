namespace EczaneKasaTakip.Models;

/// <summary>
/// A nullable date separates "never recorded" from a recorded time. The string defaults keep these
/// fields non-null after construction.
/// </summary>
public class UygulamaAyarlari
{
    public bool Kuruldu { get; set; }

    /// <summary>Deneme sürümünün başlangıç zamanı.</summary>
    public DateTime? DenemeBaslangic { get; set; }

    /// <summary>Geri sarma tespiti için son açılış zamanı.</summary>
    public DateTime? SonCalisma { get; set; }

    public string EczaneAdi { get; set; } = string.Empty;
    public string EczaciAdi { get; set; } = string.Empty;

    /// <summary>Aktif lisans anahtarı. Boşsa uygulama deneme sürümünde çalışabilir.</summary>
    public string LisansAnahtari { get; set; } = string.Empty;
}
