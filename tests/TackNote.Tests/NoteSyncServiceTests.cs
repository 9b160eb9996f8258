using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using App.Resources;
using Board;
using Shell;
using TackNote.Desktop;
using Xunit;

namespace TackNote.Tests;

// The service and its NoteManager/NoteStore are built without their constructors, which need a DispatcherQueue.
// MergeSyncedNotes updates the store's lists and then fails on the missing save timer (the read loop logs that).
[Collection("Shared")]
public class NoteSyncServiceTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("tn-sync-").FullName;
    /// <summary>
    /// These shared values are saved so Dispose can put them back for the other tests in the
    /// "Shared" collection.
    /// </summary>
    private readonly string? _syncFolder = Prefs.Current.SyncFolder;
    private readonly string? _guidFormat = StringTable.StringCache[940], _pattern = StringTable.StringCache[2261];

    public NoteSyncServiceTests()
    {
        StringTable.StringCache[940] = "D";                        // a valid Guid format for the JSON converter
        StringTable.StringCache[2261] = "*" + StringTable.NR();    // the inbox pattern matches each device's file
        Prefs.Current.SyncFolder = _root;
        Directory.CreateDirectory(Inbox);  // as StartSync makes it
    }

    public void Dispose()
    {
        (StringTable.StringCache[940], StringTable.StringCache[2261]) = (_guidFormat, _pattern);
        Prefs.Current.SyncFolder = _syncFolder!;
        Directory.Delete(_root, recursive: true);
    }

    private static void Set(object target, string field, object? value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(target, value);

    private static NoteSyncService Device(string id, string? passphrase, List<Note> notes, List<Tombstone>? tombstones = null)
    {
        var store = (NoteStore)RuntimeHelpers.GetUninitializedObject(typeof(NoteStore));
        (store.GetType().GetProperty("Notes")!).SetValue(store, notes);
        (store.GetType().GetProperty("Trash")!).SetValue(store, new List<Note>());
        (store.GetType().GetProperty("Tombstones")!).SetValue(store, tombstones ?? []);
        var manager = (NoteManager)RuntimeHelpers.GetUninitializedObject(typeof(NoteManager));
        Set(manager, "_store", store);
        Set(manager, "_windows", new List<StackWindow>());
        var sync = (NoteSyncService)RuntimeHelpers.GetUninitializedObject(typeof(NoteSyncService));
        Set(sync, "_manager", manager);
        Set(sync, "_passphrase", passphrase);
        Set(sync, "_salt", new byte[16]);
        Set(sync, "_seen", new Dictionary<string, DateTime>());
        Set(sync, "_seenNames", new Dictionary<string, string>());
        // These are the compiler's backing fields of DeviceId and OtherDevices, so renaming either
        // property breaks the lookup.
        Set(sync, "<DeviceId>k__BackingField", id);
        Set(sync, "<OtherDevices>k__BackingField", new List<string>());
        return sync;
    }

    private static void Run(NoteSyncService sync, string method) =>
        typeof(NoteSyncService).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(sync, null);

    /// <summary>
    /// A larger hoursAgo gives an older edit, so At(x, "...", 1) beats At(x, "...", 3) when edits
    /// are compared.
    /// </summary>
    private static Note At(Guid id, string text, int hoursAgo) =>
        new() { Id = id, Text = text, Homeless = true, UpdatedAt = DateTime.UtcNow.AddHours(-hoursAgo) };

    private string Inbox => Path.Combine(_root, StringTable.NL(), StringTable.NM());

    [Fact]
    public void AnotherDevicesFile_IsReadBack_AndTheNewerEditWins()
    {
        Guid x = Guid.NewGuid(), y = Guid.NewGuid();
        // For x, A's edit from one hour ago beats B's from two hours ago. For y, B's edit from one
        // hour ago beats A's from three hours ago.
        var a = Device("devA", "pass", [At(x, "from A", 1), At(y, "old on A", 3)]);
        var b = Device("devB", "pass", [At(x, "old on B", 2), At(y, "new on B", 1)]);
        var c = Device("devC", "other", [At(x, "old on C", 2)]);

        // A writes its one file into the inbox, and B and C then read that same file.
        Run(a, "WriteOwnFile");
        Run(b, "ReadOtherDevices");
        Run(c, "ReadOtherDevices");

        Assert.True(SecretBox.HasPassMagic(File.ReadAllBytes(Assert.Single(Directory.GetFiles(Inbox)))));
        Assert.Equal(["from A", "new on B"], b.Store().Notes.Select(n => n.Text));
        Assert.Equal("old on C", c.Store().Notes[0].Text);  // a device with another passphrase cannot read it
    }

    [Fact]
    public void Deletions_AreRespectedWhenNewerThanTheEdit()
    {
        Guid gone = Guid.NewGuid(), edited = Guid.NewGuid(), late = Guid.NewGuid();
        // On A, "gone" was deleted one hour ago, after B's edit two hours ago, so the deletion
        // wins. "edited" was deleted three hours ago, before B's edit one hour ago, so the edit
        // wins.
        var a = Device("devA", "pass", [At(late, "edited on A", 2)],
            [new() { Id = gone, DeletedAt = DateTime.UtcNow.AddHours(-1) }, new() { Id = edited, DeletedAt = DateTime.UtcNow.AddHours(-3) }]);
        // B's own tombstone for "late" is newer than A's edit, so A's copy of that note must not
        // bring it back.
        var b = Device("devB", "pass", [At(gone, "deleted on A later", 2), At(edited, "edited after A's deletion", 1)],
            [new() { Id = late, DeletedAt = DateTime.UtcNow.AddHours(-1) }]);

        Run(a, "WriteOwnFile");
        Run(b, "ReadOtherDevices");

        Assert.Equal([edited], b.Store().Notes.Select(n => n.Id));
        // B keeps the tombstones from both devices, including the one whose edit won. They are
        // compared without regard to order.
        Assert.Equal(new[] { gone, edited, late }.Order(), b.Store().Tombstones.Select(t => t.Id).Order());
    }

    [Theory]
    [InlineData(NoteSyncService.Format + 1, 0, false)]
    [InlineData(NoteSyncService.Format, 61, true)]
    public void AHigherFormatOrStalePayload_IsNotMerged(int format, int daysOld, bool listed)
    {
        Guid x = Guid.NewGuid();
        var payload = new SyncPayload
        {
            Format = format, Device = "devA", DeviceName = "A", Platform = StringTable.Nq(),
            WrittenAt = DateTime.UtcNow.AddDays(-daysOld), Notes = [At(x, "from A", 0)]
        };
        // The file is named and sealed the way a device writes its own: device id plus the sync
        // extension, encrypted with the passphrase.
        File.WriteAllBytes(Path.Combine(Inbox, "devA" + StringTable.NR()),
            SecretBox.EncryptWithPassword(JsonSerializer.SerializeToUtf8Bytes(payload, JsonOptions.Options), "pass"));
        var b = Device("devB", "pass", [At(x, "kept on B", 1)]);

        Run(b, "ReadOtherDevices");

        Assert.Equal("kept on B", b.Store().Notes[0].Text);
        // Only the stale file still lists its device. A file in a higher format is not counted as
        // another device.
        Assert.Equal(listed, b.OtherDevices.Count == 1);  // the file was opened, then not merged
    }

    [Fact]
    public void AnEmptySyncFolder_MeansSyncIsOff()
    {
        var b = Device("devB", "pass", []);
        Assert.True(b.Enabled);
        // Enabled follows the live Prefs value, so clearing the folder turns sync off without
        // rebuilding the service.
        Prefs.Current.SyncFolder = "";
        Assert.False(b.Enabled);
    }
}

internal static class SyncTestExtensions
{
    internal static NoteStore Store(this NoteSyncService sync) =>
        ((NoteManager)typeof(NoteSyncService).GetField("_manager", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(sync)!).Store;
}
