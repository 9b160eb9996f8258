namespace Shell;

/// <summary>
/// The title rule that keys a note to a window of an app that is not a browser. Unsaved and unread
/// marks in front ("*draft.txt - Notepad", "● main.cs - Code") and unread counters come off, so the
/// key stays the same while the window only flags a change.
/// </summary>
static class ExecutableTitles
{
	static readonly char[] Marks = ['*', '●', '•', ' '];

	/// <summary>The key of a live window's title; marks and counters come off in either order.</summary>
	public static string ApplyRule(string exe, string title) => TitleMatcher.StripCounters(title.TrimStart(Marks)).TrimStart(Marks);

	/// <summary>
	/// The key of a stored title, which may have been saved raw; the rule gives the same key again
	/// for a title that is already one. Null stays null, so it never matches.
	/// </summary>
	public static string? KeyFor(string exe, string? title) => title == null ? null : ApplyRule(exe, title);
}
