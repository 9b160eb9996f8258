using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using Microsoft.Windows.Widgets.Providers;

namespace TackNote.Widget;

/// <summary>
/// The widget provider COM hands to the Widgets board. The factory makes a new instance for each
/// activation, so the widgets, their sizes and the notes.json watcher are shared by all of them.
/// </summary>
internal sealed class Provider : IWidgetProvider
{
    /// <summary>Set once no widget is left after ArmIdle; Program then revokes the class object.</summary>
    public static readonly ManualResetEvent Done = new(false);

    // Widget id to the size string Card compares ("small", "medium", "large").
    private static readonly Dictionary<string, string> Widgets = new();
    private static FileSystemWatcher? _watcher;
    private static Timer? _idle;
    private static bool _armed;

    public void CreateWidget(WidgetContext widgetContext) => Show(widgetContext);

    public void Activate(WidgetContext widgetContext) => Show(widgetContext);

    public void OnWidgetContextChanged(WidgetContextChangedArgs contextChangedArgs) => Show(contextChangedArgs.WidgetContext);

    public void Deactivate(string widgetId) { }

    public void DeleteWidget(string widgetId, string customState)
    {
        lock (Widgets) Widgets.Remove(widgetId);
        StopIfIdle();
    }

    /// <summary>The card's verbs: open (with the note's id), new and board.</summary>
    public void OnActionInvoked(WidgetActionInvokedArgs actionInvokedArgs) => Launch(actionInvokedArgs.Verb switch
    {
        "open" => $"tacknote://note?id={JsonNode.Parse(actionInvokedArgs.Data)?["note"]}",
        "new" => "tacknote://new",
        _ => "tacknote://board",
    });

    /// <summary>Starts the app with a tacknote:// link: TackNote.exe beside the provider when it is there,
    /// else the link itself through the shell.</summary>
    public static void Launch(string link)
    {
        var exe = Path.Combine(AppContext.BaseDirectory, "TackNote.exe");
        Log.Write($"launch {link}" + (File.Exists(exe) ? " with " + exe : " as link"));
        try
        {
            Process.Start(File.Exists(exe)
                ? new ProcessStartInfo(exe, $"\"{link}\"") { UseShellExecute = false }
                : new ProcessStartInfo(link) { UseShellExecute = true });
        }
        catch (Exception ex) { Log.Write("launch failed: " + ex.Message); }
    }

    /// <summary>From now on the process ends once no widget is left, and after a minute if the host
    /// never asked for one.</summary>
    public static void ArmIdle()
    {
        _armed = true;
        _idle = new Timer(_ => StopIfIdle(), null, TimeSpan.FromMinutes(1), Timeout.InfiniteTimeSpan);
    }

    private static void StopIfIdle()
    {
        lock (Widgets) if (_armed && Widgets.Count == 0) Done.Set();
    }

    private static void Show(WidgetContext context)
    {
        lock (Widgets)
        {
            Widgets[context.Id] = context.Size.ToString().ToLowerInvariant();
            Watch();
            Push(context.Id, Widgets[context.Id]);
        }
    }

    private static void Push(string id, string size)
    {
        var (state, entries) = Card.Read(Card.NotesPath);
        WidgetManager.GetDefault().UpdateWidget(new WidgetUpdateRequestOptions(id)
            { Template = Card.Build(state, entries, size), Data = "{}" });
    }

    // The app saves by writing a temp file and replacing notes.json, so a rename counts as a change.
    private static void Watch()
    {
        if (_watcher is not null) return;
        Directory.CreateDirectory(Card.DataDir);
        _watcher = new FileSystemWatcher(Card.DataDir, "notes.json")
            { NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size };
        FileSystemEventHandler changed = (_, _) => { lock (Widgets) foreach (var (id, size) in Widgets) Push(id, size); };
        _watcher.Changed += changed;
        _watcher.Created += changed;
        _watcher.Renamed += (s, e) => changed(s, e);
        _watcher.EnableRaisingEvents = true;
    }
}

/// <summary>The COM class factory interface Factory implements for CoRegisterClassObject.</summary>
[ComImport, Guid("00000001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IClassFactory
{
    [PreserveSig] int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);
    [PreserveSig] int LockServer(bool fLock);
}
