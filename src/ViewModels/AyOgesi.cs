/*
 * Pairs a month number with its display name, as an immutable record.
 */
namespace EczaneKasaTakip.ViewModels;

public record AyOgesi(int No, string Ad);
