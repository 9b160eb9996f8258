using App.Resources;
using Shell;
using TackNote;
using TackNote.Desktop;
using Xunit;

namespace TackNote.Tests;

// Counters/suffixes are built from the hidden patterns' slots; their replacement, slot 117, is set to its empty entry.
[Collection("Shared")]
public class WindowKeyTests : IDisposable
{
    const string Exe = "editor.exe";
    readonly string? _saved117 = StringTable.StringCache[117];
    static string Counter => StringTable.CachedString1673();
    static string Suffix => StringTable.CachedString1672();

    /// <summary>
    /// Slot 117 is shared, so it is emptied for each test and restored in Dispose.
    /// </summary>
    public WindowKeyTests() => StringTable.StringCache[117] = "";
    public void Dispose() => StringTable.StringCache[117] = _saved117!;

    [Fact]
    public void ANoteOnADocument_StaysOnItWhileTheTitleFlagsAChange_AndNotOnAnotherDocument()
    {
        string key = new ForegroundTarget(0, Exe, "draft.txt - Editor").TitleKey;
        // A leading "*", or a counter followed by "●", does not stop the note from matching its
        // document.
        Assert.True(NoteManager.MatchesTitle(key, new ForegroundTarget(0, Exe, "*draft.txt - Editor")));
        Assert.True(NoteManager.MatchesTitle(key, new ForegroundTarget(0, Exe, Counter + " ● draft.txt - Editor")));
        // A key stored with the mark still matches the clean title.
        Assert.True(NoteManager.MatchesTitle("*draft.txt - Editor", new ForegroundTarget(0, Exe, "draft.txt - Editor")));
        Assert.False(NoteManager.MatchesTitle(key, new ForegroundTarget(0, Exe, "other.txt - Editor")));
        // A null key never matches.
        Assert.False(NoteManager.MatchesTitle(null, new ForegroundTarget(0, Exe, "draft.txt - Editor")));
    }

    [Fact]
    public void MarksAndCountersComeOffInEitherOrder_AndAKeyIsItsOwnKey()
    {
        // Marks and counters come off in either order and leave the same key.
        string key = ExecutableTitles.ApplyRule(Exe, "• " + Counter + " main.cs - Code");
        Assert.Equal("main.cs - Code", key);
        Assert.Equal(key, ExecutableTitles.ApplyRule(Exe, Counter + " * main.cs - Code"));
        // KeyFor gives a key back unchanged, and gives null for a null title.
        Assert.Equal(key, ExecutableTitles.KeyFor(Exe, key));
        Assert.Null(ExecutableTitles.KeyFor(Exe, null));
    }

    [Fact]
    public void ABrowserTab_KeysWithoutItsSuffixAndCounters_SoANoteFollowsItsTab()
    {
        // The tab's counter and suffix are dropped, so the key survives changes to the unread
        // count.
        var tab = new ForegroundTarget(0, StringTable.CachedString200(), Counter + "Inbox " + Suffix);
        Assert.Equal("Inbox", tab.TitleKey);
        Assert.True(NoteManager.MatchesTitle("Inbox", tab));
        // A key that was saved with the suffix still matches the tab.
        Assert.True(NoteManager.MatchesTitle("Inbox " + Suffix, tab));
        Assert.False(NoteManager.MatchesTitle("Drafts", tab));
        Assert.Equal("Inbox", TitleMatcher.StripCounters("Inbox" + StringTable.CachedString1674()));
    }
}
