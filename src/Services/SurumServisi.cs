/*
 * Downloads a JSON version file and returns update details only when its version is newer than the
 * running assembly's. One static HttpClient with an 8-second timeout serves every call. Network
 * errors, timeouts and malformed JSON are swallowed, so null means either no update or a failed
 * check.
 */
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace EczaneKasaTakip.Services;

/// <summary>Uzak sürüm dosyasını okur ve kurulu sürümle karşılaştırır.</summary>
public class SurumServisi : ISurumServisi
{
    private const string SurumUrl = "https://surum.example/surum.json";
    /// <summary>
    /// Static so the same client is reused across checks instead of one per call.
    /// </summary>
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromSeconds(8) };

    public async Task<SurumBilgisi?> KontrolEtAsync()
    {
        try
        {
            var metin = await Http.GetStringAsync(SurumUrl);
            var dto = JsonSerializer.Deserialize<SurumDto>(
                metin, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

            if (dto is null || string.IsNullOrWhiteSpace(dto.Surum))
            {
                return null;
            }

            // TryParse needs at least major.minor, so a bare "1" fails and yields null.
            if (!Version.TryParse(dto.Surum, out var uzak))
            {
                return null;
            }

            var kurulu = Assembly.GetExecutingAssembly().GetName().Version ?? new Version(0, 0, 0);

            // Yalnızca gerçekten daha yeniyse bildir.
            if (Karsilastir(uzak) > Karsilastir(kurulu))
            {
                // The raw remote string is returned, not the normalized version; a missing URL or
                // notes become empty strings.
                return new SurumBilgisi(dto.Surum, dto.IndirmeUrl ?? string.Empty, dto.Notlar ?? string.Empty);
            }
        }
        catch
        {
            // Ağ yoksa veya sunucu erişilemiyorsa sessizce geç; uygulama açık kalsın.
        }

        return null;
    }

    // Yalnızca Major.Minor.Patch'i karşılaştır (ör. 1.0.0).
    private static Version Karsilastir(Version v) => new(v.Major, v.Minor, Math.Max(0, v.Build));

    /// <summary>
    /// Keys match by the JsonPropertyName attributes and, through the options, case-insensitively.
    /// </summary>
    private class SurumDto
    {
        /// <summary>
        /// An absent key leaves Surum empty, which the whitespace check turns into null.
        /// </summary>
        [JsonPropertyName("surum")] public string Surum { get; set; } = string.Empty;
        [JsonPropertyName("indirmeUrl")] public string? IndirmeUrl { get; set; }
        [JsonPropertyName("notlar")] public string? Notlar { get; set; }
    }
}
