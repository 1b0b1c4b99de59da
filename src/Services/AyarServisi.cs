/*
 * Keeps application settings in one in-memory UygulamaAyarlari object, which is filled from
 * ayarlar.json in the main folder when the service is constructed. The properties only read and
 * write that object, and nothing reaches disk until Kaydet is called. A missing, null or
 * unreadable file leaves default settings.
 */
using System;
using System.IO;
using System.Text.Json;
using EczaneKasaTakip.Data;
using EczaneKasaTakip.Models;

namespace EczaneKasaTakip.Services;

/// <summary>
/// Ayarlar JSON olarak uygulamanın ana klasöründe saklanır: ayarlar.json
/// </summary>
public class AyarServisi : IAyarServisi
{
    private readonly string _yol = Path.Combine(VeritabaniYolu.AnaKlasor, "ayarlar.json");

    private UygulamaAyarlari _ayarlar = new();

    public AyarServisi()
    {
        // Loading here means every property is usable as soon as the service exists.
        Yukle();
    }

    public string EczaneAdi { get => _ayarlar.EczaneAdi; set => _ayarlar.EczaneAdi = value; }
    public string EczaciAdi { get => _ayarlar.EczaciAdi; set => _ayarlar.EczaciAdi = value; }
    public string LisansAnahtari { get => _ayarlar.LisansAnahtari; set => _ayarlar.LisansAnahtari = value; }
    public bool Kuruldu { get => _ayarlar.Kuruldu; set => _ayarlar.Kuruldu = value; }
    public DateTime? DenemeBaslangic { get => _ayarlar.DenemeBaslangic; set => _ayarlar.DenemeBaslangic = value; }
    public DateTime? SonCalisma { get => _ayarlar.SonCalisma; set => _ayarlar.SonCalisma = value; }

    public void Kaydet()
    {
        string json = JsonSerializer.Serialize(_ayarlar, new JsonSerializerOptions { WriteIndented = true });
        // Overwrites the whole file with indented JSON; write errors are not caught and reach the
        // caller.
        File.WriteAllText(_yol, json);
    }

    private void Yukle()
    {
        try
        {
            if (File.Exists(_yol))
            {
                var json = File.ReadAllText(_yol);
                _ayarlar = JsonSerializer.Deserialize<UygulamaAyarlari>(json) ?? new UygulamaAyarlari();
            }
        }
        catch
        {
            // Bozulmuş ayar dosyası programı engellemesin; boş ayarlarla devam edilir.
            _ayarlar = new UygulamaAyarlari();
        }
    }
}
