/*
 * Describes a note as a JSON-serializable model, with its window geometry, fonts, checklist,
 * memos, images, sketch, reminders, links and placement. Stored properties carry defaults so that
 * a freshly constructed note is usable, and unknown JSON properties are kept in an extension
 * dictionary so they round-trip. Properties marked JsonIgnore derive state from stored fields at
 * read time and are never written: whether a note needs a home, whether its bound file has
 * vanished, task counts, search text and a display title. Helper types hold checklist rows, memo,
 * image and stroke records, a colour preset cycle, and a mapping from executable or bundle
 * identifiers to friendly app names.
 */
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using App.Resources;

namespace TackNote;

public sealed class Note
{
    /// <summary>
    /// A new Guid is created for each instance; a deserialized note replaces it with the stored Id
    /// when one is present.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public bool IsBrowser { get; set; }
    public string BundleID { get; set; } = StringTable.CachedString117();
    public string BoundTitle { get; set; } = StringTable.CachedString117();
    public string? BoundDocument { get; set; }
    public string? DocumentPath { get; set; }
    public string? EmailInfo { get; set; }
    public string? FileAnchor { get; set; }
    public byte[]? RichBody { get; set; }
    public string Title { get; set; } = StringTable.CachedString117();
    public string Text { get; set; } = StringTable.CachedString117();
    public string ColorHex { get; set; } = StringTable.CachedString429();
    public DateTime? CreatedAt { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// Touch refreshes only UpdatedAt; CreatedAt keeps its construction or loaded value.
    /// </summary>
    public DateTime? UpdatedAt { get; set; } = DateTime.UtcNow;
    public string? Url { get; set; }
    public string UrlScope { get; set; } = StringTable.CachedString862();
    public double Width { get; set; } = 270;
    public double Height { get; set; } = 160;
    public double OffsetX { get; set; } = 16;
    public double OffsetY { get; set; } = 48;
    public double Opacity { get; set; } = 1.0;
    public string? SubKey { get; set; }
    public string? FontName { get; set; }
    public double FontSize { get; set; } = 13;
    public string? TextColorHex { get; set; }
    public bool Bold { get; set; }
    public bool Italic { get; set; }
    public bool UnifyFonts { get; set; } = true;
    public string? TodoFontName { get; set; }
    public double TodoFontSize { get; set; } = 13;
    public string? TodoTextColorHex { get; set; }
    public bool TodoBold { get; set; }
    public bool TodoItalic { get; set; }
    public List<ChecklistItem>? Checklist { get; set; }
    public bool TodoActive { get; set; }
    /// <summary>
    /// These lists default to empty, and SearchableText reads VoiceMemos without a null check, so
    /// it relies on this value staying non-null.
    /// </summary>
    public List<VoiceMemo> VoiceMemos { get; set; } = new();
    public List<NoteImage> Images { get; set; } = new();
    public List<SketchStroke> Sketch { get; set; } = new();
    public bool SketchActive { get; set; }
    public bool SplitView { get; set; }
    public string? ReminderRepeat { get; set; } = StringTable.CachedString324();
    public string? Project { get; set; }
    public string? Subfolder { get; set; }
    public bool NudgeOnOpen { get; set; }
    public DateTime? ReminderAt { get; set; }
    public bool ReminderFired { get; set; }
    public int Priority { get; set; }
    public List<Guid>? Links { get; set; } = new();
    public Dictionary<string, string>? LinkLabels { get; set; } = new();
    public Dictionary<string, string>? LinkStyles { get; set; } = new();
    public List<Guid>? ArrowsTo { get; set; } = new();
    public bool Collapsed { get; set; }
    public Guid? StackID { get; set; }
    public bool BranchCollapsed { get; set; }
    public Guid? BoardID { get; set; }
    public double? BoardX { get; set; }
    public double? BoardY { get; set; }
    public bool IsBoard { get; set; }
    public bool Anchorless { get; set; }
    public string? ImportID { get; set; }
    public bool FloatOnTop { get; set; }
    public string? Origin { get; set; }
    public bool AppScoped { get; set; }
    public bool OnAllDesktops { get; set; } = true;
    public bool IsPrivate { get; set; }
    public bool Homeless { get; set; }
    /// <summary>
    /// Boards never need a home. Any other note needs one when it is homeless with no Origin, or
    /// when its bound file is gone. For example, Homeless with Origin "x" gives false here and true
    /// for BoardOnly.
    /// </summary>
    [JsonIgnore] public bool NeedsHome
        => !IsBoard && ((Homeless && Origin == null) || FileGone);
    [JsonIgnore] public bool NoWindow => Homeless || IsBoard;
    [JsonIgnore] public bool FileGone
    {
        get
        {
            // No file check applies to homeless or anchorless notes, to an empty path, or to paths
            // beginning with the string-table prefix; all of these report false.
            if (Homeless || Anchorless || string.IsNullOrEmpty(DocumentPath)
                || DocumentPath.StartsWith(StringTable.CachedString860())) return false;
            // The filesystem probe is cached for five seconds. _fileCheckedAt starts at MinValue,
            // so the first read always probes. After a probe at t, reads at t+3s return the cached
            // flag and a read at t+6s probes again. A path counts as present if it is either a
            // file or a directory.
            if (DateTime.UtcNow - _fileCheckedAt > TimeSpan.FromSeconds(5))
            {
                _fileGone = !System.IO.File.Exists(DocumentPath) && !System.IO.Directory.Exists(DocumentPath);
                _fileCheckedAt = DateTime.UtcNow;
            }
            return _fileGone;
        }
    }
    [JsonIgnore] public bool BoardOnly => Homeless && Origin != null;
    /// <summary>
    /// These private fields hold the FileGone cache and are not serialized.
    /// </summary>
    private DateTime _fileCheckedAt = DateTime.MinValue; private bool _fileGone;
    /// <summary>
    /// Collects JSON properties that match no member on read, and writes them back out on save.
    /// </summary>
    [JsonExtensionData] public Dictionary<string, JsonElement>? Extra { get; set; }

    /// <summary>
    /// Blank placeholder rows do not count as tasks. A null checklist, or one holding only
    /// whitespace rows, gives false here and 0 for OpenTasks.
    /// </summary>
    [JsonIgnore] public bool HasRealTasks
        => Checklist?.Any(x => !string.IsNullOrWhiteSpace(x.Text)) == true;
    [JsonIgnore] public int OpenTasks => Checklist?.Count(x => !x.Done && !string.IsNullOrWhiteSpace(x.Text)) ?? 0;

    /// <summary>
    /// Joins title, body, bound title, friendly app name, project, subfolder, every checklist row
    /// text and every memo transcript with the string-table separator. A null Project, Subfolder or
    /// Transcript becomes the default string, so each still takes a slot between separators.
    /// </summary>
    [JsonIgnore]
    public string SearchableText => string.Join(StringTable.CachedString557(),
        new[] { Title, Text, BoundTitle, AppName, Project ?? StringTable.CachedString117(), Subfolder ?? StringTable.CachedString117() }
            .Concat((Checklist?.Select(x => x.Text)) ?? Array.Empty<string>())
            .Concat(VoiceMemos.Select(x => x.Transcript ?? StringTable.CachedString117())));
    /// <summary>
    /// Anchorless notes get a fixed localized label; all other notes resolve BundleID through
    /// AppNames.Friendly.
    /// </summary>
    [JsonIgnore]
    public string AppName => Anchorless ? Loc.Localize(StringTable.CachedString421()) : AppNames.Friendly(BundleID);
    [JsonIgnore]
    public string DisplayTitle
    {
        get
        {
            // A non-blank Title wins after trimming, so "  Plan " becomes "Plan". Otherwise the
            // first non-blank line of Text is used: "\n  \n Buy milk \nx" gives "Buy milk". Trim
            // also removes any "\r" left over from splitting on '\n'. If both are blank, a
            // localized fallback is returned.
            if (!string.IsNullOrWhiteSpace(Title)) return Title.Trim();
            var first = Text.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? StringTable.CachedString117();
            return first.Length > 0 ? first : Loc.Localize(StringTable.CachedString861());
        }
    }

    public void Touch() => UpdatedAt = DateTime.UtcNow;

    /// <summary>
    /// Checklist glyphs indexed by ChecklistItem.Check: open, done.
    /// </summary>
    public static readonly string[] Glyphs = { "☐", "☑" };
}

public sealed class ChecklistItem
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Text { get; set; } = StringTable.CachedString117();
    public bool Done { get; set; }
    /// <summary>
    /// Indent is stored as given; nothing in this class bounds its range.
    /// </summary>
    public int Indent { get; set; }
    /// <summary>
    /// Rows with visible text are the real checkboxes; blank placeholder rows are not.
    /// </summary>
    [JsonIgnore] public bool IsCheckbox => !string.IsNullOrWhiteSpace(Text);
    /// <summary>
    /// Index into Note.Glyphs: 0 open, 1 done.
    /// </summary>
    [JsonIgnore] public int Check => Done ? 1 : 0;
}

public sealed class VoiceMemo
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Filename { get; set; } = StringTable.CachedString117();
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public double Duration { get; set; }
    /// <summary>
    /// The transcript is included in Note.SearchableText when it is present.
    /// </summary>
    public string? Transcript { get; set; }
    public string? SyncKey { get; set; }
}

public sealed class NoteImage
{
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Filename { get; set; } = StringTable.CachedString117();
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public int Width { get; set; }
    public int Height { get; set; }
    public string? OcrText { get; set; }
    public string? SyncKey { get; set; }
}

public sealed class SketchStroke
{
    public string ColorHex { get; set; } = StringTable.CachedString863();
    public double Width { get; set; } = 3;
    /// <summary>
    /// Each point is stored as a double array, and the list starts empty.
    /// </summary>
    public List<double[]> Points { get; set; } = new();
}

/// <summary>
/// The presets table takes its names and hex values from the string table, separately from these
/// constants.
/// </summary>
public static class NoteColors
{
    public const string Yellow = "#FFEA75";
    public const string Pink   = "#FFC4DB";
    public const string Blue   = "#B0DEFF";
    public const string Green  = "#C4F0B8";
    public const string Purple = "#D9CAFA";

    public static readonly (string Name, string Hex)[] Presets =
    {
        (StringTable.CachedString864(), StringTable.CachedString429()), (StringTable.CachedString865(), StringTable.CachedString866()), (StringTable.CachedString867(), StringTable.CachedString868()),
        (StringTable.CachedString869(), StringTable.CachedString870()), (StringTable.CachedString871(), StringTable.CachedString872()),
    };

    public static string Next(string hex)
    {
        // FindIndex returns -1 for a colour that is not a preset, so (-1 + 1) % 5 selects the
        // first preset. The last preset wraps around to the first in the same way. The match
        // ignores case, so "#ffea75" and "#FFEA75" are treated as equal.
        var idx = Array.FindIndex(Presets, p => string.Equals(p.Hex, hex, StringComparison.OrdinalIgnoreCase));
        return Presets[(idx + 1) % Presets.Length].Hex;
    }
}

public static class AppNames
{
    /// <summary>
    /// Lookups ignore case, and several different keys map to the same friendly name.
    /// </summary>
    private static readonly Dictionary<string, string> Known = new(StringComparer.OrdinalIgnoreCase)
    {
        [StringTable.CachedString200()] = StringTable.CachedString881(), [StringTable.CachedString202()] = StringTable.CachedString882(), [StringTable.CachedString204()] = StringTable.CachedString883(),
        [StringTable.CachedString206()] = StringTable.CachedString884(), [StringTable.CachedString208()] = StringTable.CachedString885(), [StringTable.CachedString210()] = StringTable.CachedString886(), [StringTable.CachedString212()] = StringTable.CachedString887(),
        [StringTable.CachedString888()] = StringTable.CachedString875(), [StringTable.CachedString889()] = StringTable.CachedString874(), [StringTable.CachedString214()] = StringTable.CachedString890(), [StringTable.CachedString216()] = StringTable.CachedString891(),
        [StringTable.CachedString218()] = StringTable.CachedString892(), [StringTable.CachedString220()] = StringTable.CachedString893(), [StringTable.CachedString894()] = StringTable.CachedString893(), [StringTable.CachedString222()] = StringTable.CachedString895(),
        [StringTable.CachedString224()] = StringTable.CachedString896(), [StringTable.CachedString897()] = StringTable.CachedString898(), [StringTable.CachedString226()] = StringTable.CachedString899(), [StringTable.CachedString900()] = StringTable.CachedString901(), [StringTable.CachedString228()] = StringTable.CachedString901(),
        [StringTable.CachedString230()] = StringTable.CachedString902(), [StringTable.CachedString232()] = StringTable.CachedString903(), [StringTable.CachedString234()] = StringTable.CachedString904(), [StringTable.CachedString905()] = StringTable.CachedString906(),
        [StringTable.CachedString236()] = StringTable.CachedString907(), [StringTable.CachedString908()] = StringTable.CachedString879(), [StringTable.CachedString909()] = StringTable.CachedString876(), [StringTable.CachedString910()] = StringTable.CachedString877(),
        [StringTable.CachedString911()] = StringTable.CachedString878(), [StringTable.CachedString912()] = StringTable.CachedString913(), [StringTable.CachedString914()] = StringTable.CachedString915(), [StringTable.CachedString916()] = StringTable.CachedString917(), [StringTable.CachedString918()] = StringTable.CachedString919(),
        [StringTable.CachedString920()] = StringTable.CachedString921(), [StringTable.CachedString922()] = StringTable.CachedString923(), [StringTable.CachedString924()] = StringTable.CachedString925(), [StringTable.CachedString926()] = StringTable.CachedString927(),
        [StringTable.CachedString928()] = StringTable.CachedString929(), [StringTable.CachedString930()] = StringTable.CachedString931(),
        [StringTable.CachedString932()] = StringTable.CachedString933(), [StringTable.CachedString934()] = StringTable.CachedString935(),
        [StringTable.CachedString936()] = StringTable.CachedString937(), [StringTable.CachedString938()] = StringTable.CachedString939()
    };

    public static string Friendly(string exe)
    {
        // A null or empty identifier returns a localized placeholder.
        if (string.IsNullOrEmpty(exe)) return Loc.Localize(StringTable.CachedString873());
        // Known names that match one of the six listed string-table values go through
        // localization; all other known names are returned as stored.
        if (Known.TryGetValue(exe, out var name))
            return name == StringTable.CachedString874() || name == StringTable.CachedString875()
                || name == StringTable.CachedString876() || name == StringTable.CachedString877()
                || name == StringTable.CachedString878() || name == StringTable.CachedString879()
                ? Loc.Localize(name) : name;
        // An identifier with at least two dots and without the string-table suffix is treated as
        // dotted. Its last segment is capitalized and passed into a localized format, so
        // "a.b.notes" gives "Notes". A trailing dot leaves the tail empty, and the whole
        // identifier is passed instead.
        if (!exe.EndsWith(StringTable.CachedString198(), StringComparison.OrdinalIgnoreCase) && exe.Count(c => c == '.') >= 2)
        {
            var tail = exe[(exe.LastIndexOf('.') + 1)..];
            return Loc.Localize(StringTable.CachedString880(), tail.Length > 0 ? char.ToUpperInvariant(tail[0]) + tail[1..] : exe);
        }
        // Any other identifier falls back to the file name without its extension, capitalized:
        // "tools/paint.exe" gives "Paint". If that name is empty, the input is returned unchanged.
        var core = Path.GetFileNameWithoutExtension(exe);
        return core.Length > 0 ? char.ToUpperInvariant(core[0]) + core[1..] : exe;
    }
}
