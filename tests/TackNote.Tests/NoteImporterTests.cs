using App.Resources;
using Board;
using Xunit;

namespace TackNote.Tests;

[Collection("Shared")]
public class NoteImporterTests : IDisposable
{
    // Extensions of our own in the slots the importer reads: 603 a plain-text kind, 593 an HTML kind, 590 XML.
    private static readonly (int Slot, string Ext)[] Kinds = [(603, ".p603"), (593, ".h593"), (590, ".x590")];
    /// <summary>
    /// StringCache is static, so the slots are saved here and put back in Dispose.
    /// </summary>
    private readonly string?[] _saved = Kinds.Select(k => StringTable.StringCache[k.Slot]).ToArray();
    /// <summary>
    /// A fresh temp folder per test instance, deleted in Dispose.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("tn-import-").FullName;

    public NoteImporterTests()
    {
        // Has to run before NoteImporter reads the slots; the first assertion below checks it did.
        foreach (var (slot, ext) in Kinds) StringTable.StringCache[slot] = ext;
    }

    public void Dispose()
    {
        for (int i = 0; i < Kinds.Length; i++) StringTable.StringCache[Kinds[i].Slot] = _saved[i];
        Directory.Delete(_dir, recursive: true);
    }

    private string Write(string name, string text)
    {
        string path = Path.Combine(_dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    private static string Xml(params string[] notes) =>
        "<export>" + string.Concat(notes.Select(n => $"<{StringTable.CachedString131()}>{n}</{StringTable.CachedString131()}>")) + "</export>";

    private static string Field(Func<string> slot, string value) => $"<{slot()}>{value}</{slot()}>";

    [Fact]
    public void TextHtmlAndXmlFiles_BecomeNotes()
    {
        Assert.Contains(".x590", NoteImporter.Extensions); // the importer read our slots
        string[] paths =
        [
            Write("plain.p603", "  hello there \n"),
            Write("page.h593", "<html><head><title> A &amp; B </title><style>.hidden{}</style></head>"
                             + "<body><p>One</p><script>alert(1)</script><b>Two &lt;3</b></body></html>"),
            Write("many.x590", Xml(
                Field(StringTable.CachedString334, " First ") + Field(StringTable.CachedString596, "&lt;i&gt;body&lt;/i&gt;"),
                Field(StringTable.CachedString334, "Second"))),
        ];

        // The project name is passed untrimmed to show it is trimmed; no files are known yet.
        var notes = NoteImporter.ImportFiles(paths, " Inbox ", new HashSet<string>());

        // Plain text is titled by its file name, HTML by its decoded and trimmed <title>, and XML
        // gives one note per element.
        Assert.Equal(["plain", "A & B", "First", "Second"], notes.Select(n => n.Title));
        Assert.Equal("hello there", notes[0].Text);
        Assert.Contains("One", notes[1].Text);
        Assert.Contains("Two <3", notes[1].Text);
        // Script and style contents are dropped.
        Assert.DoesNotContain("alert", notes[1].Text);
        Assert.DoesNotContain(".hidden", notes[1].Text);
        Assert.Contains("body", notes[2].Text);
        // Escaped tags in an XML field do not survive as tags.
        Assert.DoesNotContain("<i>", notes[2].Text);
        Assert.All(notes, n => Assert.True(n.Homeless && n.Project == NoteImporter.ImportedProject && n.ImportID != null));
        Assert.Equal("Inbox", notes[0].Subfolder);
        // Each note gets its own ImportID, even the two from one file.
        Assert.Equal(4, notes.Select(n => n.ImportID).Distinct().Count());
    }

    [Fact]
    public void ABadOrKnownFile_IsSkipped_AndTheRestOfTheBatchImports()
    {
        // A folder with a readable extension makes the read fail.
        string unreadable = Path.Combine(_dir, "folder.p603");
        Directory.CreateDirectory(unreadable);
        string known = Write("known.p603", "seen before");
        string[] paths =
        [
            unreadable,
            known,
            Write("other.doc", "unsupported kind"),
            Write("broken.x590", "<export>" + $"<{StringTable.CachedString131()}>{Field(StringTable.CachedString334, "Kept")}</{StringTable.CachedString131()}>"
                                 + $"<{StringTable.CachedString131()}><{StringTable.CachedString334()}>Lost</{StringTable.CachedString131()}>"),
            Write("good.p603", "fine"),
        ];

        // A known entry is the prefix from that slot followed by the full path; a file matching
        // one is skipped.
        var notes = NoteImporter.ImportFiles(paths, "", new HashSet<string> { StringTable.CachedString589() + Path.GetFullPath(known) });

        // The broken XML keeps its first note and loses the unclosed one, while the folder, the
        // known file and the .doc are skipped without stopping the batch.
        Assert.Equal(["Kept", "good"], notes.Select(n => n.Title));
    }
}
