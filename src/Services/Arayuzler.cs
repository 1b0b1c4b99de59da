/*
 * Service contracts used across the application: settings and trial tracking, licensing, dialogs,
 * feedback mail, expense and reconciliation operations, navigation, file sharing, PDF and report
 * generation, version checks and backup. They declare members only, so behaviour comes from
 * whichever class implements each one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EczaneKasaTakip.Models;

namespace EczaneKasaTakip.Services;

public interface IAyarServisi
{
    string EczaneAdi { get; set; }
    string EczaciAdi { get; set; }
    string LisansAnahtari { get; set; }
    bool Kuruldu { get; set; }
    DateTime? DenemeBaslangic { get; set; }
    DateTime? SonCalisma { get; set; }
    void Kaydet();
}

public interface IDemoServisi
{
    int ToplamGun { get; }
    int KalanGun { get; }
    bool DemoBasladiMi { get; }
    bool DemoAktif { get; }
    bool SuresiDoldu { get; }
    DateTime? BitisTarihi { get; }
    void Baslat();
    void CalismaKaydet();
}

public interface IDialogServisi
{
    /// <summary>
    /// Each dialog method has a Turkish default title, so callers may pass just the message.
    /// </summary>
    void Bilgi(string mesaj, string baslik = "Bilgi");
    void Uyari(string mesaj, string baslik = "Uyarı");
    void Hata(string mesaj, string baslik = "Hata");
    /// <summary>
    /// Only Onayla returns a result, a bool.
    /// </summary>
    bool Onayla(string mesaj, string baslik = "Onay");
}

public interface ILisansServisi
{
    string CihazKodu { get; }
    bool LisansliMi { get; }
    bool Etkinlestir(string anahtar);
}

public interface IMailServisi
{
    string GeriBildirimAdresi { get; }
    void GeriBildirimGonder();
}

public interface IMasrafServisi
{
    Task<IReadOnlyList<Masraf>> GunGetirAsync(DateTime gun);
    Task<IReadOnlyList<Masraf>> AralikGetirAsync(DateTime baslangic, DateTime bitis);
    Task<decimal> GunlukToplamAsync(DateTime gun);
    Task<Masraf> EkleAsync(Masraf masraf);
    Task GuncelleAsync(Masraf masraf);
    Task SilAsync(Masraf masraf);
}

public interface IMutabakatServisi
{
    Task<GunSonuMutabakat> GunGetirAsync(DateTime gun);
    Task<GunSonuMutabakat> GunHazirlaAsync(DateTime gun);
    Task<decimal> GunlukGiderToplamiAsync(DateTime gun);
    Task<GunSonuMutabakat> KaydetAsync(GunSonuMutabakat mutabakat);
    /// <summary>
    /// Deletion is keyed by day rather than by record, unlike IMasrafServisi.SilAsync, which takes
    /// the Masraf itself.
    /// </summary>
    Task SilAsync(DateTime gun);
    Task<IReadOnlyList<GunSonuMutabakat>> SonKayitlarAsync(int adet);
    Task<IReadOnlyList<GunSonuMutabakat>> AralikGetirAsync(DateTime baslangic, DateTime bitis);
}

public interface INavigasyonServisi
{
    object AktifGorunumModeli { get; }
    /// <summary>
    /// Navigation can name a view-model type either as a generic argument, limited to classes, or
    /// as a runtime Type.
    /// </summary>
    void Git<TGorunumModeli>() where TGorunumModeli : class;
    void Git(Type gorunumModeliTuru);
}

public interface IPaylasimServisi
{
    void DosyaAc(string yol);
    string KaydetYoluSor(string onerilenAd);
    /// <summary>
    /// The only async member of this interface; the other two are synchronous.
    /// </summary>
    Task WhatsAppPaylasAsync(string dosyaYolu, string baslik);
}

public interface IPdfRaporServisi
{
    /// <summary>
    /// Both PDF creation methods take their output path as an argument.
    /// </summary>
    string GeciciYol(string dosyaAdi);
    void GunlukOlustur(GunlukRapor rapor, string yol);
    void AylikOlustur(AylikRapor rapor, string yol);
}

public interface IRaporServisi
{
    Task<GunlukRapor> GunlukRaporAsync(DateTime gun);
    Task<AylikRapor> AylikRaporAsync(int yil, int ay);
}

public interface ISurumServisi
{
    Task<SurumBilgisi> KontrolEtAsync();
}

public interface IYedeklemeServisi
{
    string VarsayilanYedekKlasoru { get; }
    string OnerilenYedekDosyaAdi();
    Task YedekAlAsync(string hedefDosya);
    Task GeriYukleAsync(string kaynakDosya);
}
