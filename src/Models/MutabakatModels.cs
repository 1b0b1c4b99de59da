namespace EczaneKasaTakip.Models;

/// <summary>
/// Bir güne ait gün sonu muhasebe mutabakatını tutar.
/// </summary>
public class GunSonuMutabakat
{
    public int Id { get; set; }

    /// <summary>Mutabakatın ait olduğu gün (saat bilgisi yok sayılır).</summary>
    public DateTime Tarih { get; set; }

    /// <summary>Gerçekte sayılan fiziksel nakit (kasadaki toplam para).</summary>
    public decimal SayilanNakit { get; set; }

    /// <summary>O günün başındaki nakit (kasa sayımından düşülür).</summary>
    public decimal AcilisNakdi { get; set; }

    /// <summary>Önceki günden kasaya devreden nakit. Kasada kalmış demektir — ciroya dahil edilmez.</summary>
    public decimal DevredenNakit { get; set; }

    /// <summary>Kredi kartı ile alınan tutar.</summary>
    public decimal KrediKarti { get; set; }

    /// <summary>EFT ile alınan tutar.</summary>
    public decimal Eft { get; set; }

    /// <summary>Otomasyondaki günlük toplam satış.</summary>
    public decimal OtomasyonTutari { get; set; }

    /// <summary>O gün yapılan toplam nakit gider.</summary>
    public decimal Giderler { get; set; }

    /// <summary>Günlük toplam veresiye satışı.</summary>
    public decimal Veresiye { get; set; }

    /// <summary>Farkın ya da günün genel açıklaması.</summary>
    public string? Aciklama { get; set; }

    /// <summary>Gün nöbetçi eczane olarak mı çalışıldı?</summary>
    public bool Nobetci { get; set; }

    /// <summary>
    /// Time the record was created, separate from Tarih, which is the business day.
    /// </summary>
    public DateTime OlusturmaTarihi { get; set; }

    /// <summary>
    /// Kasada olması gereken tutarın karşılaştırılmasındaki fark.
    /// Pozitif ise kasada otomasyona göre eksik para var demektir.
    /// </summary>
    public decimal KasaFarki =>
        OtomasyonTutari - (SayilanNakit - AcilisNakdi) - KrediKarti - Eft - Giderler - Veresiye;

    public MutabakatDurumu Durum
    {
        get
        {
            var fark = KasaFarki;
            // Differences below half a cent count as balanced. Exactly 0.005 counts as short or
            // over.
            if (Math.Abs(fark) < 0.005m) return MutabakatDurumu.Denk;
            return fark > 0 ? MutabakatDurumu.Eksik : MutabakatDurumu.Fazla;
        }
    }
}

public class Masraf
{
    public int Id { get; set; }
    public DateTime Tarih { get; set; }
    public MasrafKategorisi Kategori { get; set; }
    public decimal Tutar { get; set; }
    public string? Aciklama { get; set; }
    public DateTime OlusturmaTarihi { get; set; }
}
