using System.Text.Json.Nodes;
using Microsoft.Windows.Widgets.Providers;
using TackNote.Widget;
using Xunit;

namespace TackNote.Widget.Tests;

// One class, so the tests that share the data folder and the provider's state run in turn.
public class WidgetTests
{
    /// <summary>
    /// Each run gets a fresh folder, so files from earlier runs cannot take part.
    /// </summary>
    private static readonly string Home = Path.Combine(Path.GetTempPath(), "tacknote-widget-" + Guid.NewGuid());

    static WidgetTests()
    {
        // ApplicationData is XDG_CONFIG_HOME here, so the data folder is a fresh one under it.
        // ApplicationData is empty until the folder exists.
        Directory.CreateDirectory(Home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
        // The language variable is cleared so that every run starts from the same environment.
        Environment.SetEnvironmentVariable("TACKNOTE_LANG", null);
        Directory.CreateDirectory(Card.DataDir);
    }

    /// <summary>
    /// Builds one note in the field names the app saves. "updated" is the number used to order the
    /// entries.
    /// </summary>
    private static string Note(string id, string title, double updated, string? stack = null, bool isPrivate = false, bool isBoard = false)
        => new JsonObject { ["id"] = id, ["title"] = title, ["updatedAt"] = updated, ["stackID"] = stack,
                            ["isPrivate"] = isPrivate, ["isBoard"] = isBoard, ["colorHex"] = "#112233" }.ToJsonString();

    /// <summary>
    /// Fixed ids let the asserts compare parsed Guids and the upper-cased id in the launch link.
    /// </summary>
    private static readonly string A = "11111111-1111-1111-1111-111111111111", B = "22222222-2222-2222-2222-222222222222",
        C = "33333333-3333-3333-3333-333333333333", D = "44444444-4444-4444-4444-444444444444";

    private static void WriteNotes(string path, params string[] notes)
    {
        // As the app saves: a temp file that then replaces notes.json.
        File.WriteAllText(path + ".tmp", "[" + string.Join(",", notes) + "]");
        File.Move(path + ".tmp", path, true);
    }

    private static JsonArray Body(string card) => JsonNode.Parse(card)!["body"]!.AsArray();

    [Fact]
    public void Entries_CollapseStacks_HidePrivateTitles_SkipBoards_NewestFirst()
    {
        // Each test reads its own file name in the shared folder. Only the provider test uses the
        // real notes path.
        var path = Path.Combine(Card.DataDir, "entries.json");
        WriteNotes(path, Note(A, "first", 1, stack: A), Note(B, "flap", 5, stack: A),
                   Note(C, "secret", 3, isPrivate: true), Note(D, "a board", 9, isBoard: true));

        var (state, entries) = Card.Read(path);

        Assert.Equal(Card.State.Notes, state);
        // B is a flap of stack A, so it folds into A's entry, which then takes B's newer time of
        // 5. The board D is left out. C is private, so it stays in the list with an empty title.
        Assert.Equal([Guid.Parse(A), Guid.Parse(C)], entries.Select(e => e.Id));
        Assert.Equal(("first", 2, 5.0), (entries[0].Title, entries[0].Flaps, entries[0].Updated));
        Assert.Equal("", entries[1].Title);
        Assert.DoesNotContain("secret", Card.Build(state, entries, "large"));
    }

    [Fact]
    public void Read_TellsMissingEmptyAndUnreadableFilesApart()
    {
        var path = Path.Combine(Card.DataDir, "states.json");
        // A missing file, an empty list "[]" and broken JSON each give their own state.
        Assert.Equal(Card.State.NeverOpened, Card.Read(path).Item1);
        WriteNotes(path);
        Assert.Equal(Card.State.NoNotes, Card.Read(path).Item1);
        File.WriteAllText(path, "{ not json");
        Assert.Equal(Card.State.Unreadable, Card.Read(path).Item1);
    }

    [Fact]
    public void Build_ShowsRowsPerSize_AndTheNewButtonBeyondSmall()
    {
        var entries = Enumerable.Range(0, 10).Select(i => new Card.Entry(Guid.NewGuid(), "n" + i, "#FFEA75", false, 1, i)).ToList();

        // With ten entries, the body is capped at 2, 4 and 8 rows for small, medium and large.
        Assert.Equal([2, 4, 8], new[] { "small", "medium", "large" }.Select(s => Body(Card.Build(Card.State.Notes, entries, s)).Count));
        // Small cards carry no actions, medium ones start with "new", and an unreadable state has
        // no actions even at medium size.
        Assert.Null(JsonNode.Parse(Card.Build(Card.State.Notes, entries, "small"))!["actions"]);
        Assert.Equal("new", (string?)JsonNode.Parse(Card.Build(Card.State.Notes, entries, "medium"))!["actions"]![0]!["verb"]);
        Assert.Null(JsonNode.Parse(Card.Build(Card.State.Unreadable, [], "medium"))!["actions"]);
    }

    [Fact]
    public void Language_ComesFromThePrefsTheAppSaves()
    {
        File.WriteAllText(Path.Combine(Card.DataDir, "prefs.json"), """{ "language": "de" }""");
        Loc.Init([]);
        Assert.Equal("de", Loc.Language);
        // Loc is static, so English is loaded again for the tests that run after this one.
        Loc.Load("en");
    }

    [Fact]
    public async Task Provider_PushesCards_RefreshesOnChange_LaunchesVerbs_AndStopsWhenEmpty()
    {
        WriteNotes(Card.NotesPath, Note(A, "before", 1));
        IWidgetProvider provider = new Provider();
        var manager = WidgetManager.GetDefault();

        provider.CreateWidget(new WidgetContext("w1", "TackNote", WidgetSize.Small, true));
        Assert.Contains("before", manager.LastTemplate("w1"));
        Assert.Null(JsonNode.Parse(manager.LastTemplate("w1")!)!["actions"]);

        // A later activation is another instance; the widget and its size are still known.
        new Provider().OnWidgetContextChanged(new WidgetContextChangedArgs(new WidgetContext("w1", "TackNote", WidgetSize.Large, true)));
        Assert.NotNull(JsonNode.Parse(manager.LastTemplate("w1")!)!["actions"]);

        WriteNotes(Card.NotesPath, Note(A, "after", 2));
        // The file change is picked up asynchronously, so the test polls up to 100 × 50 ms, which
        // is 5 seconds.
        for (int i = 0; i < 100 && !manager.LastTemplate("w1")!.Contains("after"); i++) await Task.Delay(50);
        Assert.Contains("after", manager.LastTemplate("w1"));

        var context = new WidgetContext("w1", "TackNote", WidgetSize.Large, true);
        provider.OnActionInvoked(new WidgetActionInvokedArgs(context, "open", $$"""{"note":"{{A.ToUpperInvariant()}}"}"""));
        provider.OnActionInvoked(new WidgetActionInvokedArgs(context, "new", ""));
        var log = File.ReadAllText(Path.Combine(Card.DataDir, "widget.log"));
        // The trailing space ends the expected link, so a longer id or verb could not match.
        Assert.Contains($"launch tacknote://note?id={A.ToUpperInvariant()} ", log);
        Assert.Contains("launch tacknote://new ", log);

        // Done stays unset while a widget remains and is set once the last one is deleted.
        Provider.ArmIdle();
        Assert.False(Provider.Done.WaitOne(0));
        provider.DeleteWidget("w1", "");
        Assert.True(Provider.Done.WaitOne(0));
    }
}
