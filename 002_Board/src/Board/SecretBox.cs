using System.Security.Cryptography;
using System.Text;
using App.Resources;

namespace Board;

/// <summary>Encrypts data with Windows DPAPI (per user) or with a password.</summary>
internal static class SecretBox
{
    /// <summary>Magic prefix marking locally protected data.</summary>
    private static readonly byte[] LocalMagic = "TNW1"u8.ToArray();

    /// <summary>Extra entropy mixed into the DPAPI calls.</summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes(StringTable.CachedString564());

    public static bool HasLocalMagic(ReadOnlySpan<byte> data) => data.StartsWith(LocalMagic);

    public static bool HasPassMagic(ReadOnlySpan<byte> data) => data.StartsWith(PassMagic);

    public static bool HasMacMagic(ReadOnlySpan<byte> data) => data.StartsWith("TACKENC1"u8);

    // ---- Password encryption (portable, versioned magic "TACKPWD1") ----

    private static readonly byte[] PassMagic = "TACKPWD1"u8.ToArray();

    /// <summary>PBKDF2-SHA256 iterations for password encryption.</summary>
    private const int Iterations = 200_000;

    /// <summary>
    /// Memoised PBKDF2 derivations, so repeated calls with the same password and salt
    /// skip the costly derivation. In-memory only, bounded; never persisted.
    /// </summary>
    private static readonly Dictionary<string, byte[]> DerivedKeys = new();

    /// <summary>
    /// Returns a 32-byte key, which selects AES-256 for AesGcm.
    /// </summary>
    private static byte[] Derive(string password, byte[] salt)
    {
        // The cache key pairs a hex SHA-256 of the password with the hex salt, so the raw password
        // is not held as a key.
        var key = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)))
                  + Convert.ToHexString(salt);
        // The dictionary is shared across threads, so lookup and insert happen under one lock.
        lock (DerivedKeys)
        {
            if (DerivedKeys.TryGetValue(key, out var cached)) return cached;
            // Once more than 64 entries are held, the whole cache is dropped rather than evicting
            // one entry.
            if (DerivedKeys.Count > 64) DerivedKeys.Clear();
            return DerivedKeys[key] = Rfc2898DeriveBytes.Pbkdf2(
                Encoding.UTF8.GetBytes(password), salt, Iterations,
                HashAlgorithmName.SHA256, 32);
        }
    }

    /// <summary>Local (DPAPI) protection — readable by the current user on this device only.</summary>
    public static byte[] ProtectLocal(byte[] plain)
    {
        // Only the current Windows user on this device can unprotect the result.
        var sealedBytes = ProtectedData.Protect(plain, Entropy, DataProtectionScope.CurrentUser);
        var result = new byte[LocalMagic.Length + sealedBytes.Length];
        var o = 0;
        LocalMagic.CopyTo(result.AsSpan(o, LocalMagic.Length)); o += LocalMagic.Length;
        sealedBytes.CopyTo(result.AsSpan(o, sealedBytes.Length)); o += sealedBytes.Length;
        return result;
    }

    /// <summary>
    /// The caller must first check HasLocalMagic; the magic prefix is sliced off before DPAPI sees
    /// the data.
    /// </summary>
    public static byte[]? UnprotectLocal(byte[] data) =>
        ProtectedData.Unprotect(data[LocalMagic.Length..], Entropy, DataProtectionScope.CurrentUser);

    public static byte[] EncryptWithPassword(byte[] plain, string password) =>
        EncryptWithPasswordAndSalt(plain, password, RandomNumberGenerator.GetBytes(16));

    /// <summary>
    /// Output is magic, salt, nonce, ciphertext, tag; a 16-byte salt and 100-byte input give
    /// 8+16+12+100+16 = 152 bytes.
    /// </summary>
    public static byte[] EncryptWithPasswordAndSalt(byte[] plain, string password, byte[] salt)
    {
        // A fresh 12-byte nonce per call keeps AES-GCM from reusing a nonce, even when the caller
        // passes the same salt.
        var nonce = RandomNumberGenerator.GetBytes(12);
        var key = Derive(password, salt);

        var cipher = new byte[plain.Length];
        var tag = new byte[16];
        using (var aes = new AesGcm(key, 16)) aes.Encrypt(nonce, plain, cipher, tag);

        var result = new List<byte>();
        result.AddRange(PassMagic);
        result.AddRange(salt);
        result.AddRange(nonce);
        result.AddRange(cipher);
        result.AddRange(tag);
        return result.ToArray();
    }

    /// <summary>Returns plain bytes, or <c>null</c> on a wrong password / corrupt blob.</summary>
    public static byte[]? DecryptWithPassword(byte[] data, string password)
    {
        // The minimum length is magic plus 16-byte salt, 12-byte nonce and 16-byte tag, so an
        // empty message is still a valid 52-byte blob.
        if (!HasPassMagic(data) || data.Length < PassMagic.Length + 16 + 12 + 16) return null;
        var blob = data.AsSpan(PassMagic.Length);
        // Layout after the magic matches EncryptWithPasswordAndSalt: salt, nonce, ciphertext, tag,
        // with the tag taken from the end.
        var salt = blob[..16];
        var nonce = blob[16..28];
        var cipher = blob[28..^16];
        var tag = blob[^16..];
        var plain = new byte[cipher.Length];
        try
        {
            var key = Derive(password, salt.ToArray());
            using var aes = new AesGcm(key, 16);
            aes.Decrypt(nonce, cipher, tag, plain);
            return plain;
        }
        catch (AuthenticationTagMismatchException)
        {
            // A wrong password and tampered data both fail the tag check and are reported the same
            // way.
            return null;
        }
    }
}
