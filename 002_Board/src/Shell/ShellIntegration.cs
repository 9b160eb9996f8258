using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using App.Resources;
using Board;
using Microsoft.UI.Dispatching;
using Microsoft.Win32;
using TackNote;

namespace Shell;

/// <summary>
/// Windows-specific integration: taskbar identity, Start-menu shortcut, run-at-login,
/// and single-instance activation.
/// </summary>
internal static class ShellIntegration
{
    /// <summary>Explicit AppUserModelID so notifications & the taskbar work like an installed app.</summary>
    public const string AppUserModelId = "SolviVo.TackNote";

    private const string RunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";

    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    private static extern int SetCurrentProcessExplicitAppUserModelID(string appId);

    /// <summary>Call at program start, before any window is created.</summary>
    public static void ApplyAppUserModelId()
    {
        SetCurrentProcessExplicitAppUserModelID(StringTable.Le());
    }

    #region Start menu shortcut (so Windows toast notifications work for unpackaged apps)

    /// <summary>
    /// Toast notifications for unpackaged desktop apps require a Start-menu shortcut that
    /// carries our AppUserModelID. Without one, ShowToastNotification fails silently with
    /// 0x80070490 ("Element not found"). Call once at start-up (no-op if shortcut exists
    /// and points at us).
    /// </summary>
    public static void EnsureStartMenuShortcut()
    {
        try
        {
            string lnkPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Programs),
                StringTable.nB());

            // Read existing shortcut to check it already points at us.
            Type? shellType = Type.GetTypeFromProgID(StringTable.CachedString187());   // shortcut read/write COM interface
            if (shellType is null)
            {
                return;
            }

            dynamic shell = Activator.CreateInstance(shellType)!;
            try
            {
                if (File.Exists(lnkPath))
                {
                    dynamic existing = shell.CreateShortcut(lnkPath);
                    // Only the target path is compared, case-insensitively; a shortcut with the
                    // right target but different other properties is left as it is.
                    if (string.Equals((string)existing.TargetPath, ExePath, StringComparison.OrdinalIgnoreCase))
                    {
                        return;     // already correct
                    }
                }

                dynamic lnk = shell.CreateShortcut(lnkPath);
                lnk.TargetPath       = ExePath;
                lnk.WorkingDirectory = Path.GetDirectoryName(ExePath)!;
                lnk.IconLocation     = ExePath + StringTable.nc();   // the app icon resource inside the exe
                lnk.Description      = Loc.Localize(StringTable.nd()); 
                lnk.Save();

                Logger.WriteLine(StringTable.ne() + ExePath);
            }
            finally
            {
                // This runs in finally so the COM object is released even when reading or saving
                // throws.
                Marshal.FinalReleaseComObject(shell);
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged, so start-up continues without the shortcut.
            Logger.WriteLine(StringTable.nf() + ex.Message + StringTable.CachedString124());
        }
    }

    #endregion

    #region Start with Windows

    /// <summary>Whether the app is registered to launch at Windows login.</summary>
    public static bool LaunchAtLogin
    {
        get
        {
            using RegistryKey? key = Registry.CurrentUser.OpenSubKey(StringTable.nG());
            string? value = key?.GetValue(StringTable.CachedString356()) as string;
            // The stored value wraps the path with extra text before and after it, so this is a
            // containment check rather than equality.
            return value != null && value.Contains(ExePath, StringComparison.OrdinalIgnoreCase);
        }
        set
        {
            using RegistryKey key = Registry.CurrentUser.CreateSubKey(StringTable.nG())!;
            if (value)
            {
                key.SetValue(StringTable.CachedString356(), StringTable.CachedString121() + ExePath + StringTable.ng());
            }
            else
            {
                // Turning this off when no value is registered is a no-op instead of an error.
                key.DeleteValue(StringTable.CachedString356(), throwOnMissingValue: false);
            }
        }
    }

    /// <summary>
    /// ProcessPath can be null, so the path falls back to a file in the base directory.
    /// </summary>
    private static string ExePath =>
        Environment.ProcessPath ?? Path.Combine(AppContext.BaseDirectory, StringTable.CachedString166());

    #endregion

    #region Single instance (a second launch shows the board)

    // Named event so a second launch can signal the running instance to show the board.
    private const string ShowBoardEvent = "Local\\TackNote.ShowBoard";

    /// <summary>
    /// Another launch of the exe (e.g. from the Start/taskbar shortcut) signals this event;
    /// the running instance listens and reveals its board. Keeps it single-instance — Windows
    /// won't pair separate processes by taskbar identity.
    /// </summary>
    public static void StartShowBoardListener(DispatcherQueue queue, Action onShow)
    {
        // AutoReset lets each Set release exactly one WaitOne and then reset, so every signal
        // shows the board once. If the name already exists, this opens that event.
        EventWaitHandle signal = new EventWaitHandle(false, EventResetMode.AutoReset, StringTable.nH());
        Thread listener = new Thread(() =>
        {
            while (true)
            {
                signal.WaitOne();
                // onShow runs on the UI thread through the queue. The TryEnqueue result is
                // ignored, so a signal arriving after the queue has shut down is dropped.
                queue.TryEnqueue(() => onShow());
            }
        })
        {
            // A background thread keeps this endless wait from holding the process open at exit.
            IsBackground = true,
            Name = StringTable.nh(),
        };
        listener.Start();
    }

    /// <summary>Signal the already-running instance (via the named event) to bring the board forward.</summary>
    public static void SignalExistingInstance()
    {
        // OpenExisting throws when no running instance has created the event, so with no instance
        // running this does nothing.
        try
        {
            using EventWaitHandle signal = EventWaitHandle.OpenExisting(StringTable.nH());
            signal.Set();
        }
        catch (WaitHandleCannotBeOpenedException)
        {
        }
    }

    #endregion
}
