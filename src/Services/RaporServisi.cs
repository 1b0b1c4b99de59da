/*
 * Builds daily and monthly reports from the reconciliation and expense repositories. The daily
 * report bundles one day's reconciliation record, which may be null, with that day's expenses and
 * exposes its figures with defaults when no record exists. The monthly report fetches the month's
 * records once and computes its totals and status counts in memory.
 */
using EczaneKasaTakip.Models;
using EczaneKasaTakip.Repositories;

namespace EczaneKasaTakip.Services;

public class GunlukRapor
{
    public DateTime Tarih { get; set; }
    public GunSonuMutabakat? Mutabakat { get; set; }
    public IReadOnlyList<Masraf> Masraflar { get; set; } = new List<Masraf>();

    /// <summary>
    /// With no reconciliation these yield 0 or false while Durum stays null, so KasaFarki reads 0
    /// for a day with no record; MutabakatVar separates that case from a truly balanced day.
    /// </summary>
    public decimal OtomasyonTutari => Mutabakat?.OtomasyonTutari ?? 0;
    public decimal SayilanNakit => Mutabakat?.SayilanNakit ?? 0;
    public decimal AcilisNakdi => Mutabakat?.AcilisNakdi ?? 0;
    public decimal DevredenNakit => Mutabakat?.DevredenNakit ?? 0;
    public decimal KrediKarti => Mutabakat?.KrediKarti ?? 0;
    public decimal Eft => Mutabakat?.Eft ?? 0;
    public decimal GiderToplami => Mutabakat?.Giderler ?? 0;
    public decimal VeresiyeToplami => Mutabakat?.Veresiye ?? 0;
    public decimal KasaFarki => Mutabakat?.KasaFarki ?? 0;
    public MutabakatDurumu? Durum => Mutabakat?.Durum;
    public bool Nobetci => Mutabakat?.Nobetci ?? false;
    public bool MutabakatVar => Mutabakat is not null;
}

public class AylikRapor
{
    public int Yil { get; set; }
    public int Ay { get; set; }
    /// <summary>
    /// Records arrive newest first, in the order the repository returns them.
    /// </summary>
    public IReadOnlyList<GunSonuMutabakat> Gunler { get; set; } = new List<GunSonuMutabakat>();

    public decimal ToplamOtomasyon { get; set; }
    public decimal ToplamNakit { get; set; }
    public decimal ToplamKart { get; set; }
    public decimal ToplamEft { get; set; }
    public decimal ToplamGider { get; set; }
    public decimal ToplamVeresiye { get; set; }
    public decimal ToplamFark { get; set; }

    /// <summary>
    /// Durum always returns one of Denk, Eksik or Fazla, so these three counts add up to GunSayisi.
    /// </summary>
    public int DenkGunSayisi { get; set; }
    public int EksikGunSayisi { get; set; }
    public int FazlaGunSayisi { get; set; }
    /// <summary>
    /// Counts only days that have a record, not the calendar days of the month.
    /// </summary>
    public int GunSayisi => Gunler.Count;
}

public class RaporServisi : IRaporServisi
{
    private readonly IMutabakatRepository _mutabakatRepo;
    private readonly IMasrafRepository _masrafRepo;

    public RaporServisi(IMutabakatRepository mutabakatRepo, IMasrafRepository masrafRepo)
    {
        _mutabakatRepo = mutabakatRepo;
        _masrafRepo = masrafRepo;
    }

    public async Task<GunlukRapor> GunlukRaporAsync(DateTime gun)
    {
        // The two queries run one after the other, each finishing before the next starts.
        return new GunlukRapor
        {
            Tarih = gun.Date,
            Mutabakat = await _mutabakatRepo.GunGetirAsync(gun),
            Masraflar = await _masrafRepo.GunGetirAsync(gun)
        };
    }

    public async Task<AylikRapor> AylikRaporAsync(int yil, int ay)
    {
        var baslangic = new DateTime(yil, ay, 1);
        // bitis is the month's last day: for ay 2 in a leap year, 1 March minus one day gives 29
        // February. An ay outside 1–12 makes the DateTime constructor throw.
        var bitis = baslangic.AddMonths(1).AddDays(-1);

        // The repository adds a day to bitis, so records on the last day are included.
        var gunler = await _mutabakatRepo.AralikGetirAsync(baslangic, bitis);

        // ToplamNakit sums counted cash as entered, without subtracting AcilisNakdi. ToplamFark
        // adds signed daily differences, so a +10 shortage and a −10 surplus cancel to 0.
        return new AylikRapor
        {
            Yil = yil,
            Ay = ay,
            Gunler = gunler,
            ToplamOtomasyon = gunler.Sum(g => g.OtomasyonTutari),
            ToplamNakit = gunler.Sum(g => g.SayilanNakit),
            ToplamKart = gunler.Sum(g => g.KrediKarti),
            ToplamEft = gunler.Sum(g => g.Eft),
            ToplamGider = gunler.Sum(g => g.Giderler),
            ToplamVeresiye = gunler.Sum(g => g.Veresiye),
            ToplamFark = gunler.Sum(g => g.KasaFarki),
            DenkGunSayisi = gunler.Count(g => g.Durum == MutabakatDurumu.Denk),
            EksikGunSayisi = gunler.Count(g => g.Durum == MutabakatDurumu.Eksik),
            FazlaGunSayisi = gunler.Count(g => g.Durum == MutabakatDurumu.Fazla),
        };
    }
}
