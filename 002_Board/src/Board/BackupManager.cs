using System.IO;
using System.Text.Json;
using TackNote;

namespace Board;

// Keeps dated copies of the store files and media folders as restore points. A restore
// takes a 'before-restore' copy first, so it is reversible too. Rotation keeps the
// newest snapshots and removes the older ones.
internal static class BackupManager
{
    /// <summary>
    /// Rotation keeps this many snapshots, counted across automatic, manual and before-restore ones
    /// alike.
    /// </summary>
    private const int Keep = 12;
    private static readonly string[] StoreFiles =
        [NoteStore.File, "local.json", TackNote.Prefs.File];
    private static readonly string[] MediaDirs = [Path.GetFileName(ProjectFiles.ImagesDir), Path.GetFileName(ProjectFiles.VoiceDir)];

    public static string Dir => Path.Combine(NoteStore.Dir, "versions");
    /// <summary>A restore is queued in this file and applied on the next start, before
    /// anything writes the live store.</summary>
    private static string PendingPath => Path.Combine(NoteStore.Dir, "pending-move.txt");
    /// <summary>
    /// Three-part version, so a change in the fourth part alone never counts as an upgrade; an
    /// assembly without a version yields an empty string, which still differs from any stored
    /// marker.
    /// </summary>
    private static string AppVersion => typeof(BackupManager).Assembly.GetName().Version?.ToString(3) ?? "";

    /// <summary>Finishes a queued restore, then snapshots on the first run, after an upgrade,
    /// or when the last automatic snapshot is more than a day old.</summary>
    public static void RunStartupBackup()
    {
        try
        {
            // Runs before the snapshot below, so a restored store is what gets compared and
            // copied.
            ApplyPendingRestore();
            var last = Prefs.Current.LastRunVersion;
            // The version marker alone can miss a snapshot; a daily cadence catches that
            // without nagging on every restart.
            bool stale = Prefs.Current.LastAutoBackup is not { } lastBackup
                      || DateTime.UtcNow - lastBackup > TimeSpan.FromDays(1);
            string? reason = last != AppVersion
                ? last is null ? "first run" : last + " → " + AppVersion
                : stale ? "periodic" : null;
            // With no main store file there is nothing to protect, so no snapshot is taken and the
            // daily clock is not reset.
            if (File.Exists(Path.Combine(NoteStore.Dir, NoteStore.File)) && reason is not null
                && CreateBackup(reason, automatic: true) is not null)
            {
                Rotate();
                Prefs.Current.LastAutoBackup = DateTime.UtcNow;
            }
            // Saved even when no snapshot was taken, so an upgrade is recorded once and a failed
            // snapshot falls back to the daily cadence.
            Prefs.Current.LastRunVersion = AppVersion;
            Prefs.Current.Save();
        }
        catch (Exception ex)
        { Logger.WriteLine("Snapshots unavailable right now: " + ex.Message + " (retrying on the next start)"); }
    }

    /// <summary>Snapshot the current store files and media folders into a new dated folder.
    /// Returns the folder, or null when there was nothing to copy.</summary>
    public static string? CreateBackup(string reason, bool automatic)
    {
        var root = Dir;
        // Minute resolution collides within one launch: the startup snapshot and a manual
        // "Snapshot now" a click later. A suffix keeps every click its own restore point.
        var folder = Path.Combine(root, DateTime.Now.ToString("yyyy-MM-dd HHmm"));
        // Four hex characters from a fresh GUID; the folder name is not used for ordering, the
        // recorded date is.
        if (Directory.Exists(folder)) folder += "-" + Guid.NewGuid().ToString("N")[..4];
        Directory.CreateDirectory(folder);

        int copied = 0;
        foreach (var name in StoreFiles)
        {
            var source = Path.Combine(NoteStore.Dir, name);
            // The folder is new, so copying without overwrite cannot meet an existing file.
            if (File.Exists(source)) { File.Copy(source, Path.Combine(folder, name)); copied++; }
        }
        // Nothing copied: not worth a restore point.
        if (copied == 0) { Directory.Delete(folder, recursive: true); return null; }

        foreach (var dir in MediaDirs)
            CopyDir(Path.Combine(NoteStore.Dir, dir), Path.Combine(folder, dir), overwrite: false);

        // A count of -1 means the copied store file could not be read.
        var meta = new BackupMeta(AppVersion, reason, automatic, DateTime.UtcNow, CountNotes(folder));
        File.WriteAllText(Path.Combine(folder, "meta.json"), JsonSerializer.Serialize(meta));
        Logger.WriteLine($"Snapshot saved: {reason} ({meta.NoteCount} notes)");
        return folder;
    }

    /// <summary>Every snapshot folder, newest first; a folder missing meta (hand-copied in)
    /// still counts, dated by its own timestamp.</summary>
    public static List<BackupEntry> ListBackups()
    {
        if (!Directory.Exists(Dir)) return [];
        var entries = new List<BackupEntry>();
        foreach (var folder in Directory.GetDirectories(Dir))
        {
            BackupMeta? meta = null;
            try { meta = JsonSerializer.Deserialize<BackupMeta>(File.ReadAllText(Path.Combine(folder, "meta.json"))); }
            catch { } // unreadable meta: the folder's own date and a fresh count stand in for it
            // Tag falls back to the folder name and Automatic to true, so a hand-copied folder is
            // rotated like any automatic one.
            meta ??= new BackupMeta("versions.none", Path.GetFileName(folder), Automatic: true,
                                      Directory.GetCreationTimeUtc(folder), CountNotes(folder));
            entries.Add(new BackupEntry(folder, meta));
        }
        // Sorting by recorded date rather than folder name keeps suffixed folders in true order.
        return entries.OrderByDescending(e => e.Meta.Date).ToList();
    }

    /// <summary>Drop snapshots beyond KEEP, newest first.</summary>
    private static void Rotate()
    {
        // Skips the newest Keep entries; one folder that fails to delete does not stop the rest.
        foreach (var entry in ListBackups().Skip(Keep))
        {
            try { Directory.Delete(entry.Folder, recursive: true); }
            catch (Exception ex) { Logger.WriteLine("Couldn't trim an old snapshot: " + ex.Message + " (retrying on the next start)"); }
        }
    }

    /// <summary>Queue a restore; it is applied on the next start.</summary>
    public static void ScheduleRestore(BackupEntry entry)
    {
        var folder = Path.GetFullPath(entry.Folder);
        // Refuse anything that isn't strictly a child of the versions store.
        if (!folder.StartsWith(Path.GetFullPath(Dir) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) return;

        File.WriteAllText(PendingPath, folder);
    }

    /// <summary>Apply a restore queued earlier, before anything writes the live store.</summary>
    private static void ApplyPendingRestore()
    {
        if (!File.Exists(PendingPath)) return;

        var requested = File.ReadAllText(PendingPath).Trim();
        // Deleted before validation and before copying, so a bad or failing request is never
        // retried on every start.
        File.Delete(PendingPath);                          // a move that can't run never sticks around
        var folder = Path.GetFullPath(requested);          // the pending file is data: only honor our own child folders
        if (!folder.StartsWith(Path.GetFullPath(Dir) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
            || !File.Exists(Path.Combine(folder, NoteStore.File)))
        {
            Logger.WriteLine("Discarded an invalid pending restore request");
            return;
        }

        // Taken before any live file is overwritten; if it throws, nothing has been restored yet.
        CreateBackup("before-restore", automatic: false);      // the restore is itself reversible
        foreach (var name in StoreFiles)
        {
            var source = Path.Combine(folder, name);
            var target = Path.Combine(NoteStore.Dir, name);
            if (File.Exists(source)) File.Copy(source, target, overwrite: true);
            else if (name != NoteStore.File && File.Exists(target)) File.Delete(target);
        }
        foreach (var dir in MediaDirs)
        {
            var target = Path.Combine(NoteStore.Dir, dir);
            // Existing media files are kept and only missing ones are added, so media added after
            // the snapshot survives the restore.
            CopyDir(Path.Combine(folder, dir), target, overwrite: false);
        }
        // The settings were read before the restore; the restored file's are the ones in force.
        Prefs.Reload();

        Logger.WriteLine("Restored snapshot " + Path.GetFileName(folder));
        Rotate();
    }

    private static void CopyDir(string source, string target, bool overwrite)
    {
        if (!Directory.Exists(source)) return;
        Directory.CreateDirectory(target);
        foreach (var file in Directory.GetFiles(source))
        {
            var destination = Path.Combine(target, Path.GetFileName(file));
            // With overwrite false, a file of the same name already at the target is left as it
            // is.
            if (overwrite || !File.Exists(destination)) File.Copy(file, destination, overwrite);
        }
    }

    private static int CountNotes(string folder)
    {
        // Any read or parse failure becomes -1 instead of failing the whole listing.
        try { return NoteStore.CountNotesInFile(Path.Combine(folder, NoteStore.File)); }
        catch { return -1; }
    }

    /// <summary>What a snapshot records about itself: the app version, why it was taken,
    /// whether it was automatic, when, and how many notes it holds.</summary>
    public sealed record BackupMeta(
        string Version, string Tag, bool Automatic, DateTime Date, int NoteCount);

    public sealed record BackupEntry(string Folder, BackupMeta Meta);
}
