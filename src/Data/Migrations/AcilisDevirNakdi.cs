/*
 * An Entity Framework Core migration that adds two required decimal columns, AcilisNakdi and
 * DevredenNakit, to the Mutabakatlar table and drops them on rollback. BuildTargetModel records
 * the full model of both entities as it stands after this step, and EF uses that to compare
 * against later model changes.
 */
using System;
using EczaneKasaTakip.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace EczaneKasaTakip.Data.Migrations;

/// <summary>
/// Ties the migration to UygulamaDbContext. The ID in the Migration attribute sets its place in the
/// order in which migrations are applied.
/// </summary>
[DbContext(typeof(UygulamaDbContext))]
[Migration("20260618130000_AcilisDevirNakdi")]
public class AcilisDevirNakdi : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The column is non-nullable with a default of 0, so rows already in the table get 0
        // instead of making the column add fail.
        migrationBuilder.AddColumn<decimal>(
            name: "AcilisNakdi",
            table: "Mutabakatlar",
            type: "decimal(18,2)",
            nullable: false,
            defaultValue: 0m);

        migrationBuilder.AddColumn<decimal>(
            name: "DevredenNakit",
            table: "Mutabakatlar",
            type: "decimal(18,2)",
            nullable: false,
            defaultValue: 0m);
    }

    /// <summary>
    /// Dropping the columns discards any values stored in them, and running Up again restores them
    /// only as 0.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropColumn(name: "AcilisNakdi", table: "Mutabakatlar");
        migrationBuilder.DropColumn(name: "DevredenNakit", table: "Mutabakatlar");
    }

    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
        modelBuilder.HasAnnotation("ProductVersion", "9.0.6");

        modelBuilder.Entity("EczaneKasaTakip.Models.GunSonuMutabakat", b =>
        {
            b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
            b.Property<string>("Aciklama").HasMaxLength(1000).HasColumnType("TEXT");
            // decimal(18,2) keeps two fraction digits, which matches the two kuruş digits the
            // money box allows.
            b.Property<decimal>("AcilisNakdi").HasColumnType("decimal(18,2)");
            b.Property<decimal>("DevredenNakit").HasColumnType("decimal(18,2)");
            b.Property<decimal>("Eft").HasColumnType("decimal(18,2)");
            b.Property<decimal>("Giderler").HasColumnType("decimal(18,2)");
            b.Property<decimal>("KrediKarti").HasColumnType("decimal(18,2)");
            // Booleans are stored in an INTEGER column and DateTime values in TEXT columns.
            b.Property<bool>("Nobetci").HasColumnType("INTEGER");
            b.Property<DateTime>("OlusturmaTarihi").HasColumnType("TEXT");
            b.Property<decimal>("OtomasyonTutari").HasColumnType("decimal(18,2)");
            b.Property<decimal>("SayilanNakit").HasColumnType("decimal(18,2)");
            b.Property<DateTime>("Tarih").HasColumnType("TEXT");
            b.Property<decimal>("Veresiye").HasColumnType("decimal(18,2)");
            b.HasKey("Id");
            // Unique index, so two reconciliation rows with the same Tarih value cannot be saved.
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
            // Non-unique index, so several expenses may share one date.
            b.HasIndex("Tarih");
            b.ToTable("Masraflar");
        });
    }
}
