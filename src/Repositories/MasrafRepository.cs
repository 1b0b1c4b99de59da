/*
 * Reads expense rows for one day or a date range and sums one day's amounts. Each call opens its
 * own short-lived context from the factory and disposes it when the query ends. Every day filter
 * is a half-open window from midnight to the next midnight, so entries stored with a time of day
 * still match.
 */
using EczaneKasaTakip.Data;
using EczaneKasaTakip.Models;
using Microsoft.EntityFrameworkCore;

namespace EczaneKasaTakip.Repositories;

public class MasrafRepository : Repository<Masraf>, IMasrafRepository
{
    public MasrafRepository(IDbContextFactory<UygulamaDbContext> fabrika) : base(fabrika) { }

    public async Task<IReadOnlyList<Masraf>> GunGetirAsync(DateTime gun)
    {
        // Example: a call at 14:30 on some day gives baslangic as that day's 00:00 and bitis as
        // the next day's 00:00; the strict < keeps next-midnight entries out.
        var baslangic = gun.Date;
        var bitis = baslangic.AddDays(1);

        await using var ctx = await Fabrika.CreateDbContextAsync();
        return await ctx.Masraflar.AsNoTracking()
            .Where(m => m.Tarih >= baslangic && m.Tarih < bitis)
            .OrderByDescending(m => m.Tarih)
            .ToListAsync();
    }

    public async Task<IReadOnlyList<Masraf>> AralikGetirAsync(DateTime baslangic, DateTime bitis)
    {
        var bas = baslangic.Date;
        // The end date is inclusive: one day is added to its midnight so the whole last day is
        // covered.
        var bit = bitis.Date.AddDays(1);

        await using var ctx = await Fabrika.CreateDbContextAsync();
        return await ctx.Masraflar.AsNoTracking()
            .Where(m => m.Tarih >= bas && m.Tarih < bit)
            .OrderByDescending(m => m.Tarih)
            .ToListAsync();
    }

    public async Task<decimal> GunlukToplamAsync(DateTime gun)
    {
        var baslangic = gun.Date;
        var bitis = baslangic.AddDays(1);

        await using var ctx = await Fabrika.CreateDbContextAsync();
        // Summing as nullable decimal lets a day with no expenses give null instead of failing;
        // the null becomes 0 below.
        var toplam = await ctx.Masraflar
            .Where(m => m.Tarih >= baslangic && m.Tarih < bitis)
            .SumAsync(m => (decimal?)m.Tutar);

        return toplam ?? 0;
    }
}
