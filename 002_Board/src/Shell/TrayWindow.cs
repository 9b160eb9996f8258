using System.Runtime.InteropServices;
using Board;
using TackNote;

namespace Shell;

/// <summary>
/// Owns the notification-area ("system tray") icon: a plain old Win32 tray
/// icon with a popup menu, plus the global hotkeys and session notifications
/// that arrive on the same hidden window. WinUI 3 has no built-in tray icon,
/// and the one thing this app cannot do without is to live in the tray —
/// when you've stepped away, this is the only way back in. The API is used
/// directly via P/Invoke.
/// </summary>
internal sealed class TrayWindow : IDisposable
{
    /// <summary>Everything the tray menu can ask the app to do.</summary>
    public enum TrayCommand
    {
        /// <summary>
        /// These values double as the menu item ids passed to AppendMenuW and come back unchanged
        /// from TrackPopupMenu, so they must stay below JumpBase and never be 0, which means the
        /// menu was dismissed.
        /// </summary>
        TackToWindow = 1,
        NewDesktopNote = 2,
        StackOnto = 3,
        ShowBoard = 4,
        BringDesktopFront = 5,
        SendDesktopBack = 6,
        TidyDesktop = 7,
        LockPrivate = 8,
        Settings = 9,
        Guide = 10,
        Feedback = 11,
        OpenDataFolder = 12,
        Quit = 13,
        Walkthrough = 14,
        License = 15,
        SyncNow = 16,
        CheckUpdates = 17,
        CaptureText = 18,
        /// <summary>Recent notes occupy a range so jumping to one is just its offset.</summary>
        JumpBase = 1000,
    }

    /// <summary>Every global hotkey, by OS-level registration id.</summary>
    private static readonly (int Id, TrayCommand Action)[] HotkeyIds =
    {
        (1, TrayCommand.TackToWindow),
        (2, TrayCommand.NewDesktopNote),
        (3, TrayCommand.StackOnto),
        (4, TrayCommand.ShowBoard),
        (5, TrayCommand.CaptureText),
    };

    /// <summary>The entries that fill the recent-notes submenu — most recent first.</summary>
    public Func<IReadOnlyList<Note>>? RecentNotes { get; set; }

    /// <summary>The global-hotkey strings currently blocked, for the settings window.</summary>
    public static IReadOnlyList<string> Taken { get; private set; } = Array.Empty<string>();

    /// <summary>Whether sync is switched on, which decides if "Sync now" shows in the menu.</summary>
    public Func<bool>? SyncOn { get; set; }

    /// <summary>The combos that failed to register on the last pass.</summary>
    public List<string> HotkeyFailures { get; } = new();

    /// <summary>
    /// Posted to a window registered with WTSRegisterSessionNotification; wParam carries the kind
    /// of change.
    /// </summary>
    private const uint WM_WTSSESSION_CHANGE = 0x02B1;
    private const int WTS_SESSION_LOCK = 0x7;

    [DllImport("wtsapi32.dll")]
    private static extern bool WTSRegisterSessionNotification(nint hWnd, int dwFlags);
    [DllImport("wtsapi32.dll")]
    private static extern bool WTSUnRegisterSessionNotification(nint hWnd);

    private readonly nint _icon;
    private readonly WindowInterop.WndProcDelegate _proc;
    private readonly uint _taskbarCreated;
    /// <summary>
    /// A private message id in the WM_APP range, so it cannot collide with a system message; the
    /// shell sends it for mouse and keyboard activity on the icon.
    /// </summary>
    private const uint CallbackMessage = 0x8001;

    public event Action<TrayCommand>? Invoked;
    public event Action<Note>? JumpRequested;
    /// <summary>The tray icon's own window.</summary>
    public nint Hwnd { get; }

    // Fires the moment the screen locks. There is no WinRT event for it —
    // Win32's session notifications are the only way to hear about it.
    public event Action? SessionLocked;

    /// <summary>
    /// Fires when Windows ends the session (sign-out, shutdown, restart) —
    /// the last chance to save before the process goes away.
    /// </summary>
    public event Action? SessionEnding;

    /// <summary>
    /// Order matters: the window must exist before the icon, hotkeys and session notifications can
    /// be attached to Hwnd.
    /// </summary>
    public TrayWindow()
    {
        // The delegate is kept in a field so the garbage collector cannot collect it while Windows
        // still calls the native pointer made from it.
        _proc = WndProc;
        // Explorer broadcasts this message when the taskbar is recreated; its id is only known at
        // run time, so it is compared in WndProc rather than in a switch.
        _taskbarCreated = WindowInterop.RegisterWindowMessageW("TaskbarCreated");

        // Create the hidden window and hook the window procedure — WinUI 3
        // has no WndProc hook of its own.
        var wc = new WindowInterop.WindowClassInfo
        {
            cbSize = (uint)Marshal.SizeOf<WindowInterop.WindowClassInfo>(),
            lpfnWndProc = Marshal.GetFunctionPointerForDelegate(_proc),
            hInstance = WindowInterop.GetModuleHandleW(null),
            lpszClassName = "TackNoteTrayIconWindow",
        };
        WindowInterop.RegisterClassExW(ref wc);
        // A hidden top-level window (no parent); it is never shown.
        Hwnd = WindowInterop.CreateWindowExW(0, wc.lpszClassName, "TackNote", 0, 0, 0, 0, 0,
            nint.Zero, nint.Zero, wc.hInstance, nint.Zero);

        // Loaded from file at the small-icon size the system asks for.
        var iconPath = Path.Combine(AppContext.BaseDirectory, "Assets", "TackNote.ico");
        // The image is loaded at the system small-icon size, so the icon stays sharp on high-DPI
        // displays.
        int px = WindowInterop.GetSystemMetrics(WindowInterop.SM_CXSMICON);
        _icon = WindowInterop.LoadImageW(nint.Zero, iconPath, WindowInterop.IMAGE_ICON, px, px, WindowInterop.LR_LOADFROMFILE);

        AddToTray();
        RegisterHotkeys();
        // Flag 0 asks only for this session's changes.
        WTSRegisterSessionNotification(Hwnd, 0);
    }

    // ---- hotkeys --------------------------------------------------------

    /// <summary>Drops every global hotkey registration.</summary>
    public void UnregisterAllHotkeys()
    {
        foreach (var (id, _) in HotkeyIds)
            WindowInterop.UnregisterHotKey(Hwnd, id);
    }

    /// <summary>
    /// Re-registers the whole set of global hotkeys — global, so they work from
    /// any application while a note is open, unlike accelerators.
    /// Registration of one combo can fail when something else already owns
    /// it (Snipping Tool and screen-capture tools are the usual holders):
    /// a dead hotkey with no indication is the classic bug here, so each
    /// failure is collected and logged, and tried again on the next call.
    /// </summary>
    public void RegisterHotkeys()
    {
        // The list is rebuilt on every pass, so a combo freed since the last call drops out of it.
        HotkeyFailures.Clear();
        foreach (var (id, action) in HotkeyIds)
        {
            // Unregistering first lets a changed combo replace the old one under the same id;
            // otherwise RegisterHotKey would fail on the id already in use.
            WindowInterop.UnregisterHotKey(Hwnd, id);
            string combo = ComboFor(action);
            // A combo that does not parse is skipped without being recorded as a failure, so it
            // never appears in Taken.
            if (!HotkeyParser.TryParseHotkey(combo, out uint fsModifiers, out uint vk)) continue;

            // MOD_NOREPEAT: holding the chord down would otherwise fire
            // this on every auto-repeat, which for a toggle means flapping.
            if (!WindowInterop.RegisterHotKey(Hwnd, id, fsModifiers | WindowInterop.MOD_NOREPEAT, vk))
                HotkeyFailures.Add(combo);
        }
        // Taken gets a snapshot, not the live list, so the next Clear does not empty what the
        // settings window is showing.
        Taken = HotkeyFailures.ToList();
        // Record when a hotkey is dead instead of leaving it silently inert.
        foreach (string combo in HotkeyFailures)
            Logger.WriteLine($"Hotkey blocked by another app: {combo}");
    }

    /// <summary>
    /// Any command without a hotkey maps to an empty string, which the parser rejects.
    /// </summary>
    private static string ComboFor(TrayCommand action) => action switch
    {
        TrayCommand.TackToWindow => Prefs.Current.TackHotkey,
        TrayCommand.NewDesktopNote => Prefs.Current.FloatHotkey,
        TrayCommand.StackOnto => Prefs.Current.StackHotkey,
        TrayCommand.ShowBoard => Prefs.Current.BoardHotkey,
        TrayCommand.CaptureText => Prefs.Current.CaptureHotkey,
        _ => "",
    };

    private void AddToTray()
    {
        var data = NewData();
        data.uFlags = WindowInterop.NIF_ICON | WindowInterop.NIF_MESSAGE | WindowInterop.NIF_TIP;
        if (!WindowInterop.Shell_NotifyIconW(WindowInterop.NIM_ADD, ref data))
            Logger.WriteLine("Shell_NotifyIconW(NIM_ADD) failed — likely a UIPI boundary, the taskbar is running elevated.");
    }

    /// <summary>
    /// The icon's on-screen rect. Null when the rect isn't resolvable, or
    /// when it doesn't lie within the taskbar window itself.
    /// </summary>
    public WindowInterop.WindowRect? GetTrayIconBounds()
    {
        // uID 1 must match the id in NewData, or the shell will not find this icon.
        var id = new WindowInterop.NotifyIconQuery
        {
            cbSize = (uint)Marshal.SizeOf<WindowInterop.NotifyIconQuery>(),
            hWnd = Hwnd,
            uID = 1,
        };
        // A non-zero HRESULT or a zero-width rect means there is no usable position.
        if (WindowInterop.Shell_NotifyIconGetRect(ref id, out var r) != 0 || r.Right <= r.Left)
            return null;
        // An icon rect that reaches outside the taskbar's own window is not
        // an icon sitting on the bar, so it is not reported.
        nint taskbar = WindowInterop.FindWindowW("Shell_TrayWnd", null);
        // If the taskbar cannot be found, the rect is returned without this check.
        if (taskbar != nint.Zero && WindowInterop.GetWindowRect(taskbar, out var bar)
            && (r.Left < bar.Left || r.Right > bar.Right
                || r.Top < bar.Top || r.Bottom > bar.Bottom))
            return null;
        return r;
    }

    /// <summary>
    /// NIM_ADD and NIM_DELETE identify the icon by hWnd and uID, so both calls build their data
    /// here.
    /// </summary>
    private WindowInterop.NotifyIconData NewData() => new()
    {
        cbSize = (uint)Marshal.SizeOf<WindowInterop.NotifyIconData>(),
        hWnd = Hwnd,
        uID = 1,
        uCallbackMessage = CallbackMessage,
        hIcon = _icon,
        szTip = "TackNote",
        szInfo = "",
        szInfoTitle = "",
    };

    private nint WndProc(nint hwnd, uint msg, nint wParam, nint lParam)
    {
        if (msg == CallbackMessage)
        {
            // Only the low word of lParam holds the mouse or keyboard message, since this code
            // reads the callback in that form.
            uint mouseMsg = (uint)(lParam.ToInt64() & 0xFFFF);
            if (mouseMsg == 0x0202 /* WM_LBUTTONUP */)
                Invoked?.Invoke(TrayCommand.ShowBoard);
            // WM_RBUTTONUP, and WM_CONTEXTMENU for the keyboard (VK_APPS / Shift+F10).
            else if (mouseMsg is WindowInterop.WM_RBUTTONUP or WindowInterop.WM_CONTEXTMENU)
                ShowMenu();
            return nint.Zero;
        }
        if (msg == WindowInterop.WM_HOTKEY)
        {
            // wParam is the id given to RegisterHotKey; for example, 4 runs ShowBoard.
            int id = wParam.ToInt32();
            foreach (var (registered, action) in HotkeyIds)
                if (registered == id) Invoked?.Invoke(action);
            return nint.Zero;
        }
        if (msg == WM_WTSSESSION_CHANGE && wParam.ToInt32() == WTS_SESSION_LOCK)
        {
            SessionLocked?.Invoke();
            return nint.Zero;
        }
        // WM_ENDSESSION with a non-zero wParam: the session really is ending.
        if (msg == WindowInterop.WM_ENDSESSION && wParam != nint.Zero)
        {
            SessionEnding?.Invoke();
            return nint.Zero;
        }
        // Without this, the icon disappears for good after Explorer restarts.
        if (msg == _taskbarCreated)
        {
            // Explorer was restarted and the tray icon went with it.
            AddToTray();
            return nint.Zero;
        }
        // Everything else, including the rest of the session messages, gets default handling.
        return WindowInterop.DefWindowProcW(hwnd, msg, wParam, lParam);
    }

    private void ShowMenu()
    {
        var menu = WindowInterop.CreatePopupMenu();
        string jumpTitle = Loc.Localize("t_recent");
        nint jump = WindowInterop.CreatePopupMenu();

        // Title line at the top, by status: a licence check-in that is due
        // or has lapsed, days left in a trial, or that it has ended — a bare
        // "Buy licence" tells a paid user nothing. Each opens the licence page.
        var standing = Licensing.CheckInStanding;
        // A licensed user gets a title line only when a check-in is due soon; every other Licensed
        // standing shows no title.
        switch (Licensing.Status)
        {
            case Licensing.LicenseStatus.Licensed:
                if (standing.Kind != Licensing.StandingKind.DueSoon) break;
                Item(menu, TrayCommand.License, Loc.Localize("s_checkin_due")); WindowInterop.AppendMenuW(menu, WindowInterop.MF_SEPARATOR, 0, null);
                break;
            case Licensing.LicenseStatus.Expired:
                if (standing.Kind == Licensing.StandingKind.Lapsed)
                    Item(menu, TrayCommand.License, Loc.Localize("s_checkin_lapsed"));
                else
                    Item(menu, TrayCommand.License, Loc.Localize("s_trial_over"));
                WindowInterop.AppendMenuW(menu, WindowInterop.MF_SEPARATOR, 0, null);
                break;
            case Licensing.LicenseStatus.Trial:
                int left = Licensing.TrialDaysLeft;
                Item(menu, TrayCommand.License, Loc.Plural("s_trial_days_n", left), null); WindowInterop.AppendMenuW(menu, WindowInterop.MF_SEPARATOR, 0, null);
                break;
        }

        Item(menu, TrayCommand.TackToWindow, Loc.Localize("w_tray_tack"), Prefs.Current.TackHotkey);
        Item(menu, TrayCommand.NewDesktopNote, Loc.Localize("w_tray_new"), Prefs.Current.FloatHotkey);
        Item(menu, TrayCommand.StackOnto, Loc.Localize("w_tray_stack"), Prefs.Current.StackHotkey);
        WindowInterop.AppendMenuW(menu, WindowInterop.MF_SEPARATOR, 0, null);
        Item(menu, TrayCommand.ShowBoard, Loc.Localize("w_tray_board"), Prefs.Current.BoardHotkey);
        Item(menu, TrayCommand.CaptureText, Loc.Localize("s_capture_text"), Prefs.Current.CaptureHotkey);

        // Recently-active notes in a submenu; a private note shows a
        // placeholder title while the app is locked.
        var recents = RecentNotes?.Invoke() ?? [];
        if (recents.Count > 0)
        {
            for (int i = 0; i < recents.Count; i++)
            {
                var n = recents[i];
                // The title is hidden while the app is locked, so a private note's text never
                // shows in the menu.
                string t = n.IsPrivate && !AppLock.Unlocked ? Loc.Localize("w_board_private") : n.DisplayTitle;
                // Long titles are cut to 40 characters, e.g. a 55-character title becomes its
                // first 40 plus an ellipsis.
                if (t.Length > 40) t = t[..40] + "…";

                // A single & would turn the next letter into a menu mnemonic, so it is doubled to
                // show literally. The item id is JumpBase plus the list index.
                WindowInterop.AppendMenuW(jump, 0, (nuint)(TrayCommand.JumpBase + i), $"{t}  ·  {n.AppName}".Replace("&", "&&"));
            }
            // An empty submenu is never attached when there are no recent notes.
            WindowInterop.AppendMenuW(menu, WindowInterop.MF_POPUP, (nuint)jump.ToInt64(), jumpTitle);
        }
        // An unattached submenu is not destroyed with the menu, so it goes now.
        else WindowInterop.DestroyMenu(jump);

        WindowInterop.AppendMenuW(menu, WindowInterop.MF_SEPARATOR, 0, null);
        Item(menu, TrayCommand.BringDesktopFront, Loc.Localize("w_tray_front"));
        Item(menu, TrayCommand.SendDesktopBack, Loc.Localize("w_tray_back"));
        Item(menu, TrayCommand.TidyDesktop, Loc.Localize("w_tray_tidy"));
        Item(menu, TrayCommand.LockPrivate, Loc.Localize("w_tray_lock"));

        WindowInterop.AppendMenuW(menu, WindowInterop.MF_SEPARATOR, 0, null);
        if (SyncOn?.Invoke() ?? false) Item(menu, TrayCommand.SyncNow, Loc.Localize("s_sync_now"));
        Item(menu, TrayCommand.Settings, Loc.Localize("w_tray_settings"));
        if (AppUpdater.IsInstalled)
            Item(menu, TrayCommand.CheckUpdates, Loc.Localize("s_check_updates"));
        // A standing "Buy licence" while paid up would be a misclick waiting
        // to happen — the title line above already says where things stand.
        if (Licensing.Status == Licensing.LicenseStatus.Trial)
            Item(menu, TrayCommand.License, Loc.Localize("w_tray_license"));
        Item(menu, TrayCommand.Walkthrough, Loc.Localize("w_tray_walkthrough"));
        Item(menu, TrayCommand.Guide, Loc.Localize("w_tray_guide"));
        Item(menu, TrayCommand.Feedback, Loc.Localize("w_tray_feedback"));
        Item(menu, TrayCommand.OpenDataFolder, Loc.Localize("w_tray_data"));
        WindowInterop.AppendMenuW(menu, WindowInterop.MF_SEPARATOR, 0, null);
        Item(menu, TrayCommand.Quit, Loc.Localize("w_tray_quit"));

        // The position is read before SetForegroundWindow, so the menu opens where the click
        // happened.
        WindowInterop.GetCursorPos(out var cursor);
        // The owner window must be in the foreground, or the menu won't
        // close when the user clicks elsewhere.
        WindowInterop.SetForegroundWindow(Hwnd);
        // TPM_RETURNCMD returns the chosen id directly instead of posting WM_COMMAND, so the
        // choice is handled right here.
        uint id = WindowInterop.TrackPopupMenu(menu,
            WindowInterop.TPM_RETURNCMD | WindowInterop.TPM_RIGHTBUTTON | WindowInterop.TPM_BOTTOMALIGN |
            (Loc.RightToLeft ? WindowInterop.TPM_LAYOUTRTL : 0),
            cursor.X, cursor.Y, Hwnd, nint.Zero);
        // Post WM_NULL so the window processes a message once the menu has
        // closed; otherwise a later click on the tray icon can go astray.
        WindowInterop.PostMessageW(Hwnd, 0, nint.Zero, nint.Zero);
        // The attached submenu is destroyed together with its parent menu.
        WindowInterop.DestroyMenu(menu);

        if (id == 0) return;

        if (id >= (uint)TrayCommand.JumpBase)
        {
            // Example: id 1003 picks recents[3]. The bounds check guards against an id outside the
            // list captured for this menu.
            int recentIx = (int)id - (int)TrayCommand.JumpBase;
            if (recentIx < recents.Count) JumpRequested?.Invoke(recents[recentIx]);
        }
        else
        {
            Invoked?.Invoke((TrayCommand)id);
        }
    }

    /// <summary>
    /// A tab in the label right-aligns the shortcut text in the menu; an empty or null key leaves
    /// the label plain.
    /// </summary>
    private static void Item(nint menu, TrayCommand id, string label, string? key = null) =>
        WindowInterop.AppendMenuW(menu, 0, (nuint)id, key is { Length: > 0 } ? $"{label}\t{key}" : label);

    /// <summary>
    /// Cleanup runs in reverse of setup, and the window is destroyed last, since every earlier call
    /// names Hwnd.
    /// </summary>
    public void Dispose()
    {
        foreach (var (id, _) in HotkeyIds)
            WindowInterop.UnregisterHotKey(Hwnd, id);
        WTSUnRegisterSessionNotification(Hwnd);
        var data = NewData();
        WindowInterop.Shell_NotifyIconW(WindowInterop.NIM_DELETE, ref data);
        WindowInterop.DestroyWindow(Hwnd);
    }
}
