/*
 * Passes expense queries straight to the repository and checks the amount before an add or update;
 * adding also stamps the creation time, while updating keeps whatever the caller set.
 */
using EczaneKasaTakip.Common;
using EczaneKasaTakip.Models;
using EczaneKasaTakip.Repositories;

namespace EczaneKasaTakip.Services;

public class MasrafServisi : IMasrafServisi
{
    private readonly IMasrafRepository _repo;

    public MasrafServisi(IMasrafRepository repo)
    {
        _repo = repo;
    }

    public Task<IReadOnlyList<Masraf>> GunGetirAsync(DateTime gun)
        => _repo.GunGetirAsync(gun);

    public Task<IReadOnlyList<Masraf>> AralikGetirAsync(DateTime baslangic, DateTime bitis)
        => _repo.AralikGetirAsync(baslangic, bitis);

    public Task<decimal> GunlukToplamAsync(DateTime gun)
        => _repo.GunlukToplamAsync(gun);

    public Task<Masraf> EkleAsync(Masraf masraf)
    {
        Dogrula(masraf);
        // Set only after validation passes, so a rejected expense is left unchanged.
        masraf.OlusturmaTarihi = DateTime.Now;
        return _repo.EkleAsync(masraf);
    }

    public Task GuncelleAsync(Masraf masraf)
    {
        Dogrula(masraf);
        return _repo.GuncelleAsync(masraf);
    }

    public Task SilAsync(Masraf masraf) => _repo.SilAsync(masraf);

    private static void Dogrula(Masraf masraf)
    {
        // Zero and negative amounts throw IsKuraliHatasi before any repository call, so nothing is
        // written for them.
        if (masraf.Tutar <= 0)
            throw new IsKuraliHatasi("Masraf tutarı sıfırdan büyük olmalıdır.");
    }
}
