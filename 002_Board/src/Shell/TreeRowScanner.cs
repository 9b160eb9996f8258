using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using App.Resources;
using Board;

namespace Shell;

/// <summary>
/// Reads a chat app's side list (its conversations, a tree in UI Automation) and works out from a
/// window title which conversation and workspace it shows.
/// </summary>
internal static class TreeRowScanner
{
    /// <summary>The list's bounds and its rows, all in screen pixels.</summary>
    internal sealed record TreeSnapshot(WindowInterop.WindowRect List, List<TreeRow> Rows);

    /// <summary>
    /// One row: Name is the wanted name it showed, or its own text when it showed none. Covered
    /// rows are scrolled out or under another window.
    /// </summary>
    internal sealed record TreeRow(string Name, WindowInterop.WindowRect RowRect, WindowInterop.WindowRect NameRect, bool Covered);

    private const uint GaRoot = 2;

    /// <summary>The list found in each window; scans run on background threads.</summary>
    private static readonly ConcurrentDictionary<nint, UiAutomation.IUIAutomationElement> Trees = new();

    [DllImport("user32.dll")]
    private static extern nint WindowFromPoint(WindowInterop.ScreenPoint point);
    [DllImport("user32.dll")]
    private static extern nint GetAncestor(nint hwnd, uint flags);

    /// <summary>
    /// The conversation and, where the title names it, the workspace. Slack writes "general
    /// (Channel) - Acme - Slack"; Teams writes "Chat | Jane Doe | Contoso | jane@contoso.com |
    /// Microsoft Teams", with the view first and the account before the app. Null when the title
    /// names no conversation.
    /// </summary>
    public static (string, string?)? ParseWindowTitle(string bundle, string title)
    {
        bool slack = string.Equals(bundle, StringTable.CachedString226(), StringComparison.OrdinalIgnoreCase);
        var parts = ExecutableTitles.ApplyRule(bundle, title)
            .Split(slack ? " - " : " | ", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Where(p => !p.Contains('@') || p.Contains(' ')).ToList();
        // The app's own name comes last; a title with nothing else is the app on its own.
        if (parts.Count < 2) return null;
        parts.RemoveAt(parts.Count - 1);
        if (!slack && parts.Count > 1) parts.RemoveAt(0);
        // "general (Channel)" is the row "general", and "#general" too.
        string name = Regex.Replace(parts[0], @"\s*\([^()]*\)$", "").TrimStart('#').Trim();
        if (name.Length == 0) return null;
        return (name, parts.Count > 1 ? parts[slack ? ^1 : 1] : null);
    }

    /// <summary>
    /// The tree under the window that shows the most of the wanted names, with every row of it.
    /// Null when the window has no tree or cannot be read. The tree found is kept for the next
    /// scan, since searching a chat window's whole element tree every second costs the app.
    /// </summary>
    public static TreeSnapshot? ScanTreeRows(nint hwnd, HashSet<string> names)
    {
        try
        {
            if (Trees.TryGetValue(hwnd, out var known) && Read(hwnd, known, names, out _) is { Rows.Count: > 0 } again) return again;
            if (UiAutomation.FromHandle(hwnd) is not { } window) return null;
            TreeSnapshot? best = null;
            int bestHits = -1;
            foreach (var tree in UiAutomation.FindAll(window, UiAutomation.TreeControl))
            {
                var snapshot = Read(hwnd, tree, names, out int hits);
                if (hits <= bestHits) continue;
                (best, bestHits, Trees[hwnd]) = (snapshot, hits, tree);
            }
            return best;
        }
        // A window that closes or hangs mid-read gives no snapshot rather than a fault.
        catch (Exception ex)
        {
            Trees.TryRemove(hwnd, out _);
            Logger.WriteLine("TreeRowScanner: " + ex.Message);
            return null;
        }
    }

    private static TreeSnapshot Read(nint hwnd, UiAutomation.IUIAutomationElement tree, HashSet<string> names, out int hits)
    {
        var rows = new List<TreeRow>();
        hits = 0;
        foreach (var item in UiAutomation.FindAll(tree, UiAutomation.TreeItemControl))
        {
            string text = UiAutomation.Name(item);
            var rect = UiAutomation.Bounds(item);
            // Rows often read "Jane Doe, Available, 10:32", so the wanted name may lead.
            string? want = names.FirstOrDefault(n => text == n || (text.StartsWith(n, StringComparison.Ordinal) && !char.IsLetterOrDigit(text[n.Length])));
            var nameRect = rect;
            if (want != null)
            {
                hits++;
                if (UiAutomation.FindAll(item, UiAutomation.TextControl).FirstOrDefault(t => UiAutomation.Name(t) == want) is { } label)
                    nameRect = UiAutomation.Bounds(label);
            }
            rows.Add(new TreeRow(want ?? text, rect, nameRect, UiAutomation.IsOffscreen(item) || !OnTop(hwnd, rect)));
        }
        return new TreeSnapshot(UiAutomation.Bounds(tree), rows);
    }

    /// <summary>Whether the window itself, not one above it, is what shows at the row's middle.</summary>
    private static bool OnTop(nint hwnd, WindowInterop.WindowRect r)
    {
        var mid = new WindowInterop.ScreenPoint { X = (r.Left + r.Right) / 2, Y = (r.Top + r.Bottom) / 2 };
        return GetAncestor(WindowFromPoint(mid), GaRoot) == hwnd;
    }
}
