namespace Shell;

using App.Resources;
using System.Text.RegularExpressions;

/// <summary>Turns window titles into stable keys by stripping a trailing suffix and unread counters.</summary>
static class TitleMatcher
{
	/// <summary>
	/// The patterns come from the string table and are compiled once per process.
	/// </summary>
	static readonly Regex Suffix = new(StringTable.CachedString1672(), RegexOptions.Compiled);
	static readonly Regex Counter = new(StringTable.CachedString1673(), RegexOptions.Compiled);
	/// <summary>
	/// Applied after Counter, on Counter's result.
	/// </summary>
	static readonly Regex GmailCount = new(StringTable.CachedString1674(), RegexOptions.Compiled);
	/// <summary>Browser tab titles: strips the trailing suffix, then the unread counters.</summary>
	public static string NormalizeTitle(string title) => StripCounters(Suffix.Replace(title, StringTable.CachedString117()).Trim());
	/// <summary>The counter-stripping half of <see cref="NormalizeTitle"/> alone, for titles without a suffix.</summary>
	public static string StripCounters(string title) => GmailCount.Replace(Counter.Replace(title.Trim(), StringTable.CachedString117()), StringTable.CachedString117());
}
