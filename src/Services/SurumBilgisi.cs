/*
 * Immutable record carrying a version string, its download URL and release notes.
 */
namespace EczaneKasaTakip.Services;

public record SurumBilgisi(string Surum, string IndirmeUrl, string Notlar);
