/*
 * Keeps one end-of-day cash reconciliation record per date and takes the day's expense total from
 * the expense repository. GunHazirlaAsync returns the saved record or an unsaved draft.
 * KaydetAsync validates the record, cuts its date to midnight, and then either inserts it or
 * copies its fields onto the existing record for that date.
 */
using EczaneKasaTakip.Common;
using EczaneKasaTakip.Models;
using EczaneKasaTakip.Repositories;

namespace EczaneKasaTakip.Services;

public class MutabakatServisi : IMutabakatServisi
{
    private readonly IMutabakatRepository _repo;
    private readonly IMasrafRepository _masrafRepo;

    public MutabakatServisi(IMutabakatRepository repo, IMasrafRepository masrafRepo)
    {
        _repo = repo;
        _masrafRepo = masrafRepo;
    }

    public Task<GunSonuMutabakat?> GunGetirAsync(DateTime gun) => _repo.GunGetirAsync(gun);

    public Task<decimal> GunlukGiderToplamiAsync(DateTime gun) => _masrafRepo.GunlukToplamAsync(gun);

    public async Task<GunSonuMutabakat> GunHazirlaAsync(DateTime gun)
    {
        var mevcut = await _repo.GunGetirAsync(gun);
        // An existing record is returned as stored, so its Giderler is not refreshed from later
        // expense changes.
        if (mevcut is not null) return mevcut;

        // Kayıt yoksa giderler seçilen günün masraf kayıtlarından gelir,
        // açılış nakdi bir önceki kaydın devreden nakdinden önerilir.
        var giderler = await _masrafRepo.GunlukToplamAsync(gun);
        // The opening-cash suggestion is the previous record's carried-over cash, or 0 when there
        // is none; if that record carried over 250, the draft opens with 250.
        var onceki = await _repo.OncekiKayitGetirAsync(gun);
        return new GunSonuMutabakat
        {
            Tarih = gun.Date,
            AcilisNakdi = onceki?.DevredenNakit ?? 0m,
            Giderler = giderler,
            Veresiye = 0m
        };
    }

    public async Task<GunSonuMutabakat> KaydetAsync(GunSonuMutabakat mutabakat)
    {
        Dogrula(mutabakat);
        // Truncating to the date makes the lookup and the insert use the same key, whatever time
        // of day the caller passed.
        mutabakat.Tarih = mutabakat.Tarih.Date;

        var mevcut = await _repo.GunGetirAsync(mutabakat.Tarih);
        if (mevcut is null)
        {
            // Id is reset so the insert does not carry over an id from the caller's object.
            mutabakat.Id = 0;
            mutabakat.OlusturmaTarihi = DateTime.Now;
            return await _repo.EkleAsync(mutabakat);
        }

        // OlusturmaTarihi korunur; diğer alanlar güncellenir.
        mevcut.SayilanNakit = mutabakat.SayilanNakit;
        mevcut.AcilisNakdi = mutabakat.AcilisNakdi;
        mevcut.DevredenNakit = mutabakat.DevredenNakit;
        mevcut.KrediKarti = mutabakat.KrediKarti;
        mevcut.Eft = mutabakat.Eft;
        mevcut.OtomasyonTutari = mutabakat.OtomasyonTutari;
        mevcut.Giderler = mutabakat.Giderler;
        mevcut.Veresiye = mutabakat.Veresiye;
        mevcut.Aciklama = mutabakat.Aciklama;
        mevcut.Nobetci = mutabakat.Nobetci;
        // Only the stored record is updated and returned; the caller's object is not saved itself.
        await _repo.GuncelleAsync(mevcut);
        return mevcut;
    }

    public async Task SilAsync(DateTime gun)
    {
        var kayit = await _repo.GunGetirAsync(gun);
        if (kayit is not null)
            await _repo.SilAsync(kayit);
    }

    public Task<IReadOnlyList<GunSonuMutabakat>> SonKayitlarAsync(int adet)
        => _repo.SonKayitlarAsync(adet);

    public Task<IReadOnlyList<GunSonuMutabakat>> AralikGetirAsync(DateTime baslangic, DateTime bitis)
        => _repo.AralikGetirAsync(baslangic, bitis);

    private static void Dogrula(GunSonuMutabakat m)
    {
        if (m.SayilanNakit < 0 || m.AcilisNakdi < 0 || m.DevredenNakit < 0 ||
            m.KrediKarti < 0 || m.Eft < 0 || m.OtomasyonTutari < 0 || m.Giderler < 0 || m.Veresiye < 0)
            throw new IsKuraliHatasi("Tutarlar negatif olamaz.");

        // Carried-over cash comes out of counted cash: with 1000 counted, carrying 0 to 1000
        // passes and 1200 throws.
        if (m.DevredenNakit > m.SayilanNakit)
            throw new IsKuraliHatasi("Ertesi güne bırakılan nakit, sayılan nakitten fazla olamaz.");
    }
}
