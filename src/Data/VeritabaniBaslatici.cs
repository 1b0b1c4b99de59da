using Microsoft.EntityFrameworkCore;

namespace EczaneKasaTakip.Data;

/// <summary>
/// Uygulama baslarken veritabanini hazirlamaktan sorumludur.
/// MigrateAsync dogrudan bir IDbContextFactory ile cagrilir.
/// </summary>
public class VeritabaniBaslatici
{
    private readonly IDbContextFactory<UygulamaDbContext> _fabrika;

    public VeritabaniBaslatici(IDbContextFactory<UygulamaDbContext> fabrika)
    {
        _fabrika = fabrika;
    }

    public async Task HazirlaAsync()
    {
        await using var ctx = await _fabrika.CreateDbContextAsync();
        // Applies any pending migrations and creates the database if needed, so this must finish
        // before other contexts are used.
        await ctx.Database.MigrateAsync();
    }
}
