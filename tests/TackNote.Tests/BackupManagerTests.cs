using Board;
using Xunit;

namespace TackNote.Tests;

// NoteStore.Dir is fixed on first use, so these tests work in it ($XDG_CONFIG_HOME/slot356 here) and clear what they make.
[Collection("Shared")]
public class BackupManagerTests : IDisposable
{
    private static readonly string Notes = Path.Combine(NoteStore.Dir, NoteStore.File);
    private static readonly string Local = Path.Combine(NoteStore.Dir, "local.json");
    private static readonly string PrefsPath = Path.Combine(NoteStore.Dir, Prefs.File);
    private static readonly string Pending = Path.Combine(NoteStore.Dir, "pending-move.txt");
    private static readonly string Outside = Path.Combine(NoteStore.Dir, "versions-elsewhere");
    /// <summary>
    /// Kept as raw bytes so Dispose can put the prefs file back exactly; null means there was none,
    /// and Dispose deletes the file these tests write.
    /// </summary>
    private readonly byte[]? _prefsFile = File.Exists(PrefsPath) ? File.ReadAllBytes(PrefsPath) : null;
    private readonly (string?, DateTime?, List<string>) _prefs = (Prefs.Current.LastRunVersion, Prefs.Current.LastAutoBackup, Prefs.Current.Projects);

    public BackupManagerTests()
    {
        // NoteStore.Dir is shared and fixed, so leftovers of an earlier failed run are cleared
        // first.
        Clear();
        Directory.CreateDirectory(NoteStore.Dir);
    }

    public void Dispose()
    {
        Clear();
        (Prefs.Current.LastRunVersion, Prefs.Current.LastAutoBackup, Prefs.Current.Projects) = _prefs;
        if (_prefsFile is null) File.Delete(PrefsPath); else File.WriteAllBytes(PrefsPath, _prefsFile);
    }

    private static void Clear()
    {
        // File.Delete does nothing for a missing file, but Directory.Delete throws, hence the
        // Exists check below.
        foreach (string file in new[] { Notes, Local, Pending }) File.Delete(file);
        foreach (string dir in new[] { BackupManager.Dir, ProjectFiles.ImagesDir, ProjectFiles.VoiceDir, Outside })
            if (Directory.Exists(dir)) Directory.Delete(dir, recursive: true);
    }

    [Fact]
    public void AScheduledRestore_IsAppliedAtTheNextStart_WithItsMediaAndSettings()
    {
        Prefs.Current.Projects = ["Inbox", "Kept"];
        Prefs.Current.Save();
        string oldImage = Path.Combine(ProjectFiles.ImagesDir, "a"), newVoice = Path.Combine(ProjectFiles.VoiceDir, "b");
        File.WriteAllText(Notes, "[{\"title\":\"v1\"}]");
        Directory.CreateDirectory(ProjectFiles.ImagesDir);
        File.WriteAllText(oldImage, "old image");
        // Taken while the notes hold v1 and the old image exists.
        string folder = BackupManager.CreateBackup("manual", automatic: false)!;
        var entry = BackupManager.ListBackups().Single(e => e.Folder == folder);
        Assert.Equal(1, entry.Meta.NoteCount);

        // From here the live state drifts from the snapshot: notes emptied, image gone, a new
        // voice file, a store file the snapshot lacks, projects narrowed.
        File.WriteAllText(Notes, "[]");
        File.Delete(oldImage);
        Directory.CreateDirectory(ProjectFiles.VoiceDir);
        File.WriteAllText(newVoice, "new voice");
        File.WriteAllText(Local, "{}");
        Prefs.Current.Projects = ["Inbox"];
        Prefs.Current.Save();
        BackupManager.ScheduleRestore(entry);
        // Scheduling only records the restore; the store stays as it is until the next start.
        Assert.Equal("[]", File.ReadAllText(Notes));

        BackupManager.RunStartupBackup();

        Assert.Equal("[{\"title\":\"v1\"}]", File.ReadAllText(Notes));
        Assert.Equal("old image", File.ReadAllText(oldImage));
        Assert.True(File.Exists(newVoice));  // media added after the snapshot is kept
        Assert.False(File.Exists(Local));    // a store file the snapshot lacks is removed
        Assert.False(File.Exists(Pending));
        Assert.Equal(["Inbox", "Kept"], Prefs.Current.Projects);  // the snapshot's settings are in force
        // The state just before the restore is itself kept as a snapshot.
        var before = Assert.Single(BackupManager.ListBackups(), e => e.Meta.Tag == "before-restore");
        Assert.Equal("[]", File.ReadAllText(Path.Combine(before.Folder, NoteStore.File)));
    }

    [Fact]
    public void ARestoreFromOutsideTheSnapshotFolder_IsRefused()
    {
        File.WriteAllText(Notes, "[]");
        Directory.CreateDirectory(Outside);
        File.WriteAllText(Path.Combine(Outside, NoteStore.File), "[{\"title\":\"planted\"}]");
        var meta = new BackupManager.BackupMeta("1.0.0", "manual", false, DateTime.UtcNow, 1);

        // A folder outside BackupManager.Dir is not even recorded.
        BackupManager.ScheduleRestore(new BackupManager.BackupEntry(Outside, meta));
        Assert.False(File.Exists(Pending));

        // A pending file written by hand, whose ".." path resolves outside the folder, is refused
        // at start and removed as well.
        File.WriteAllText(Pending, Path.Combine(BackupManager.Dir, "..", Path.GetFileName(Outside)));
        BackupManager.RunStartupBackup();

        Assert.Equal("[]", File.ReadAllText(Notes));
        Assert.False(File.Exists(Pending));
    }

    [Fact]
    public void TheStartupSnapshot_KeepsTheNewestTwelve()
    {
        File.WriteAllText(Notes, "[]");
        var older = Enumerable.Range(0, 13).Select(_ => BackupManager.CreateBackup("manual", automatic: false)!).ToList();
        Prefs.Current.LastRunVersion = null;  // a first run always takes a snapshot

        BackupManager.RunStartupBackup();

        var kept = BackupManager.ListBackups();
        // 13 manual snapshots plus the startup one make 14; keeping 12 drops the two oldest manual
        // ones.
        Assert.Equal(12, kept.Count);
        Assert.Equal("first run", kept[0].Meta.Tag);
        // ListBackups is newest first, so after the first-run snapshot come the manual ones from
        // the third onward, newest first.
        Assert.Equal(older.Skip(2).Reverse(), kept.Skip(1).Select(e => e.Folder));
    }
}
