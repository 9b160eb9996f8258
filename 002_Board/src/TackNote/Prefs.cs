using System.Text.Json;
using Board;

namespace TackNote;

/// <summary>Small user settings persisted as prefs.json beside the database.</summary>
public sealed class Prefs
{
    /// <summary>
    /// Camel-case names fix the keys in prefs.json; renaming a property changes its key, and an
    /// existing file's value for it then falls back to the default.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new()
    {
        WriteIndented = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    /// <summary>
    /// Loaded on first use of the type, and again by Reload once a restore has replaced the file;
    /// Save writes back this same instance.
    /// </summary>
    public static Prefs Current { get; private set; } = Load();

    internal static void Reload() => Current = Load();

    public string BoardBackground { get; set; } = "white";
    public string BoardGroup { get; set; } = "none";
    public string BoardSort { get; set; } = "updated";
    /// <summary>
    /// Null until the board bounds are first stored; a non-null array holds four values in the
    /// order x, y, w, h.
    /// </summary>
    public int[]? BoardBounds { get; set; }                  // x, y, w, h
    public bool ConfirmEmptyTrash { get; set; } = true;
    public bool BoardCompact { get; set; }
    public bool BoardSnap { get; set; } = true;
    public bool BoardTitles { get; set; }
    public string BoardLineStyle { get; set; } = "curved";
    public double ExpandWidth { get; set; } = 930;
    public double ExpandHeight { get; set; } = 520;
    public string BoardStashEdge { get; set; } = "left";
    public bool NewDesktopNotesFloat { get; set; } = true;
    public string Theme { get; set; } = "dark";
    public string Appearance { get; set; } = "dark";
    public string Language { get; set; } = "auto";
    public bool ShowFormatBar { get; set; } = true;
    public bool NewNoteStartsInTitle { get; set; }
    public string DefaultColor { get; set; } = "yellow";
    public string DefaultTextColor { get; set; } = "auto";
    /// <summary>
    /// The default note opacity on a 0 to 1 scale.
    /// </summary>
    public double DefaultOpacity { get; set; } = 0.8;
    public List<string> CycleColors { get; set; } = new() { "yellow", "blue", "white" };
    public bool SplitSideBySide { get; set; } = true;
    public bool TodoHotword { get; set; } = true;
    public bool MathEval { get; set; } = true;
    public bool ShowNotePills { get; set; }
    public string FeedbackEmail { get; set; } = "";
    public string TrialNudgeDay { get; set; } = "";
    public string CheckInNudgeDay { get; set; } = "";
    public string LastRunVersion { get; set; } = "";
    public DateTime? LastAutoBackup { get; set; }
    public DateTime? LicensedSince { get; set; }
    public bool ReviewAsked { get; set; }
    public DateTime? ReviewAskedAt { get; set; }
    public DateTime? FirstSeen { get; set; }
    public List<string> UsedDays { get; set; } = new();
    public string? StoreRatingAnswer { get; set; }
    public DateTime? StoreRatingAskedAt { get; set; }
    public string? StoreRatingAskedVersion { get; set; }
    public bool ChaosBoard { get; set; }
    public string FlagColor { get; set; } = "red";
    public double PinSize { get; set; } = 1;
    public string DocumentScope { get; set; } = "parent";

    public string DesktopLayer { get; set; } = "auto";

    public string ImageText { get; set; } = "dark";
    // Minutes a private-note unlock lasts; 0 or less = for the rest of the session.
    public int UnlockMinutes { get; set; }

    // Shared folder path; "" = off.
    public string SyncFolder { get; set; } = "";

    public bool LaunchAtLogin { get; set; }
    public bool WalkthroughDone { get; set; }

    // Toggle hotkeys: "" = off, a combo string like "Alt+F1"/"Ctrl+Shift+K" = on.
    public string TackHotkey { get; set; } = "Alt+F1";
    public string FloatHotkey { get; set; } = "Alt+M";
    public string StackHotkey { get; set; } = "Alt+F2";
    public string BoardHotkey { get; set; } = "Alt+F3";
    public string CaptureHotkey { get; set; } = "Alt+F4";

    // Mouse-button binds, same convention as the keyboard ones above: "" = off,
    // "Ctrl+XButton1" = that button with a chord.
    public string TackMouse { get; set; } = "Ctrl+XButton1";
    public string FloatMouse { get; set; } = "Ctrl+XButton2";
    public string StackMouse { get; set; } = "";
    public string BoardMouse { get; set; } = "";

    public List<string> Projects { get; set; } = new() { "Inbox" };

    /// <summary>Ordered subfolders per project.</summary>
    public Dictionary<string, List<string>> Subfolders { get; set; } = new();

    /// <summary>Custom colours saved by the user.</summary>
    public List<string> SavedColors { get; set; } = new();

    /// <summary>Restores every setting to its default, keeping projects, subfolders, board
    /// bounds, the login start, the walkthrough state and the language.</summary>
    public void ResetGeneral()
    {
        // Re-seed from the built-in defaults, keeping user data (projects etc.)
        var d = new Prefs { Projects = Projects, Subfolders = Subfolders,
                            BoardBounds = BoardBounds, LaunchAtLogin = LaunchAtLogin,
                            WalkthroughDone = WalkthroughDone, Language = Language };
        // Every writable property is copied from the fresh defaults, so any new setting is reset
        // automatically; the kept values survive only because they were copied into d above.
        foreach (var p in typeof(Prefs).GetProperties().Where(p => p.CanWrite))
            p.SetValue(this, p.GetValue(d));
    }

    /// <summary>The settings file's name in NoteStore.Dir; backups copy it by this name.</summary>
    public const string File = "prefs.json";

    private static string PathOnDisk => Path.Combine(NoteStore.Dir, File);

    private static Prefs Load()
    {
        // A file that deserializes to null, or any read or parse error, gives all defaults rather
        // than stopping startup.
        try { if (System.IO.File.Exists(PathOnDisk)) return JsonSerializer.Deserialize<Prefs>(System.IO.File.ReadAllText(PathOnDisk), Json) ?? new(); }
        catch (Exception ex) { Logger.WriteLine("Prefs.Load: " + ex.Message); }
        return new();
    }

    public void Save()
    {
        try
        {
            // The folder may not exist yet on first run, so it is created before writing.
            Directory.CreateDirectory(NoteStore.Dir);
            // Any write error is only logged; the in-memory settings still apply for this session.
            System.IO.File.WriteAllText(PathOnDisk, JsonSerializer.Serialize(this, Json));
        }
        catch (Exception ex) { Logger.WriteLine("Prefs.Save: " + ex.Message); }
    }
}
