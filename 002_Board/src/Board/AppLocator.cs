/*
 * Finds a folder or file for an application through shell COM objects reached by late binding.
 * FindInstallFolderForWindow scans the shell's open windows for the one whose handle equals hwnd
 * and returns its folder path. ResolveShortcutPath turns a window title into a document name and
 * resolves the same-named shortcut in the Recent folder. Both go through the Invoke and
 * GetProperty helpers, which call members named by table strings through reflection. Both log any
 * outer exception and return null.
 */
using System.Reflection;
using App.Resources;

namespace Board;

/// Finds the folder an application lives in, either from the shell window that
/// owns a given handle or from the shortcut that Windows keeps in Recent items.
internal static class AppLocator
{
    public static string? FindInstallFolderForWindow(nint hwnd, string title)
    {
        try
        {
            var shellType = Type.GetTypeFromProgID(StringTable.CachedString175());
            if (shellType == null) return null;

            var windows = Invoke(Activator.CreateInstance(shellType), StringTable.CachedString176());
            // The cast assumes the count comes back as an int; a null would throw here and be
            // logged by the outer catch.
            int count = (int)GetProperty(windows, StringTable.CachedString177())!;
            string? firstMatch = null;

            for (int i = 0; i < count; i++)
            {
                var window = Invoke(windows, StringTable.CachedString178(), i);
                if (window == null) continue;

                // Errors from one window are swallowed so a window that fails to answer does not
                // end the scan.
                try
                {
                    if (Convert.ToInt64(GetProperty(window, StringTable.CachedString179())) != hwnd.ToInt64())
                        continue;

                    var folderPath = GetProperty(GetProperty(GetProperty(GetProperty(window,
                        StringTable.CachedString180()), StringTable.CachedString181()),
                        StringTable.CachedString182()), StringTable.CachedString183()) as string;
                    if (folderPath == null || !Directory.Exists(folderPath)) continue;

                    // The first window with this handle and an existing folder is kept as a
                    // fallback. A window whose location is a prefix of title is returned at once.
                    if (firstMatch == null) firstMatch = folderPath;

                    var location = GetProperty(window, StringTable.CachedString184()) as string;
                    if (location != null && title.StartsWith(location, StringComparison.OrdinalIgnoreCase))
                        return folderPath;
                }
                catch
                {
                }
            }

            return firstMatch;
        }
        catch (Exception ex)
        {
            Logger.WriteLine(StringTable.CachedString185() + ex.Message + StringTable.CachedString124());
            return null;
        }
    }

    public static string? ResolveShortcutPath(string title)
    {
        var name = ExtractDocumentName(title);
        if (string.IsNullOrEmpty(name)) return null;

        try
        {
            var linkPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Recent),
                name + StringTable.CachedString186());
            // A missing shortcut returns null before any COM object is created.
            if (!File.Exists(linkPath)) return null;

            var shellType = Type.GetTypeFromProgID(StringTable.CachedString187());
            if (shellType == null) return null;

            var target = GetProperty(
                Invoke(Activator.CreateInstance(shellType), StringTable.CachedString188(), linkPath),
                StringTable.CachedString189()) as string;
            // The target is returned only if it is non-empty and still exists as a file or a
            // directory.
            return target != null && target.Length > 0 && (File.Exists(target) || Directory.Exists(target))
                ? target
                : null;
        }
        catch (Exception ex)
        {
            Logger.WriteLine(StringTable.CachedString190() + ex.Message + StringTable.CachedString124());
            return null;
        }
    }

    // Strips the unsaved-changes marker and the trailing application part of a
    // window title, leaving a name usable as a file name.
    static string? ExtractDocumentName(string title)
    {
        if (string.IsNullOrWhiteSpace(title)) return null;

        // Example: "  *Report " trims to "*Report", drops the leading asterisk and trims again to
        // "Report".
        var name = title.Trim().TrimStart('*').Trim();
        int separator = name.LastIndexOf(StringTable.CachedString191(), StringComparison.Ordinal);
        // Only the last separator splits the title, and one at index 0 is ignored, so the name is
        // then kept whole.
        if (separator > 0)
            name = name.Substring(0, separator).Trim();

        // A name containing characters invalid in file names yields null, so it never reaches
        // Path.Combine.
        if (name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
            return name;
        return null;
    }

    /// <summary>
    /// A null target gives null instead of an exception, which lets the nested GetProperty chain
    /// above collapse to null in a single step.
    /// </summary>
    static object? Invoke(object? target, string method, params object[] args)
    {
        return target?.GetType().InvokeMember(method, BindingFlags.InvokeMethod, null, target, args);
    }

    static object? GetProperty(object? target, string property)
    {
        return target?.GetType().InvokeMember(property, BindingFlags.GetProperty, null, target, null);
    }
}
