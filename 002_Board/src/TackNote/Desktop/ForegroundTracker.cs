using System.Runtime.InteropServices;
using Board;
using Shell;

namespace TackNote.Desktop;

/// <summary>
/// Follows the window notes are tacked to: the last window of another app to come to the front.
/// TargetChanged fires when that changes, and when the window is renamed, minimised, restored,
/// hidden or shown by a desktop switch; TargetMoved fires as it moves or resizes. Windows reports
/// these through WinEvent hooks on this (the UI) thread.
/// </summary>
internal sealed class ForegroundTracker : IDisposable
{
    private const uint EventForeground = 0x0003, EventMinimizeStart = 0x0016, EventMinimizeEnd = 0x0017;
    private const uint EventLocationChange = 0x800B, EventNameChange = 0x800C, EventCloaked = 0x8017, EventUncloaked = 0x8018;
    /// <summary>WINEVENT_OUTOFCONTEXT | WINEVENT_SKIPOWNPROCESS: the app's own notes never count.</summary>
    private const uint HookFlags = 0x0002;

    private delegate void WinEventProc(nint hook, uint evt, nint hwnd, int idObject, int idChild, uint thread, uint time);

    [DllImport("user32.dll")]
    private static extern nint SetWinEventHook(uint eventMin, uint eventMax, nint module, WinEventProc proc, uint processId, uint threadId, uint flags);
    [DllImport("user32.dll")]
    private static extern bool UnhookWinEvent(nint hook);
    [DllImport("user32.dll")]
    private static extern uint GetWindowThreadProcessId(nint hwnd, out uint processId);

    /// <summary>Kept in a field so the collector leaves it alive while Windows holds the hooks.</summary>
    private readonly WinEventProc _proc;
    private readonly nint[] _hooks;
    /// <summary>Moves and renames, heard from the target's process only.</summary>
    private nint _targetHook;

    public ForegroundTarget? Current { get; private set; }
    public event Action? TargetChanged;
    public event Action? TargetMoved;

    public ForegroundTracker()
    {
        _proc = OnEvent;
        _hooks =
        [
            SetWinEventHook(EventForeground, EventForeground, 0, _proc, 0, 0, HookFlags),
            SetWinEventHook(EventMinimizeStart, EventMinimizeEnd, 0, _proc, 0, 0, HookFlags),
            SetWinEventHook(EventCloaked, EventUncloaked, 0, _proc, 0, 0, HookFlags),
        ];
        Follow(Sample());
    }

    /// <summary>
    /// The window in front right now, or null when it is one of this app's (a note, the tray menu)
    /// or the taskbar, which are never a target.
    /// </summary>
    public ForegroundTarget? Sample() => TargetOf(WindowInterop.GetForegroundWindow());

    private static ForegroundTarget? TargetOf(nint hwnd)
    {
        if (hwnd == 0) return null;
        GetWindowThreadProcessId(hwnd, out uint pid);
        if (pid == Environment.ProcessId || WindowInterop.GetClassName(hwnd) is "Shell_TrayWnd" or "Shell_SecondaryTrayWnd" or "NotifyIconOverflowWindow")
            return null;
        return ForegroundTarget.FromHandle(hwnd);
    }

    private void OnEvent(nint hook, uint evt, nint hwnd, int idObject, int idChild, uint thread, uint time)
    {
        // Only whole windows count (OBJID_WINDOW, CHILDID_SELF); carets and controls report here too.
        if (idObject != 0 || idChild != 0) return;
        if (evt == EventForeground)
        {
            if (TargetOf(hwnd) is { } target) Follow(target);
        }
        else if (Current != null && hwnd == Current.Hwnd)
        {
            if (evt == EventLocationChange) TargetMoved?.Invoke();
            // A rename that leaves the title as it was (some apps set it again and again) is no change.
            else if (evt != EventNameChange || WindowInterop.GetWindowTitle(hwnd) != Current.Title) Follow(ForegroundTarget.FromHandle(hwnd));
        }
    }

    private void Follow(ForegroundTarget? target)
    {
        if (target?.Hwnd != Current?.Hwnd)
        {
            if (_targetHook != 0) UnhookWinEvent(_targetHook);
            _targetHook = 0;
            if (target != null)
            {
                GetWindowThreadProcessId(target.Hwnd, out uint pid);
                _targetHook = SetWinEventHook(EventLocationChange, EventNameChange, 0, _proc, pid, 0, HookFlags);
            }
        }
        Current = target;
        TargetChanged?.Invoke();
        if (target is { IsBrowser: true }) _ = ReadUrlAsync(target);
    }

    /// <summary>
    /// A browser target gets the page's address, which page-scoped notes match by; the answer is
    /// used only while the same window and title are still the target.
    /// </summary>
    private async Task ReadUrlAsync(ForegroundTarget target)
    {
        string? url = await BrowserUrlReader.ReadAddressBarAsync(target.Hwnd, target.Exe);
        if (url == null || !ReferenceEquals(Current, target)) return;
        Current = target with { Url = url };
        TargetChanged?.Invoke();
    }

    public void Dispose()
    {
        foreach (nint hook in _hooks) UnhookWinEvent(hook);
        if (_targetHook != 0) UnhookWinEvent(_targetHook);
        _targetHook = 0;
    }
}
