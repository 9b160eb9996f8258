using App.Resources;
using Board;
using Xunit;

namespace TackNote.Tests;

[Collection("Shared")]
public class NoteTransferTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("tn-transfer-").FullName;
    /// <summary>
    /// Slot 940 is shared with other tests, so it is saved here and restored in Dispose.
    /// </summary>
    private readonly string? _guidFormat = StringTable.StringCache[940];

    // Slot 940 is the GuidConverter's format; the "slot940" placeholder is not a valid Guid format.
    public NoteTransferTests() => StringTable.StringCache[940] = "D";

    public void Dispose()
    {
        StringTable.StringCache[940] = _guidFormat;
        Directory.Delete(_dir, recursive: true);
    }

    [Fact]
    public void ExportedNotes_ImportBackWithThePassword()
    {
        var a = new Note { Title = "a", Text = "first" };
        var b = new Note { Title = "b", Text = "second" };
        // ExportNotes returns the bundle folder, and the notes file inside it is sealed with the
        // password.
        string bundle = NoteTransfer.ExportNotes(_dir, "pass", [a, b]);

        Assert.True(SecretBox.HasPassMagic(File.ReadAllBytes(Path.Combine(bundle, StringTable.CachedString132()))));
        // The set of known ids is empty, so every exported note comes back.
        Assert.Equal(NoteTransfer.ImportResult.Imported, NoteTransfer.ImportNotes(bundle, "pass", new HashSet<Guid>(), out var imported));
        Assert.Equal([(a.Id, "a", "first"), (b.Id, "b", "second")], imported.Select(n => (n.Id, n.Title, n.Text)));
    }

    [Fact]
    public void ImportRefusesAWrongOrMissingPassword_AndWhatItCannotOpen()
    {
        string bundle = NoteTransfer.ExportNotes(_dir, "pass", [new Note { Text = "secret" }]);
        var none = new HashSet<Guid>();

        Assert.Equal(NoteTransfer.ImportResult.WrongPassphrase, NoteTransfer.ImportNotes(bundle, "wrong", none, out var imported));
        Assert.Empty(imported);
        // An empty passphrase is reported as missing, not as wrong.
        Assert.Equal(NoteTransfer.ImportResult.NeedsPassphrase, NoteTransfer.ImportNotes(bundle, "", none, out _));
        Assert.Equal(NoteTransfer.ImportResult.Failed, NoteTransfer.ImportNotes(Path.Combine(_dir, "missing"), "pass", none, out _));

        string other = Path.Combine(_dir, "other");
        // A file that starts with the "TACKENC1" header gives MacOnly, whatever follows it.
        File.WriteAllBytes(other, "TACKENC1 sealed elsewhere"u8.ToArray());
        Assert.Equal(NoteTransfer.ImportResult.MacOnly, NoteTransfer.ImportNotes(other, "pass", none, out _));
        // Plain text that is neither sealed nor JSON gives Failed.
        File.WriteAllText(other, "not json");
        Assert.Equal(NoteTransfer.ImportResult.Failed, NoteTransfer.ImportNotes(other, "pass", none, out _));
    }

    [Fact]
    public void Import_SkipsNotesAlreadyPresent_AndRehomesOrLosesAppAnchors()
    {
        var present = new Note();
        var mapped = new Note { BundleID = StringTable.CachedString199() };
        var unknown = new Note { BundleID = "some.unknown.app" };
        var floating = new Note { Anchorless = true };
        string bundle = NoteTransfer.ExportNotes(_dir, "pass", [present, mapped, unknown, floating]);

        // present.Id is already known, so that note is skipped and only the other three come back.
        NoteTransfer.ImportNotes(bundle, "pass", new HashSet<Guid> { present.Id }, out var imported);

        Assert.Equal([mapped.Id, unknown.Id, floating.Id], imported.Select(n => n.Id));
        // A mapped app id is swapped for its counterpart and keeps its anchor. An unknown app id
        // loses its anchor, and a note that never had an anchor is not made homeless.
        Assert.Equal((StringTable.CachedString200(), false), (imported[0].BundleID, imported[0].Homeless));
        Assert.True(imported[1].Homeless);
        Assert.False(imported[2].Homeless);
    }
}
