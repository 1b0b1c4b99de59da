/*
 * Queries end-of-day reconciliation records by day, by date range, for the latest record before a
 * day, and for the newest N records. Each method creates and disposes its own context and reads
 * without change tracking, so the returned objects are not attached to any context.
 */
using EczaneKasaTakip.Data;
using EczaneKasaTakip.Models;
using Microsoft.EntityFrameworkCore;

namespace EczaneKasaTakip.Repositories;

public class MutabakatRepository : Repository<GunSonuMutabakat>, IMutabakatRepository
{
    public MutabakatRepository(IDbContextFactory<UygulamaDbContext> fabrika) : base(fabrika) { }

    public async Task<GunSonuMutabakat?> GunGetirAsync(DateTime gun)
    {
        var baslangic = gun.Date;
        var bitis = baslangic.AddDays(1);

        await using var ctx = await Fabrika.CreateDbContextAsync();
        // Returns null when the day has no record.
        return await ctx.Mutabakatlar.AsNoTracking()
            .FirstOrDefaultAsync(m => m.Tarih >= baslangic && m.Tarih < bitis);
    }

    public async Task<GunSonuMutabakat?> OncekiKayitGetirAsync(DateTime gun)
    {
        // Only the midnight of gun is used, so a record on that day itself is excluded; the newest
        // strictly earlier record comes back, or null if none exists.
        var baslangic = gun.Date;

        await using var ctx = await Fabrika.CreateDbContextAsync();
        return await ctx.Mutabakatlar.AsNoTracking()
            .Where(m => m.Tarih < baslangic)
            .OrderByDescending(m => m.Tarih)
            .FirstOrDefaultAsync();
    }

    public async Task<IReadOnlyList<GunSonuMutabakat>> AralikGetirAsync(DateTime baslangic, DateTime bitis)
    {
        var bas = baslangic.Date;
        // Adding one day to the end date's midnight makes the range include the whole last day.
        var bit = bitis.Date.AddDays(1);

        await using var ctx = await Fabrika.CreateDbContextAsync();
        return await ctx.Mutabakatlar.AsNoTracking()
            .Where(m => m.Tarih >= bas && m.Tarih < bit)
            .OrderByDescending(m => m.Tarih)
            .ToListAsync();
    }

    /// <summary>
    /// adet caps the count, newest first; zero yields an empty list.
    /// </summary>
    public async Task<IReadOnlyList<GunSonuMutabakat>> SonKayitlarAsync(int adet)
    {
        await using var ctx = await Fabrika.CreateDbContextAsync();
        return await ctx.Mutabakatlar.AsNoTracking()
            .OrderByDescending(m => m.Tarih)
            .Take(adet)
            .ToListAsync();
    }
}
