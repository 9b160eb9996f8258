using System.IO;

namespace TackNote;

/// <summary>One-line diagnostics of the widget provider (start, language, reads, launches) — the things the
/// unit tests can't reach because they need the Widgets board. Shared by every process of the provider.</summary>
internal static class Log
{
    private const long MaxBytes = 200_000;

    private static readonly string LogPath = Path.Combine(Widget.Card.DataDir, "widget.log");

    /// <summary>
    /// Logging must never fail the caller, so every I/O error is swallowed.
    /// </summary>
    public static void Write(string line)
    {
        try
        {
            // Once the file passes 200,000 bytes, only its last 400 lines are kept, so the log
            // stays bounded without ever being emptied.
            if (File.Exists(LogPath) && new FileInfo(LogPath).Length > MaxBytes)
                File.WriteAllLines(LogPath, File.ReadAllLines(LogPath).TakeLast(400));
            // Each line carries the process id because the host and the card process both append
            // to this one file.
            File.AppendAllText(LogPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{Environment.ProcessId}] {line}{Environment.NewLine}");
        }
        catch
        {
        }
    }
}
