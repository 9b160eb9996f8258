/*
 * Moves notes in and out as an export folder. Export serializes the notes to JSON and encrypts the
 * JSON with the passphrase. It writes that file next to encrypted copies of each referenced voice
 * memo and image, kept in separate subfolders. Import reads the notes file from a folder or a
 * direct path, picks a decoding by the file's header and deserializes it. For each note whose Id
 * is not in existing, it remaps the bundle id, copies the attachments into project storage and
 * adds the note to imported.
 */
using System.Text.Json;
using App.Markdown;
using App.Resources;
using TackNote;

namespace Board;

/// Exports notes with their voice memos and images into a passphrase-protected
/// bundle folder, and imports such bundles back, skipping notes already present.
internal static class NoteTransfer
{
    public static string ExportNotes(string parentFolder, string passphrase, IReadOnlyList<Note> notes)
    {
        // The folder name is a table prefix, then the local time in a table format, then a table
        // suffix.
        string exportDir = Path.Combine(parentFolder,
            StringTable.CachedString192() + DateTime.Now.ToString(StringTable.CachedString193()) + StringTable.CachedString194());
        Directory.CreateDirectory(exportDir);

        byte[] json = JsonSerializer.SerializeToUtf8Bytes(notes, JsonOptions.Options);
        File.WriteAllBytes(Path.Combine(exportDir, StringTable.CachedString132()),
            SecretBox.EncryptWithPassword(json, passphrase));

        // Memos and images go to separate subfolders and use the same passphrase as the notes
        // file.
        CopyAttachments(notes.SelectMany(note => note.VoiceMemos.Select(memo => memo.Filename)),
            ProjectFiles.VoiceDir, Path.Combine(exportDir, StringTable.CachedString195()), passphrase);
        CopyAttachments(notes.SelectMany(note => note.Images.Select(image => image.Filename)),
            ProjectFiles.ImagesDir, Path.Combine(exportDir, StringTable.CachedString196()), passphrase);
        return exportDir;
    }

    private static void CopyAttachments(IEnumerable<string> filenames, string sourceDir, string targetDir, string passphrase)
    {
        // Distinct copies a file shared by several notes only once. Files missing from the source
        // are skipped, and the target folder is created only when there is data to write.
        foreach (string filename in filenames.Distinct())
        {
            byte[]? data = ProjectFiles.LoadFile(sourceDir, filename);
            if (data == null) continue;

            Directory.CreateDirectory(targetDir);
            // CombinePath can return null for a filename it rejects, and such an attachment is
            // left out of the export.
            string? target = PathHelpers.CombinePath(targetDir, filename);
            if (target != null)
                File.WriteAllBytes(target, SecretBox.EncryptWithPassword(data, passphrase));
        }
    }

    public static ImportResult ImportNotes(string path, string passphrase, ISet<Guid> existing, out List<Note> imported)
    {
        imported = new List<Note>();
        // The path may be an export folder or the notes file itself. Attachments are later looked
        // up in subfolders next to that file.
        string file = Directory.Exists(path) ? Path.Combine(path, StringTable.CachedString132()) : path;
        if (!File.Exists(file)) return ImportResult.Failed;

        byte[] raw = File.ReadAllBytes(file);
        byte[]? json;
        // The header decides the decoding. Password data needs a passphrase, data with the mac
        // header is refused, locally protected data goes through UnprotectLocal, and anything else
        // is read as plain JSON.
        if (SecretBox.HasPassMagic(raw))
        {
            if (string.IsNullOrEmpty(passphrase)) return ImportResult.NeedsPassphrase;
            json = SecretBox.DecryptWithPassword(raw, passphrase);
            // A null result from decryption is reported as a wrong passphrase.
            if (json == null) return ImportResult.WrongPassphrase;
        }
        else
        {
            if (SecretBox.HasMacMagic(raw)) return ImportResult.MacOnly;
            if (SecretBox.HasLocalMagic(raw))
            {
                try
                {
                    json = SecretBox.UnprotectLocal(raw);
                }
                catch
                {
                    return ImportResult.Failed;
                }
            }
            else
            {
                json = raw;
            }
        }

        List<Note>? notes;
        try
        {
            notes = JsonSerializer.Deserialize<List<Note>>(json, JsonOptions.Options);
        }
        catch (Exception ex)
        {
            Logger.WriteLine(StringTable.CachedString197() + ex.Message + StringTable.CachedString124());
            return ImportResult.Failed;
        }
        // A JSON null literal deserializes to null and counts as a failure.
        if (notes == null) return ImportResult.Failed;

        string folder = Path.GetDirectoryName(file)!;
        // Notes already in existing are skipped, so importing the same bundle twice adds nothing.
        // Imported is returned even when no note is new.
        foreach (Note note in notes.Where(note => !existing.Contains(note.Id)))
        {
            RemapOrMarkHomeless(note);
            foreach (VoiceMemo memo in note.VoiceMemos)
            {
                string? source = PathHelpers.CombinePath(Path.Combine(folder, StringTable.CachedString195()), memo.Filename);
                if (source != null)
                    ImportAttachment(source, ProjectFiles.VoiceDir, memo.Filename, passphrase);
            }
            foreach (NoteImage image in note.Images)
            {
                string? source = PathHelpers.CombinePath(Path.Combine(folder, StringTable.CachedString196()), image.Filename);
                if (source != null)
                    ImportAttachment(source, ProjectFiles.ImagesDir, image.Filename, passphrase);
            }
            imported.Add(note);
        }
        return ImportResult.Imported;
    }

    private static void ImportAttachment(string sourcePath, string targetDir, string filename, string passphrase)
    {
        // An attachment already present under the same name is kept and not overwritten.
        if (!File.Exists(sourcePath) || ProjectFiles.FileExists(targetDir, filename)) return;

        byte[] raw = File.ReadAllBytes(sourcePath);
        // Each attachment is decoded by its own header. Password data without a passphrase, a
        // failed decryption and mac data all leave data null, so nothing is saved. An exception
        // from UnprotectLocal is not caught here and reaches the caller of ImportNotes.
        byte[]? data = SecretBox.HasPassMagic(raw)
            ? (passphrase == null ? null : SecretBox.DecryptWithPassword(raw, passphrase))
            : SecretBox.HasLocalMagic(raw)
                ? SecretBox.UnprotectLocal(raw)
                : SecretBox.HasMacMagic(raw) ? null : raw;
        if (data != null)
            ProjectFiles.SaveFile(targetDir, filename, data);
    }

    /// <summary>
    /// Uses the same skips and lookup as RemapOrMarkHomeless, but an id with no mapping is left
    /// unchanged and the note is not marked homeless.
    /// </summary>
    public static void RemapBundleId(Note note)
    {
        if (!note.Anchorless
            && !note.BundleID.EndsWith(StringTable.CachedString198(), StringComparison.OrdinalIgnoreCase)
            && MacToWindows.TryGetValue(note.BundleID, out string? windowsId))
        {
            note.BundleID = windowsId;
        }
    }

    // Notes anchored to an application that has no known counterpart here lose their home.
    private static void RemapOrMarkHomeless(Note note)
    {
        // Anchorless notes and ids ending with the table suffix are kept as they are.
        if (note.Anchorless || note.BundleID.EndsWith(StringTable.CachedString198(), StringComparison.OrdinalIgnoreCase))
            return;

        if (MacToWindows.TryGetValue(note.BundleID, out string? windowsId))
        {
            note.BundleID = windowsId;
            return;
        }
        note.Homeless = true;
    }

    /// <summary>
    /// Case-insensitive lookup from bundle ids to replacement ids, used by both remap methods.
    /// </summary>
    private static readonly Dictionary<string, string> MacToWindows = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        [StringTable.CachedString199()] = StringTable.CachedString200(),
        [StringTable.CachedString201()] = StringTable.CachedString202(),
        [StringTable.CachedString203()] = StringTable.CachedString204(),
        [StringTable.CachedString205()] = StringTable.CachedString206(),
        [StringTable.CachedString207()] = StringTable.CachedString208(),
        [StringTable.CachedString209()] = StringTable.CachedString210(),
        [StringTable.CachedString211()] = StringTable.CachedString212(),
        [StringTable.CachedString213()] = StringTable.CachedString214(),
        [StringTable.CachedString215()] = StringTable.CachedString216(),
        [StringTable.CachedString217()] = StringTable.CachedString218(),
        [StringTable.CachedString219()] = StringTable.CachedString220(),
        [StringTable.CachedString221()] = StringTable.CachedString222(),
        [StringTable.CachedString223()] = StringTable.CachedString224(),
        [StringTable.CachedString225()] = StringTable.CachedString226(),
        [StringTable.CachedString227()] = StringTable.CachedString228(),
        [StringTable.CachedString229()] = StringTable.CachedString230(),
        [StringTable.CachedString231()] = StringTable.CachedString232(),
        [StringTable.CachedString233()] = StringTable.CachedString234(),
        [StringTable.CachedString235()] = StringTable.CachedString236(),
    };

    /// <summary>
    /// Each outcome has an explicit, fixed number.
    /// </summary>
    public enum ImportResult
    {
        Imported = 0,
        NeedsPassphrase = 1,
        WrongPassphrase = 2,
        MacOnly = 3,
        Failed = 4,
    }
}
