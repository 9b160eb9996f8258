/*
 * Reads and changes which Windows virtual desktop a window is on, through the shell's
 * IVirtualDesktopManager COM interface, and stores a desktop id in a note's Extra JSON map. The
 * COM object is created on first use. If creating it throws, the failure is remembered and later
 * calls see no manager. Window queries then fall back: IsOnCurrentDesktop reports true, the id
 * methods give null and MoveWindowToDesktop gives false.
 */
using System.Runtime.InteropServices;
using Board;
using TackNote;

namespace Shell;

/// Virtual-desktop membership of windows and notes.
static partial class DesktopIdentity
{
    public static bool IsOnCurrentDesktop(nint hwnd)
    {
        var man = Manager;
        // True when the window is on the current desktop, and also when that can't be read: no
        // manager, or a failed call.
        return man == null || man.IsOnCurrentDesktop(hwnd, out int onCurrent) != 0 || onCurrent != 0;
    }

    public static Guid? GetDesktopId(nint hwnd)
    {
        var man = Manager;
        // A non-zero HRESULT or an empty GUID counts as unknown and gives null.
        return man != null && man.GetWindowDesktopId(hwnd, out var guid) == 0 && guid != Guid.Empty ? guid : null;
    }

    public static bool MoveWindowToDesktop(nint hwnd, Guid guid)
    {
        var man = Manager;
        // The GUID goes by ref because the interface takes it by pointer; success is an HRESULT of
        // zero.
        return man != null && man.MoveToDesktop(hwnd, ref guid) == 0;
    }

    public static Guid? GetCurrentDesktopId()
    {
        nint hwnd = WindowInterop.GetForegroundWindow();
        // The foreground window stands for the current desktop; with no such window, or one not
        // confirmed on the current desktop, the result is null.
        if (hwnd != nint.Zero && IsOnCurrentDesktop(hwnd) && GetDesktopId(hwnd) is { } guid) return guid;
        return null;
    }

    public static Guid? GetNoteDesktopId(Note note)
    {
        if (note.Extra == null || !note.Extra.TryGetValue(Key, out var el)) return null;
        // Only a JSON string that parses as a GUID counts; other value kinds or malformed text
        // give null.
        return el.ValueKind == System.Text.Json.JsonValueKind.String && Guid.TryParse(el.GetString(), out var guid) ? guid : null;
    }

    public static void SetNoteDesktopId(Note note, Guid? id)
    {
        note.Extra ??= new Dictionary<string, System.Text.Json.JsonElement>();
        // Saved as upper-case text, which the parse above reads back regardless of case; a null id
        // removes the key instead of storing null.
        if (id is Guid guid) note.Extra[Key] = System.Text.Json.JsonSerializer.SerializeToElement(guid.ToString().ToUpperInvariant());
        else note.Extra.Remove(Key);
    }

    private static IVirtualDesktopManager? _manager;
    private static bool _failed;
    private const string Key = "winDesktopID";

    private static IVirtualDesktopManager? Manager
    {
        get
        {
            // _failed stops creation from being retried after one exception.
            if (_manager != null || _failed) return _manager;
            try { _manager = (IVirtualDesktopManager)new VirtualDesktopManager(); }
            catch (Exception ex) { _failed = true; Logger.WriteLine("MicDesktop: " + ex.Message); }
            return _manager;
        }
    }

    /// <summary>
    /// Method order must match the native interface's vtable order, since it is bound as a plain
    /// IUnknown interface.
    /// </summary>
    [ComImport, Guid("A5CD92FF-29BE-454C-8D04-D82879FB3F1B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IVirtualDesktopManager
    {
        /// <summary>
        /// PreserveSig returns the HRESULT instead of throwing, which the callers above compare
        /// with zero.
        /// </summary>
        [PreserveSig] int IsOnCurrentDesktop(nint hwnd, out int onCurrent);
        [PreserveSig] int GetWindowDesktopId(nint hwnd, out Guid guid);
        [PreserveSig] int MoveToDesktop(nint hwnd, ref Guid guid);
    }

    /// <summary>The shell's VirtualDesktopManager coclass, which implements the interface above.</summary>
    [ComImport, Guid("AA509086-5CA9-4C25-8F95-589D3C07B48A")]
    private class VirtualDesktopManager
    {
    }
}
