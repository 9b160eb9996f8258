using System.Runtime.InteropServices;
using Board;

namespace Shell;

/// <summary>
/// Keeps a window out of screenshots and screen recordings. Where full exclusion
/// is refused, the window falls back to showing black in captures.
/// </summary>
internal static class CaptureProtection
{
    private const uint WDA_NONE = 0u;
    private const uint WDA_MONITOR = 1u;
    private const uint WDA_EXCLUDEFROMCAPTURE = 17u;

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool SetWindowDisplayAffinity(nint hwnd, uint affinity);

    [DllImport("user32.dll")]
    private static extern bool GetWindowDisplayAffinity(nint hwnd, out uint affinity);

    public static void SetCaptureExcluded(nint hwnd, bool excluded)
    {
        if (hwnd == IntPtr.Zero) return;
        // Returns early when the requested affinity is already set, so repeat calls cost no extra
        // work.
        if (GetWindowDisplayAffinity(hwnd, out uint current)
            && current == (excluded ? WDA_EXCLUDEFROMCAPTURE : WDA_NONE)) return;
        if (!excluded)
        {
            SetWindowDisplayAffinity(hwnd, WDA_NONE);
            return;
        }
        if (SetWindowDisplayAffinity(hwnd, WDA_EXCLUDEFROMCAPTURE)) return;

        // The error is read straight after the failed call, before the fallback call can overwrite
        // it.
        int error = Marshal.GetLastWin32Error();
        // With WDA_MONITOR the window still appears in captures, but shown as black.
        bool fallback = SetWindowDisplayAffinity(hwnd, WDA_MONITOR);
        Logger.WriteLine($"CaptureProtection: exclude from capture failed (error {error}); "
            + (fallback ? "monitor-only fallback applied" : $"monitor-only fallback failed (error {Marshal.GetLastWin32Error()})"));
    }

    /// <summary>The window's current display affinity, or uint.MaxValue when it can't be read.</summary>
    public static uint GetDisplayAffinity(nint hwnd)
        => GetWindowDisplayAffinity(hwnd, out uint affinity) ? affinity : uint.MaxValue;
}
