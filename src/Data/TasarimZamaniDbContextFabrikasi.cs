using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace EczaneKasaTakip.Data;

/// <summary>
/// "dotnet ef migrations add ..." komutu bu sınıfı, uygulamayı çalıştırmadan
/// DbContext oluşturabilmek için kullanır. Uygulamanın kendisi bunu kullanmaz.
/// </summary>
public class TasarimZamaniDbContextFabrikasi : IDesignTimeDbContextFactory<UygulamaDbContext>
{
    /// <summary>
    /// Uses the same connection string from VeritabaniYolu, so design-time tooling targets the same
    /// SQLite file.
    /// </summary>
    public UygulamaDbContext CreateDbContext(string[] args)
    {
        var optionsBuilder = new DbContextOptionsBuilder<UygulamaDbContext>();
        optionsBuilder.UseSqlite(VeritabaniYolu.BaglantiCumlesi);

        return new UygulamaDbContext(optionsBuilder.Options);
    }
}
