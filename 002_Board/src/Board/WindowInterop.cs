using System.Runtime.InteropServices;
using System.Text;

namespace Board;

/// <summary>
/// The app's Win32 layer: user32, shell32, dwmapi, comctl32 and kernel32 called directly,
/// for what WinUI 3 has no API of its own (tray icon, hotkeys, hooks, subclassing, other apps'
/// windows, DPI). Strings go as UTF-16 to the W functions.
/// </summary>
internal static class WindowInterop
{
    public const nint HWND_TOPMOST = -1, HWND_NOTOPMOST = -2;
    public const uint MOD_ALT = 0x0001, MOD_CONTROL = 0x0002, MOD_SHIFT = 0x0004, MOD_WIN = 0x0008, MOD_NOREPEAT = 0x4000;
    public const uint NIF_MESSAGE = 0x01, NIF_ICON = 0x02, NIF_TIP = 0x04, NIM_ADD = 0, NIM_DELETE = 2;
    public const uint MF_POPUP = 0x0010, MF_SEPARATOR = 0x0800;
    public const uint TPM_RIGHTBUTTON = 0x0002, TPM_BOTTOMALIGN = 0x0020, TPM_RETURNCMD = 0x0100, TPM_LAYOUTRTL = 0x8000;
    public const uint WM_ENDSESSION = 0x0016, WM_CONTEXTMENU = 0x007B, WM_RBUTTONUP = 0x0205, WM_HOTKEY = 0x0312;
    public const int SM_CXSMICON = 49;
    public const uint IMAGE_ICON = 1, LR_LOADFROMFILE = 0x0010;

    /// <summary>RECT</summary>
    public struct WindowRect { public int Left, Top, Right, Bottom; }

    /// <summary>RECT, as the stack windows name it.</summary>
    public struct NativeRect
    {
        public int Left, Top, Right, Bottom;
        public static implicit operator NativeRect(WindowRect r) => new() { Left = r.Left, Top = r.Top, Right = r.Right, Bottom = r.Bottom };
    }

    /// <summary>POINT</summary>
    public struct NativePoint { public int X, Y; }

    /// <summary>POINT: a cursor position, a client origin, the point of a low-level mouse hook.</summary>
    public struct ScreenPoint
    {
        public int X, Y;
        public static implicit operator NativePoint(ScreenPoint p) => new() { X = p.X, Y = p.Y };
    }

    /// <summary>NOTIFYICONDATAW</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NotifyIconData
    {
        public uint cbSize;
        public nint hWnd;
        public uint uID, uFlags, uCallbackMessage;
        public nint hIcon;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string szTip;
        public uint dwState, dwStateMask;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string szInfo;
        public uint uVersion;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szInfoTitle;
        public uint dwInfoFlags;
        public Guid guidItem;
        public nint hBalloonIcon;
    }

    /// <summary>NOTIFYICONIDENTIFIER</summary>
    public struct NotifyIconQuery
    {
        public uint cbSize;
        public nint hWnd;
        public uint uID;
        public Guid guidItem;
    }

    /// <summary>WNDCLASSEXW</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WindowClassEx
    {
        public uint cbSize, style;
        public nint lpfnWndProc;
        public int cbClsExtra, cbWndExtra;
        public nint hInstance, hIcon, hCursor, hbrBackground;
        public string? lpszMenuName, lpszClassName;
        public nint hIconSm;
    }

    /// <summary>WNDCLASSEXW, as the tray window names it.</summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WindowClassInfo
    {
        public uint cbSize, style;
        public nint lpfnWndProc;
        public int cbClsExtra, cbWndExtra;
        public nint hInstance, hIcon, hCursor, hbrBackground;
        public string? lpszMenuName, lpszClassName;
        public nint hIconSm;
    }

    public delegate nint SubclassProc(nint hWnd, uint msg, nint wParam, nint lParam, nuint id, nuint data);
    public delegate nint HookProc(int code, nint wParam, nint lParam);
    public delegate nint WndProcDelegate(nint hWnd, uint msg, nint wParam, nint lParam);
    public delegate nint WindowProc(nint hWnd, uint msg, nint wParam, nint lParam);
    public delegate bool EnumWindowsProc(nint hWnd, nint lParam);

    // ---- menus

    [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern bool AppendMenuW(nint menu, uint flags, nuint id, string? item);
    [DllImport("user32.dll")] public static extern nint CreatePopupMenu();
    [DllImport("user32.dll")] public static extern bool DestroyMenu(nint menu);
    /// <summary>TrackPopupMenuEx: TrackPopupMenu without its reserved argument. With TPM_RETURNCMD it returns the chosen id.</summary>
    [DllImport("user32.dll", EntryPoint = "TrackPopupMenuEx")] public static extern uint TrackPopupMenu(nint menu, uint flags, int x, int y, nint hWnd, nint tpmParams);

    // ---- window classes and windows

    [DllImport("user32.dll", EntryPoint = "CreateWindowExW", CharSet = CharSet.Unicode)]
    public static extern nint CreateWindowEx(uint exStyle, string className, string? windowName, uint style, int x, int y, int width, int height, nint parent, nint menu, nint instance, nint param);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    public static extern nint CreateWindowExW(uint exStyle, string className, string? windowName, uint style, int x, int y, int width, int height, nint parent, nint menu, nint instance, nint param);
    [DllImport("user32.dll", EntryPoint = "DefWindowProcW")] public static extern nint DefWindowProc(nint hWnd, uint msg, nint wParam, nint lParam);
    [DllImport("user32.dll")] public static extern nint DefWindowProcW(nint hWnd, uint msg, nint wParam, nint lParam);
    [DllImport("comctl32.dll")] public static extern nint DefSubclassProc(nint hWnd, uint msg, nint wParam, nint lParam);
    [DllImport("user32.dll")] public static extern bool DestroyWindow(nint hWnd);
    [DllImport("user32.dll", EntryPoint = "RegisterClassExW", CharSet = CharSet.Unicode)] public static extern ushort RegisterClassEx(ref WindowClassEx windowClass);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern ushort RegisterClassExW(ref WindowClassInfo windowClass);
    [DllImport("kernel32.dll", EntryPoint = "GetModuleHandleW", CharSet = CharSet.Unicode)] public static extern nint GetModuleHandle(string? moduleName);
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)] public static extern nint GetModuleHandleW(string? moduleName);

    // ---- messages and hotkeys

    [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern uint RegisterWindowMessageW(string message);
    [DllImport("user32.dll")] public static extern bool PostMessageW(nint hWnd, uint msg, nint wParam, nint lParam);
    [DllImport("user32.dll")] public static extern bool RegisterHotKey(nint hWnd, int id, uint modifiers, uint vk);
    [DllImport("user32.dll")] public static extern bool UnregisterHotKey(nint hWnd, int id);

    // ---- window lookup and state

    [DllImport("user32.dll")] public static extern bool EnumWindows(EnumWindowsProc callback, nint lParam);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern nint FindWindowW(string? className, string? windowName);
    [DllImport("user32.dll")] public static extern nint GetForegroundWindow();
    [DllImport("user32.dll")] public static extern nint GetWindow(nint hWnd, uint command);
    [DllImport("user32.dll")] public static extern bool IsIconic(nint hWnd);
    [DllImport("user32.dll")] public static extern bool IsWindow(nint hWnd);
    [DllImport("user32.dll")] public static extern bool IsWindowVisible(nint hWnd);
    [DllImport("user32.dll")] public static extern bool ShowWindow(nint hWnd, int command);
    [DllImport("user32.dll")] public static extern bool SetForegroundWindow(nint hWnd);
    [DllImport("user32.dll")] private static extern bool BringWindowToTop(nint hWnd);
    [DllImport("user32.dll")] private static extern bool AttachThreadInput(uint attach, uint attachTo, bool on);
    [DllImport("user32.dll")] private static extern uint GetWindowThreadProcessId(nint hWnd, out uint processId);
    [DllImport("kernel32.dll")] private static extern uint GetCurrentThreadId();
    [DllImport("user32.dll", CharSet = CharSet.Unicode)] private static extern int GetWindowTextLengthW(nint hWnd);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)] private static extern int GetWindowTextW(nint hWnd, StringBuilder text, int max);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)] private static extern int GetClassNameW(nint hWnd, StringBuilder name, int max);
    [DllImport("kernel32.dll")] private static extern nint OpenProcess(uint access, bool inherit, uint processId);
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)] private static extern bool QueryFullProcessImageNameW(nint process, uint flags, StringBuilder name, ref int size);
    [DllImport("kernel32.dll")] private static extern bool CloseHandle(nint handle);

    /// <summary>GetActiveWindow: this (the UI) thread's active window, the one the user is working in.</summary>
    [DllImport("user32.dll", EntryPoint = "GetActiveWindow")] public static extern nint GetActiveWindow();

    // ---- position and style

    [DllImport("user32.dll")] public static extern int GetSystemMetrics(int index);
    [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")] public static extern nint GetWindowLongPtr(nint hWnd, int index);
    [DllImport("user32.dll")] public static extern nint GetWindowLongPtrW(nint hWnd, int index);
    [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")] public static extern nint SetWindowLongPtr(nint hWnd, int index, nint value);
    [DllImport("user32.dll")] public static extern nint SetWindowLongPtrW(nint hWnd, int index, nint value);
    [DllImport("user32.dll")] public static extern bool SetWindowPos(nint hWnd, nint insertAfter, int x, int y, int cx, int cy, uint flags);
    [DllImport("dwmapi.dll")] public static extern int DwmGetWindowAttribute(nint hWnd, int attribute, out WindowRect value, int size);
    [DllImport("dwmapi.dll")] private static extern int DwmGetWindowAttribute(nint hWnd, int attribute, out int value, int size);
    [DllImport("user32.dll")] private static extern uint GetDpiForWindow(nint hWnd);
    /// <summary>GetDpiForSystem</summary>
    [DllImport("user32.dll", EntryPoint = "GetDpiForSystem")] public static extern uint GetSystemDpi();
    /// <summary>ClientToScreen on a zero point: the client area's top-left in screen pixels.</summary>
    [DllImport("user32.dll", EntryPoint = "ClientToScreen")] public static extern bool GetClientOrigin(nint hWnd, ref ScreenPoint point);

    // ---- rectangles and cursor

    [DllImport("user32.dll")] public static extern bool GetWindowRect(nint hWnd, out WindowRect rect);
    [DllImport("user32.dll")] public static extern bool GetCursorPos(out ScreenPoint point);

    // ---- resize drag: the pointer is released and the press handed to Windows as a border press

    /// <summary>ReleaseCapture</summary>
    [DllImport("user32.dll", EntryPoint = "ReleaseCapture")] public static extern bool ReleaseCapture();
    /// <summary>SendMessageW</summary>
    [DllImport("user32.dll", EntryPoint = "SendMessageW")] public static extern nint SendMessage(nint hWnd, uint msg, nint wParam, nint lParam);

    // ---- hooks, subclassing, tray

    [DllImport("comctl32.dll")] public static extern bool SetWindowSubclass(nint hWnd, SubclassProc proc, nuint id, nuint data);
    [DllImport("user32.dll", EntryPoint = "SetWindowsHookExW")] public static extern nint SetWindowsHookEx(int hookId, HookProc proc, nint module, uint threadId);
    [DllImport("user32.dll")] public static extern bool UnhookWindowsHookEx(nint hook);
    [DllImport("user32.dll")] public static extern nint CallNextHookEx(nint hook, int code, nint wParam, nint lParam);
    [DllImport("shell32.dll", CharSet = CharSet.Unicode)] public static extern bool Shell_NotifyIconW(uint message, ref NotifyIconData data);
    [DllImport("shell32.dll")] public static extern int Shell_NotifyIconGetRect(ref NotifyIconQuery identifier, out WindowRect rect);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern nint LoadImageW(nint instance, string name, uint type, int cx, int cy, uint load);

    // ---- app-level helpers

    /// <summary>The window's scale: 1.0 at 96 DPI, 1.5 at 144. A reported 0 (no such window) counts as 1.0.</summary>
    public static double GetDpiScale(nint hWnd)
    {
        uint dpi = GetDpiForWindow(hWnd);
        return dpi != 0 ? dpi / 96.0 : 1.0;
    }

    /// <summary>
    /// Raises and activates the window, even when another app is in front. Windows lets only the
    /// foreground thread hand out the foreground, so this thread joins that thread's input while it asks.
    /// </summary>
    public static void ForceForeground(nint hWnd)
    {
        uint front = GetWindowThreadProcessId(GetForegroundWindow(), out _), self = GetCurrentThreadId();
        if (front != self) AttachThreadInput(self, front, true);
        BringWindowToTop(hWnd);
        SetForegroundWindow(hWnd);
        if (front != self) AttachThreadInput(self, front, false);
    }

    public static string GetWindowTitle(nint hWnd)
    {
        var text = new StringBuilder(GetWindowTextLengthW(hWnd) + 1);
        GetWindowTextW(hWnd, text, text.Capacity);
        return text.ToString();
    }

    public static string GetClassName(nint hWnd)
    {
        // 256 is the longest class name Windows allows.
        var name = new StringBuilder(256);
        GetClassNameW(hWnd, name, name.Capacity);
        return name.ToString();
    }

    /// <summary>The file name of the window's process image, e.g. "chrome.exe"; empty when the process can't be read.</summary>
    public static string GetExeName(nint hWnd)
    {
        GetWindowThreadProcessId(hWnd, out uint pid);
        // PROCESS_QUERY_LIMITED_INFORMATION is granted even for elevated processes.
        nint process = OpenProcess(0x1000, false, pid);
        if (process == 0) return "";
        var path = new StringBuilder(1024);
        int size = path.Capacity;
        bool ok = QueryFullProcessImageNameW(process, 0, path, ref size);
        CloseHandle(process);
        return ok ? Path.GetFileName(path.ToString()) : "";
    }

    /// <summary>The whole window rectangle in screen pixels, or null when the window is gone.</summary>
    public static WindowRect? GetWindowRect(nint hWnd) => GetWindowRect(hWnd, out var rect) ? rect : null;

    public static WindowRect GetWindowBounds(nint hWnd) => GetWindowRect(hWnd) ?? default;

    /// <summary>The visible frame, without the invisible resize borders GetWindowRect includes.</summary>
    public static WindowRect GetExtendedFrameBounds(nint hWnd)
    {
        // 9 is DWMWA_EXTENDED_FRAME_BOUNDS.
        DwmGetWindowAttribute(hWnd, 9, out WindowRect rect, Marshal.SizeOf<WindowRect>());
        return rect;
    }

    /// <summary>Cloaked windows (another virtual desktop, suspended UWP apps) count as visible but are not on screen.</summary>
    public static bool IsCloaked(nint hWnd) => DwmGetWindowAttribute(hWnd, 14 /* DWMWA_CLOAKED */, out int cloaked, sizeof(int)) == 0 && cloaked != 0;
}
