/*
 * Sets up the Entity Framework Core context with two tables, day-end reconciliations and expenses.
 * OnModelCreating stores money amounts as decimal(18,2) and caps descriptions at 1000 characters.
 * It leaves the computed KasaFarki and Durum values out of the schema and allows only one
 * reconciliation per date.
 */
using EczaneKasaTakip.Models;
using Microsoft.EntityFrameworkCore;

namespace EczaneKasaTakip.Data;

public class UygulamaDbContext : DbContext
{
    public UygulamaDbContext(DbContextOptions<UygulamaDbContext> secenekler)
        : base(secenekler)
    {
    }

    public DbSet<GunSonuMutabakat> Mutabakatlar => Set<GunSonuMutabakat>();
    public DbSet<Masraf> Masraflar => Set<Masraf>();

    protected override void OnModelCreating(ModelBuilder model)
    {
        base.OnModelCreating(model);

        model.Entity<GunSonuMutabakat>(e =>
        {
            e.HasKey(m => m.Id);
            // decimal(18,2) gives every amount 18 significant digits, two of them after the point.
            e.Property(m => m.SayilanNakit).HasColumnType("decimal(18,2)");
            e.Property(m => m.AcilisNakdi).HasColumnType("decimal(18,2)");
            e.Property(m => m.DevredenNakit).HasColumnType("decimal(18,2)");
            e.Property(m => m.KrediKarti).HasColumnType("decimal(18,2)");
            e.Property(m => m.Eft).HasColumnType("decimal(18,2)");
            e.Property(m => m.OtomasyonTutari).HasColumnType("decimal(18,2)");
            e.Property(m => m.Giderler).HasColumnType("decimal(18,2)");
            e.Property(m => m.Veresiye).HasColumnType("decimal(18,2)");
            e.Property(m => m.Aciklama).HasMaxLength(1000);
            // Ignored members get no column, so queries that use them cannot be translated to SQL.
            e.Ignore(m => m.KasaFarki);
            e.Ignore(m => m.Durum);
            // A second reconciliation with an equal Tarih value is rejected by the database on
            // save.
            e.HasIndex(m => m.Tarih).IsUnique();
        });

        model.Entity<Masraf>(e =>
        {
            e.HasKey(m => m.Id);
            e.Property(m => m.Tutar).HasColumnType("decimal(18,2)");
            e.Property(m => m.Aciklama).HasMaxLength(1000);
            // The enum is saved as its integer value, so renumbering its members changes the
            // meaning of existing rows.
            e.Property(m => m.Kategori).HasConversion<int>();
            // This index is not unique: many expenses can share one date, and the index speeds
            // date lookups.
            e.HasIndex(m => m.Tarih);
        });
    }
}
