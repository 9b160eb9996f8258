using Board;

namespace Shell;

/// <summary>
/// Browser page addresses: read from the address bar through UI Automation, cut down to the host
/// for display, and to a canonical form for telling two pages apart.
/// </summary>
internal static class BrowserUrlReader
{
    /// <summary>"https://www.example.com/a?b=1" gives "example.com"; null when it is no web address.</summary>
    public static string? ExtractHost(string? url) => Parse(url) is { } u ? Bare(u.Host) : null;

    /// <summary>
    /// The page's identity: host (and port) without "www.", the path without a trailing slash, and
    /// the query. Scheme and fragment are left out, so "http://www.example.com/a/#top" and
    /// "https://example.com/a" are the same page.
    /// </summary>
    public static string? CanonicalizeUrl(string? url) => Parse(url) is { } u ? Bare(u.Authority) + u.AbsolutePath.TrimEnd('/') + u.Query : null;

    /// <summary>
    /// The address of the page the browser window shows, or null when it cannot be read. Every
    /// browser in the list puts its address bar ahead of the page in the tree, so the first edit
    /// box is the bar whichever browser <paramref name="bundle"/> is.
    /// </summary>
    public static Task<string?> ReadAddressBarAsync(nint hwnd, string bundle) => Task.Run(() =>
    {
        try
        {
            string? text = UiAutomation.FromHandle(hwnd) is { } window && UiAutomation.FindFirst(window, UiAutomation.EditControl) is { } bar
                ? UiAutomation.Value(bar)?.Trim() : null;
            if (Parse(text) == null) return null;
            // Chromium hides "https://" while the bar is not being edited.
            return text!.Contains("://") ? text : "https://" + text;
        }
        catch (Exception ex)
        {
            Logger.WriteLine("BrowserUrlReader: " + ex.Message);
            return null;
        }
    });

    /// <summary>An http or https address; without a scheme, only text that looks like a host.</summary>
    private static Uri? Parse(string? url)
    {
        url = url?.Trim();
        if (string.IsNullOrEmpty(url) || url.Contains(' ')) return null;
        bool bare = !url.Contains("://");
        return Uri.TryCreate(bare ? "https://" + url : url, UriKind.Absolute, out var u)
            && (u.Scheme == Uri.UriSchemeHttp || u.Scheme == Uri.UriSchemeHttps)
            && (!bare || u.Host.Contains('.') || u.IsLoopback) ? u : null;
    }

    private static string Bare(string host) => host.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? host[4..] : host;
}
