/*
 * Checks an offline license. A key is a Base64 ECDSA signature over this machine's device code,
 * verified against the embedded public key. The device code is built once from the machine GUID,
 * hashed with SHA-256 and written as 16 Base32 characters in four dash-separated groups.
 * Etkinlestir saves a key only after it verifies, and LisansliMi verifies the stored key again on
 * each read.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace EczaneKasaTakip.Services;

/// <summary>
/// Çevrimdışı lisans denetimi. Lisans anahtarı, cihaz kodunun ECDSA (P-256, SHA256)
/// imzasıdır ve gömülü genel anahtarla doğrulanır.
///
/// Cihaz kodu: Windows MachineGuid tabanlı Crockford Base32; CPU ID kullanılmaz.
/// </summary>
public class LisansServisi : ILisansServisi
{
    // Lisans imzalarını doğrulayan genel anahtar (SubjectPublicKeyInfo, Base64)
    private const string GenelAnahtar =
        "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAExZv98sWDr60bOaMu85HW0vMYHKQ9MTdHrLMSeuTcpuf3/wdaBJqObGOUfVZxe3NmFkFOm7lffAiWkoMZ7a2fAQ==";

    private readonly IAyarServisi _ayar;
    private string? _cihazKodu;

    public LisansServisi(IAyarServisi ayar)
    {
        _ayar = ayar;
    }

    /// <summary>
    /// Computed on first use and cached for the instance, so the registry read and hashing happen
    /// once.
    /// </summary>
    public string CihazKodu => _cihazKodu ??= Hesapla();

    public bool LisansliMi => Dogrula(_ayar.LisansAnahtari);

    /// <summary>
    /// Anahtarı denetler; geçerliyse ayarlara kaydeder.
    /// </summary>
    public bool Etkinlestir(string anahtar)
    {
        // A null key becomes empty and is rejected by Dogrula; trimming before saving means the
        // stored text is the same text that was verified.
        anahtar = (anahtar ?? string.Empty).Trim();

        if (!Dogrula(anahtar))
            return false;

        _ayar.LisansAnahtari = anahtar;
        _ayar.Kaydet();
        return true;
    }

    private bool Dogrula(string anahtar)
    {
        if (string.IsNullOrWhiteSpace(anahtar))
            return false;

        try
        {
            // Malformed Base64 throws into the catch below, so callers get false instead of an
            // exception.
            var imza = Convert.FromBase64String(anahtar.Trim());

            using var ecdsa = ECDsa.Create();
            ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(GenelAnahtar), out _);
            // The signed data is the UTF-8 text of the dashed device code, so a key verifies only
            // on a machine that produces the same code.
            var veri = Encoding.UTF8.GetBytes(CihazKodu);

            return ecdsa.VerifyData(veri, imza, HashAlgorithmName.SHA256);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// SHA256(MachineGuid) -> 80 bit -> Crockford Base32 (tire gruplar). CPU ID kullanmaz.
    /// </summary>
    private static string Hesapla()
    {
        var volString = MakineGuid();
        using var sha = SHA256.Create();
        var hash = sha.ComputeHash(Encoding.UTF8.GetBytes("EKTS:" + volString));
        return Base32Bicimle(hash);
    }

    private static string MakineGuid()
    {
        try
        {
            // The 64-bit registry view is opened explicitly so a 32-bit process reads the same
            // MachineGuid as a 64-bit one.
            using var key = RegistryKey.OpenBaseKey(
                RegistryHive.LocalMachine, RegistryView.Registry64)
                .OpenSubKey(@"SOFTWARE\Microsoft\Cryptography");
            if (key?.GetValue("MachineGuid") is string guid && guid.Length > 0)
                return guid;
        }
        catch
        {
            // yoksay; aşağıda alternatif kullanılır
        }

        // Fallback when the GUID is missing or unreadable; the device code then depends on the
        // computer name and changes if the computer is renamed.
        return Environment.MachineName;
    }

    private static string Base32Bicimle(byte[] veri)
    {
        var sb = new StringBuilder();
        int bitBuffer = veri[0];
        int bitsInBuffer = 8;
        int index = 1;

        // Each pass emits 5 bits, so 16 characters use 80 bits, the first 10 bytes of the 32-byte
        // hash. Example: a first byte of 0xA5 (10100101) gives 10100 = 20, which is M in the
        // alphabet, and leaves 3 bits for the next pass.
        while (sb.Length < 16)
        {
            if (bitsInBuffer < 5)
            {
                // Older bits are eventually shifted out of the int, but only the low bitsInBuffer
                // bits are ever read, so the result is unaffected.
                bitBuffer = (bitBuffer << 8) | (index < veri.Length ? veri[index++] : 0);
                bitsInBuffer += 8;
            }

            int bolum = (bitBuffer >> (bitsInBuffer - 5)) & 0x1F;
            bitsInBuffer -= 5;
            sb.Append(Base32Alfabe[bolum]);
        }

        var ham = sb.ToString();
        return $"{ham[..4]}-{ham[4..8]}-{ham[8..12]}-{ham[12..16]}";
    }

    private const string Base32Alfabe = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";
}
