/*
 * Entity Framework Core's snapshot of the current UygulamaDbContext model, describing the
 * Mutabakatlar and Masraflar tables with their columns, keys and indexes. When a new migration is
 * added, EF diffs the live model against this snapshot. It matches the target model recorded in
 * AcilisDevirNakdi property for property, and it must stay in step with the migrations.
 */
using System;
using EczaneKasaTakip.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
#nullable disable

namespace EczaneKasaTakip.Data.Migrations;

/// <summary>
/// Binds the snapshot to UygulamaDbContext so EF uses it for that context.
/// </summary>
[DbContext(typeof(UygulamaDbContext))]
class UygulamaDbContextModelSnapshot : ModelSnapshot
{
    protected override void BuildModel(ModelBuilder modelBuilder)
    {
        modelBuilder.HasAnnotation("ProductVersion", "9.0.6");

        modelBuilder.Entity("EczaneKasaTakip.Models.GunSonuMutabakat", b =>
        {
            b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
            b.Property<string>("Aciklama").HasMaxLength(1000).HasColumnType("TEXT");
            // The two columns added by AcilisDevirNakdi appear here as well. Removing them from
            // the snapshot would make the next migration add them again.
            b.Property<decimal>("AcilisNakdi").HasColumnType("decimal(18,2)");
            b.Property<decimal>("DevredenNakit").HasColumnType("decimal(18,2)");
            b.Property<decimal>("Eft").HasColumnType("decimal(18,2)");
            b.Property<decimal>("Giderler").HasColumnType("decimal(18,2)");
            b.Property<decimal>("KrediKarti").HasColumnType("decimal(18,2)");
            b.Property<bool>("Nobetci").HasColumnType("INTEGER");
            b.Property<DateTime>("OlusturmaTarihi").HasColumnType("TEXT");
            b.Property<decimal>("OtomasyonTutari").HasColumnType("decimal(18,2)");
            b.Property<decimal>("SayilanNakit").HasColumnType("decimal(18,2)");
            b.Property<DateTime>("Tarih").HasColumnType("TEXT");
            b.Property<decimal>("Veresiye").HasColumnType("decimal(18,2)");
            b.HasKey("Id");
            // Tarih is unique for reconciliations but not for the expenses below.
            b.HasIndex("Tarih").IsUnique();
            b.ToTable("Mutabakatlar");
        });

        modelBuilder.Entity("EczaneKasaTakip.Models.Masraf", b =>
        {
            b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
            b.Property<string>("Aciklama").HasMaxLength(1000).HasColumnType("TEXT");
            b.Property<int>("Kategori").HasColumnType("INTEGER");
            b.Property<DateTime>("OlusturmaTarihi").HasColumnType("TEXT");
            b.Property<DateTime>("Tarih").HasColumnType("TEXT");
            b.Property<decimal>("Tutar").HasColumnType("decimal(18,2)");
            b.HasKey("Id");
            b.HasIndex("Tarih");
            b.ToTable("Masraflar");
        });
    }
}
