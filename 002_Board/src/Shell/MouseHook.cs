using System.Runtime.InteropServices;
using Board;
using Microsoft.UI.Dispatching;
using TackNote;

namespace Shell;

/// <summary>
/// The mouse bindings of the settings: a low-level mouse hook turns the middle or a side button,
/// pressed with the modifiers a binding names, into the tray command its hotkey sends. A matched
/// click is taken, so the window under the cursor never sees it.
/// </summary>
internal sealed class MouseHook : IDisposable
{
    public enum MouseButton { Middle, Back, Forward }

    private const int WM_MBUTTONDOWN = 0x207, WM_MBUTTONUP = 0x208, WM_XBUTTONDOWN = 0x20B, WM_XBUTTONUP = 0x20C;

    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int vKey);

    private readonly DispatcherQueue _queue;
    private readonly Action<TrayWindow.TrayCommand> _invoke;
    /// <summary>Kept in a field so the collector leaves it alive while Windows holds the hook.</summary>
    private readonly WindowInterop.HookProc _proc;
    private nint _hook;
    /// <summary>The button whose press was taken, so its release is taken too.</summary>
    private MouseButton? _taken;

    public MouseHook(DispatcherQueue queue, Action<TrayWindow.TrayCommand> invoke)
    {
        _queue = queue;
        _invoke = invoke;
        _proc = HookProc;
        Enable();
    }

    /// <summary>The bindings as the settings store them, each with its command.</summary>
    private static (string? Combo, TrayWindow.TrayCommand Command)[] Bindings() =>
    [
        (Prefs.Current.TackMouse, TrayWindow.TrayCommand.TackToWindow),
        (Prefs.Current.FloatMouse, TrayWindow.TrayCommand.NewDesktopNote),
        (Prefs.Current.StackMouse, TrayWindow.TrayCommand.StackOnto),
        (Prefs.Current.BoardMouse, TrayWindow.TrayCommand.ShowBoard),
    ];

    /// <summary>Hooks the mouse while any binding is on; with none, every click goes by untouched.</summary>
    public void Enable()
    {
        if (!Bindings().Any(b => !string.IsNullOrEmpty(b.Combo))) Disable();
        else if (_hook == 0) _hook = WindowInterop.SetWindowsHookEx(14, _proc, 0, 0);
    }

    public void Disable()
    {
        if (_hook == 0) return;
        WindowInterop.UnhookWindowsHookEx(_hook);
        _hook = 0;
        _taken = null;
    }

    public void Dispose() => Disable();

    /// <summary>
    /// The stored form of a binding, modifiers in the hotkeys' order: "Ctrl+Shift+XButton1". Back and
    /// Forward are the first and second side buttons.
    /// </summary>
    public static string FormatCombo(bool ctrl, bool alt, bool shift, bool win, MouseButton button)
    {
        var parts = new List<string>();
        if (ctrl) parts.Add("Ctrl");
        if (shift) parts.Add("Shift");
        if (alt) parts.Add("Alt");
        if (win) parts.Add("Win");
        parts.Add(button switch { MouseButton.Middle => "MButton", MouseButton.Back => "XButton1", _ => "XButton2" });
        return string.Join("+", parts);
    }

    /// <summary>Same parts in any order and case, so a hand-edited setting still matches.</summary>
    private static bool SameCombo(string? a, string b) =>
        a != null && a.Split('+', StringSplitOptions.TrimEntries).Order(StringComparer.OrdinalIgnoreCase)
            .SequenceEqual(b.Split('+').Order(StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase);

    private static bool Held(int vk) => (GetAsyncKeyState(vk) & 0x8000) != 0;

    private nint HookProc(int code, nint wParam, nint lParam)
    {
        int msg = (int)wParam;
        if (code >= 0 && msg is WM_MBUTTONDOWN or WM_MBUTTONUP or WM_XBUTTONDOWN or WM_XBUTTONUP)
        {
            // The side button's number is the high word of mouseData, after the 8-byte point.
            var button = msg is WM_MBUTTONDOWN or WM_MBUTTONUP ? MouseButton.Middle
                : (Marshal.ReadInt32(lParam, 8) >> 16) == 1 ? MouseButton.Back : MouseButton.Forward;
            if (msg is WM_MBUTTONUP or WM_XBUTTONUP)
            {
                if (_taken == button) { _taken = null; return 1; }
            }
            else
            {
                // 0x11 Ctrl, 0x12 Alt, 0x10 Shift, 0x5B and 0x5C the Windows keys.
                string combo = FormatCombo(Held(0x11), Held(0x12), Held(0x10), Held(0x5B) || Held(0x5C), button);
                var match = Bindings().FirstOrDefault(b => SameCombo(b.Combo, combo));
                if (match.Combo != null)
                {
                    _taken = button;
                    // The hook must return at once, so the command runs later on the UI queue.
                    _queue.TryEnqueue(() => _invoke(match.Command));
                    return 1;
                }
            }
        }
        return WindowInterop.CallNextHookEx(_hook, code, wParam, lParam);
    }
}
