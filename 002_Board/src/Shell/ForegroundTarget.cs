namespace Shell;

using App.Resources;
using Board;
using System;
using System.Collections.Generic;

/// <summary>A top-level window's identity: its handle, process name and title.</summary>
sealed record ForegroundTarget(nint Hwnd, string Exe, string Title)
{
	/// <summary>Browser executables, whose titles are normalized as tab titles.</summary>
	static readonly HashSet<string> Browsers =
	[
		StringTable.CachedString200(), StringTable.CachedString202(), StringTable.CachedString204(), StringTable.CachedString206(), StringTable.CachedString208(), StringTable.CachedString210(), StringTable.CachedString212(), StringTable.CachedString918(), StringTable.CachedString920(), StringTable.CachedString922(), StringTable.CachedString924(), StringTable.CachedString916()
	];

	/// <summary>Whether the window belongs to a browser.</summary>
	public bool IsBrowser => Browsers.Contains(Exe);
	/// <summary>
	/// FromHandle never sets this, so it stays null unless an object initializer supplies it. It
	/// plays no part in TitleKey or IsBrowser.
	/// </summary>
	public string Url {get; init;}
	/// <summary>Whether the window belongs to Slack.</summary>
	public bool IsSlack => string.Equals(Exe, StringTable.CachedString226(), StringComparison.OrdinalIgnoreCase);
	/// <summary>Whether the window exists, is visible, not minimized and not cloaked.</summary>
	public bool OnScreen => WindowInterop.IsWindow(Hwnd) && WindowInterop.IsWindowVisible(Hwnd) && !WindowInterop.IsIconic(Hwnd) && !WindowInterop.IsCloaked(Hwnd);
	/// <summary>Normalized browser tab title, or the executable's rule applied to other windows' titles.</summary>
	public string TitleKey => IsBrowser ? TitleMatcher.NormalizeTitle(Title) : ExecutableTitles.ApplyRule(Exe, Title);

	/// <summary>Snapshots one window's identity.</summary>
	public static ForegroundTarget FromHandle(nint hwnd) => new(hwnd, WindowInterop.GetExeName(hwnd), WindowInterop.GetWindowTitle(hwnd));
}
