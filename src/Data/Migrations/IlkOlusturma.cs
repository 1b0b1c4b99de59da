/*
 * Builds the first database schema: Up creates the reconciliation table Mutabakatlar and the
 * expense table Masraflar with their date indexes, and Down drops both. BuildTargetModel records
 * the model as it stands right after Up. The id in the Migration attribute is the name a caller
 * passes to migrate to exactly this state. Money columns are declared decimal(18,2), dates are
 * TEXT, and the one flag is an INTEGER.
 */
using System;
using EczaneKasaTakip.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace EczaneKasaTakip.Data.Migrations;

/// <summary>
/// İlk şema: Mutabakatlar ve Masraflar tabloları. Açılış ve devreden nakit sütunlarını
/// sonraki AcilisDevirNakdi göçü ekler.
/// </summary>
[DbContext(typeof(UygulamaDbContext))]
[Migration("20260601100000_IlkOlusturma")]
public class IlkOlusturma : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Id is an INTEGER primary key with SQLite AUTOINCREMENT, so an id freed by a delete is
        // not handed out again. Every column but Aciklama is NOT NULL with no default, so a
        // hand-written INSERT must give each of them.
        migrationBuilder.CreateTable(
            name: "Mutabakatlar",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                Tarih = table.Column<DateTime>(type: "TEXT", nullable: false),
                SayilanNakit = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                KrediKarti = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                Eft = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                OtomasyonTutari = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                Giderler = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                Veresiye = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                Aciklama = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                Nobetci = table.Column<bool>(type: "INTEGER", nullable: false),
                OlusturmaTarihi = table.Column<DateTime>(type: "TEXT", nullable: false)
            },
            constraints: table => table.PrimaryKey("PK_Mutabakatlar", x => x.Id));

        // Kategori is stored as a plain number, so what a stored row means depends on the
        // numbering of the category values in the model.
        migrationBuilder.CreateTable(
            name: "Masraflar",
            columns: table => new
            {
                Id = table.Column<int>(type: "INTEGER", nullable: false)
                    .Annotation("Sqlite:Autoincrement", true),
                Tarih = table.Column<DateTime>(type: "TEXT", nullable: false),
                Kategori = table.Column<int>(type: "INTEGER", nullable: false),
                Tutar = table.Column<decimal>(type: "decimal(18,2)", nullable: false),
                Aciklama = table.Column<string>(type: "TEXT", maxLength: 1000, nullable: true),
                OlusturmaTarihi = table.Column<DateTime>(type: "TEXT", nullable: false)
            },
            constraints: table => table.PrimaryKey("PK_Masraflar", x => x.Id));

        // One reconciliation per day; many expenses per day.
        migrationBuilder.CreateIndex(
            name: "IX_Mutabakatlar_Tarih",
            table: "Mutabakatlar",
            column: "Tarih",
            unique: true);

        // Not unique, because a day may have many expenses; lookups by Tarih can use it.
        migrationBuilder.CreateIndex(
            name: "IX_Masraflar_Tarih",
            table: "Masraflar",
            column: "Tarih");
    }

    /// <summary>
    /// Reverses Up and loses all rows. Neither table references the other, so the drop order does
    /// not matter, and each index goes with its table.
    /// </summary>
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.DropTable(name: "Mutabakatlar");
        migrationBuilder.DropTable(name: "Masraflar");
    }

    /// <summary>
    /// Model state once this migration is applied: the snapshot's entities without AcilisNakdi and
    /// DevredenNakit.
    /// </summary>
    protected override void BuildTargetModel(ModelBuilder modelBuilder)
    {
        modelBuilder.HasAnnotation("ProductVersion", "9.0.6");

        modelBuilder.Entity("EczaneKasaTakip.Models.GunSonuMutabakat", b =>
        {
            b.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
            b.Property<string>("Aciklama").HasMaxLength(1000).HasColumnType("TEXT");
            b.Property<decimal>("Eft").HasColumnType("decimal(18,2)");
            b.Property<decimal>("Giderler").HasColumnType("decimal(18,2)");
            b.Property<decimal>("KrediKarti").HasColumnType("decimal(18,2)");
            // The bool is kept in an INTEGER column; SQLite holds true as 1 and false as 0.
            b.Property<bool>("Nobetci").HasColumnType("INTEGER");
            b.Property<DateTime>("OlusturmaTarihi").HasColumnType("TEXT");
            b.Property<decimal>("OtomasyonTutari").HasColumnType("decimal(18,2)");
            b.Property<decimal>("SayilanNakit").HasColumnType("decimal(18,2)");
            // DateTime goes into a TEXT column, so comparisons and the index on Tarih work on the
            // stored text.
            b.Property<DateTime>("Tarih").HasColumnType("TEXT");
            b.Property<decimal>("Veresiye").HasColumnType("decimal(18,2)");
            b.HasKey("Id");
            // Unique on the exact stored Tarih value. It gives one reconciliation per day only
            // while every Tarih is written as the date at midnight; two different times on one day
            // would both be accepted.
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
            // Not unique, matching IX_Masraflar_Tarih as created in Up.
            b.HasIndex("Tarih");
            b.ToTable("Masraflar");
        });
    }
}
