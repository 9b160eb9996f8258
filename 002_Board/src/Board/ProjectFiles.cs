using App.Markdown;
using App.Resources;

namespace Board;

/// <summary>
/// Attached assets stored as encrypted files in the store's images and voice
/// folders, named by hash. Bytes hit disk encrypted (DPAPI) and are decrypted
/// when read. Files without the local magic are read as plain bytes.
/// </summary>
internal static class ProjectFiles
{
    /// <summary>The store folder's images subdirectory.</summary>
    public static string ImagesDir => Path.Combine(NoteStore.Dir, StringTable.CachedString196());

    /// <summary>The store folder's voice-note subdirectory.</summary>
    public static string VoiceDir => Path.Combine(NoteStore.Dir, StringTable.CachedString195());

    public static void SaveFile(string dir, string hash, byte[] bytes)
    {
        // A null path means the hash could not be joined to the folder, so nothing is written.
        string? path = PathHelpers.CombinePath(dir, hash);
        if (path is null) { Logger.WriteLine(StringTable.CachedString565()); return; }
        Directory.CreateDirectory(dir);
        // Assets are always written DPAPI-protected with the local magic prefix.
        File.WriteAllBytes(path, SecretBox.ProtectLocal(bytes));
    }

    public static byte[]? LoadFile(string dir, string hash)
    {
        string? path = PathHelpers.CombinePath(dir, hash);
        if (path is null) return null;
        if (!File.Exists(path)) return null;
        var data = File.ReadAllBytes(path);
        try
        {
            // Data without the local magic is returned as plain bytes unchanged.
            return SecretBox.HasLocalMagic(data) ? SecretBox.UnprotectLocal(data)! : data;
        }
        catch (Exception ex)
        {
            Logger.WriteLine($"{StringTable.CachedString566()}{hash}{StringTable.CachedString476()}{ex.Message}{StringTable.CachedString124()}");
            return null;
        }
    }

    public static bool FileExists(string dir, string hash)
    {
        var path = PathHelpers.CombinePath(dir, hash);
        return path is not null && File.Exists(path);
    }

    /// <summary>Delete one stored asset (image or voice) by hash.</summary>
    public static void DeleteFile(string dir, string hash)
    {
        var path = PathHelpers.CombinePath(dir, hash);
        if (path is null) return;
        // Deletion is best effort; a locked file or any other error is ignored.
        try { File.Delete(path); } catch { /* already gone / locked */ }
    }
}
