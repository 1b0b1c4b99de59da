/*
 * Enumerations for expense categories and reconciliation outcomes. Their [Description] texts are
 * what EnumYardimcisi.Aciklama returns for display.
 */
using System.ComponentModel;

namespace EczaneKasaTakip.Models;

/// <summary>Masraf kategorileri – [Description] değerleri ekranda görünür.</summary>
public enum MasrafKategorisi
{
    [Description("Personel")] Personel,
    [Description("Elektrik")] Elektrik,
    [Description("Su")] Su,
    [Description("İnternet")] Internet,
    [Description("Kargo")] Kargo,
    [Description("Temizlik")] Temizlik,
    [Description("Yemek")] Yemek,
    [Description("Kırtasiye")] Kirtasiye,
    [Description("Diğer")] Diger
}

/// <summary>Gün-sonu mutabakat sonucu.</summary>
public enum MutabakatDurumu
{
    /// <summary>
    /// Denk has the value 0, so it is the default of an unset status, and DurumFircaConverter shows
    /// it in green.
    /// </summary>
    [Description("Kasa Denk")] Denk,
    [Description("Kasa Eksiği")] Eksik,
    [Description("Kasa Fazlası")] Fazla
}
