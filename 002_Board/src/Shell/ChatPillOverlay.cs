using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.UI.Dispatching;
using App.Resources;
using Board;
using TackNote.Desktop;

namespace Shell;

/// <summary>
/// Pills for notes that are out of sight: one on each window that holds hidden
/// notes, and one on each chat list row whose conversation has notes.
/// </summary>
internal sealed class ChatPillOverlay
{
	// Most window pills shown at once.
	private const int MaxPills = 12;
	private static readonly HashSet<string> ChatApps = new(StringComparer.OrdinalIgnoreCase) { StringTable.CachedString226(), StringTable.CachedString228() };

	private readonly Dictionary<nint, PillWindow> _pills = [];
	private readonly Dictionary<(nint Hwnd, string Name), PillWindow> _rowPills = [];
	private readonly Dictionary<nint, (System.DateTime At, string Key, TreeRowScanner.TreeSnapshot? Win)> _sidebars = [];
	private readonly HashSet<nint> _reading = [];
	private readonly List<WindowInterop.WindowRect> _lists = [];
	private nint _wheelHook;
	private WindowInterop.HookProc? _wheelProc;
	private bool _scrolling;
	private int _settleTicket;

	public System.Action? RequestUpdate { get; set; }

	private static List<(nint Hwnd, string Bundle, string Title)> EnumerateTopWindows()
	{
		var list = new List<(nint, string, string)>();
		WindowInterop.EnumWindows((hwnd, _) =>
		{
			// Hidden, minimized and cloaked windows cannot carry a pill.
			if (!WindowInterop.IsWindowVisible(hwnd) || WindowInterop.IsIconic(hwnd) || WindowInterop.IsCloaked(hwnd)) return true;
			var t = WindowInterop.GetWindowTitle(hwnd);
			if (t.Length == 0) return true;
			// Explorer's shell windows never get a pill.
			var cls = WindowInterop.GetClassName(hwnd);
			if (cls is "Shell_TrayWnd" or "Progman" or "WorkerW" or "TaskListThumbnailWnd") return true;
			list.Add((hwnd, WindowInterop.GetExeName(hwnd), t));
			return true;
		}, 0);
		return list;
	}

	private static nint FindTitledWindow(TackNote.Note note, List<(nint Hwnd, string Bundle, string Title)> wins)
	{
		foreach (var w in wins)
		{
			if (!string.Equals(w.Bundle, note.BundleID, StringComparison.OrdinalIgnoreCase)) continue;
			if (note.AppScoped || NoteManager.MatchesTitle(note.BoundTitle, new ForegroundTarget(w.Hwnd, w.Bundle, w.Title))) return w.Hwnd;
		}
		return 0;
	}

	// A chat note that stopped matching its chat still wants to say where the
	// chat went, so matching falls back to any window of the same app.
	private static nint FindChatAppWindow(TackNote.Note note, List<(nint Hwnd, string Bundle, string Title)> wins)
	{
		if (note.AppScoped || !ChatApps.Contains(note.BundleID)) return 0;
		foreach (var w in wins)
			if (string.Equals(w.Bundle, note.BundleID, StringComparison.OrdinalIgnoreCase)) return w.Hwnd;
		return 0;
	}

	public void UpdatePills(IReadOnlyList<StackWindow> stacks, nint anchorHwnd, bool showPills)
	{
		var groups = new Dictionary<nint, (int, string)>();

		if (showPills)
		{
			List<(nint Hwnd, string Bundle, string Title)>? wins = null;
			foreach (var n in stacks)
			{
				if (n.IsShown || n.Resticking || n.Anchor.Anchorless || n.Anchor.Homeless) continue;
				// Windows are listed only once, and only if some note needs a target.
				wins ??= EnumerateTopWindows();
				// Titled chat first; if the chat's been renamed or the note's a
				// bit stale, the whole app is still a fair answer for a pin.
				nint hwnd = FindTitledWindow(n.Anchor, wins);
				if (hwnd == 0) hwnd = FindChatAppWindow(n.Anchor, wins);
				// The panel's anchor window isn't somewhere to *send* them to,
				// and a hint there'd be the pin you're already looking at.
				else if (hwnd == anchorHwnd) continue;
				if (hwnd == 0) continue;
				// Counts add up per window, and the first note's colour stays for the group.
				groups[hwnd] = groups.TryGetValue(hwnd, out var g) ? (g.Item1 + n.Notes.Count, g.Item2) : (n.Notes.Count, n.Anchor.ColorHex);
			}
		}

		foreach (var hwnd in _pills.Keys.Where(p => !groups.ContainsKey(p)).ToList())
		{
			_pills[hwnd].Close();
			_pills.Remove(hwnd);
		}
		foreach (var (hwnd, g) in groups.Take(MaxPills))
		{
			// Clicking the pill brings its window forward, restoring it if minimized.
			if (!_pills.TryGetValue(hwnd, out var pill))
				_pills[hwnd] = pill = new PillWindow(new System.Action(() => BringToFront(hwnd)));
			pill.ShowPill(TackNote.Loc.Plural("Screen_TargetAppPinned", g.Item1), g.Item2, hwnd);
		}

		UpdateRowPills(stacks, showPills);
	}

	private void UpdateRowPills(IReadOnlyList<StackWindow> stacks, bool showPills)
	{
		var rows = new Dictionary<nint, Dictionary<string, (int, string)>>();
		if (showPills)
		{
			List<(nint Hwnd, string Bundle, string Title)>? wins = null;
			foreach (var n in stacks)
			{
				if (n.IsShown || n.Resticking || n.Anchor.Anchorless || n.Anchor.Homeless || n.Anchor.AppScoped) continue;
				if (!ChatApps.Contains(n.Anchor.BundleID)) continue;
				if (TreeRowScanner.ParseWindowTitle(n.Anchor.BundleID, n.Anchor.BoundTitle) is not { } want) continue;
				wins ??= EnumerateTopWindows();
				var win = wins.FirstOrDefault(w => string.Equals(w.Bundle, n.Anchor.BundleID, StringComparison.OrdinalIgnoreCase));
				if (win.Hwnd == 0) continue;
				// When the window shows another workspace, its sidebar lists that workspace's chats,
				// so a row of the same name there is not this note's chat and gets no hint.
				if (want.Item2 != null && TreeRowScanner.ParseWindowTitle(win.Bundle, win.Title) is { } have && have.Item2 != null && have.Item2 != want.Item2) continue;
				var dict = rows.TryGetValue(win.Hwnd, out var d) ? d : rows[win.Hwnd] = [];
				dict[want.Item1] = dict.TryGetValue(want.Item1, out var t) ? (t.Item1 + n.Notes.Count, t.Item2) : (n.Notes.Count, n.Anchor.ColorHex);
			}
		}

		var show = new Dictionary<(nint Hwnd, string Name), (WindowInterop.WindowRect Bounds, int Count, string Color, nint Owner)>();
		_lists.Clear();
		foreach (var (hwnd, wanted) in rows)
		{
			var sidebar = GetSidebar(hwnd, wanted.Keys.ToHashSet());
			if ((sidebar?.List) is { } list)
			{
				_lists.Add(list);
				foreach (var (name, (count, color)) in wanted)
				{
					var row = sidebar.Rows.FirstOrDefault(r => r.Name == name);
					// A pill is placed only on an uncovered row lying fully inside the list. It
					// takes the name's horizontal span and the row's full height.
					if (row is { Covered: false } && row.RowRect.Top >= list.Top && row.RowRect.Bottom <= list.Bottom) show[(hwnd, name)] = (row.NameRect with { Top = row.RowRect.Top, Bottom = row.RowRect.Bottom }, count, color, hwnd);
				}
			}
		}
		foreach (var dead in _rowPills.Keys.Where(r => !show.ContainsKey(r)).ToList())
		{
			_rowPills[dead].Close();
			_rowPills.Remove(dead);
		}

		foreach (var ((hwnd, name), (r, count, color, owner)) in show)
		{
			if (!_rowPills.TryGetValue((hwnd, name), out var pill))
				_rowPills[(hwnd, name)] = pill = new(static () => { }) { ClickThrough = true };
			// Pills for new rows are still created during a scroll, but they stay hidden until it
			// settles.
			if (_scrolling) pill.Hide();
			else pill.ShowPillBeside(TackNote.Loc.Plural("Screen_TargetAppPinned", count), color, owner, r);
		}

		SetWheelHook(_rowPills.Count > 0);
	}

	private TreeRowScanner.TreeSnapshot? GetSidebar(nint hwnd, HashSet<string> names)
	{
		// Sorting makes the key independent of set order, so {"b","a"} and {"a","b"} both give
		// "a|b".
		var key = string.Join("|", names.OrderBy(x => x));
		_sidebars.TryGetValue(hwnd, out var w);
		// A rescan starts when the wanted row names change or the snapshot is over a second old.
		// _reading allows one scan per window at a time, and the cached snapshot is returned
		// meanwhile, so the first call for a window yields null.
		if ((w.Key != key || System.DateTime.UtcNow - w.At > System.TimeSpan.FromSeconds(1)) && _reading.Add(hwnd))
		{
			var queue = DispatcherQueue.GetForCurrentThread();
			Task.Run(() =>
			{
				var win = TreeRowScanner.ScanTreeRows(hwnd, names);
				// The scan result is applied on the captured UI queue, since the dictionaries are
				// only touched from that thread.
				queue.TryEnqueue(() =>
				{
					_reading.Remove(hwnd);
					var was = _sidebars.TryGetValue(hwnd, out var w) ? w.Win : null;
					_sidebars[hwnd] = (System.DateTime.UtcNow, key, win);
					// Rows that read the same as last time mean the scroll has settled.
					if (_scrolling && win is { } fresh && was is { } last && RowSignature(fresh) == RowSignature(last)) _scrolling = false;
					else if (_scrolling) _sidebars[hwnd] = (System.DateTime.MinValue, key, win); // arrived mid-scroll; read again once it's presumed settled
					RequestUpdate?.Invoke();
				});
			});
		}
		return w.Win;
	}

	/// <summary>
	/// For rows with tops 10, 42 and 74 the signature is "10|42|74"; equal signatures mean nothing
	/// moved.
	/// </summary>
	private static string RowSignature(TreeRowScanner.TreeSnapshot snapshot) => string.Join("|", snapshot.Rows.Select(r => r.RowRect.Top));

	private void SetWheelHook(bool on)
	{
		if (on && _wheelHook == 0)
		{
			// The delegate is kept in a field so the garbage collector cannot reclaim it while
			// native code still holds the hook pointer.
			_wheelProc = WheelHookProc;
			// Hook id 14 is the low-level mouse hook, so wheel input anywhere on the desktop
			// reaches this process without touching the chat app.
			_wheelHook = WindowInterop.SetWindowsHookEx(14, _wheelProc, 0, 0);
		}
		else if (!on && _wheelHook != 0 && !_scrolling)
		{
			WindowInterop.UnhookWindowsHookEx(_wheelHook);
			_wheelHook = 0;
		}
	}

	private nint WheelHookProc(int code, nint wParam, nint lParam)
	{
		// 0x20A and 0x20E are the vertical and horizontal wheel messages; a negative code must be
		// passed on untouched.
		if (code >= 0 && (wParam == 0x20A || wParam == 0x20E))
		{
			// Only the X and Y at the start of the hook structure are read, in screen coordinates,
			// to test against the list rectangles.
			var pt = Marshal.PtrToStructure<WindowInterop.ScreenPoint>(lParam);
			if (_lists.Any(l => pt.X >= l.Left && pt.X < l.Right && pt.Y >= l.Top && pt.Y < l.Bottom))
				OnWheel();
		}
		return WindowInterop.CallNextHookEx(_wheelHook, code, wParam, lParam);
	}

	// Wheel input over a chat list hides the row pills until the rows have
	// been read again after a quiet pause.
	private void OnWheel()
	{
		if (!_scrolling)
		{
			foreach (var row in _rowPills.Values) row.Hide();
			_scrolling = true;
		}
		// Each wheel event takes a new ticket, so only the last event in a 250 ms burst expires
		// the snapshots.
		int ticket = ++_settleTicket;
		var queue = DispatcherQueue.GetForCurrentThread();
		Task.Delay(250).ContinueWith(_ => queue?.TryEnqueue(() =>
		{
			if (ticket != _settleTicket) return;
			foreach (var k in _sidebars.Keys.ToList()) _sidebars[k] = (System.DateTime.MinValue, _sidebars[k].Key, _sidebars[k].Win);
			RequestUpdate?.Invoke();
		}));
	}

	private static void BringToFront(nint hwnd)
	{
		if (!WindowInterop.IsWindow(hwnd)) return;
		if (WindowInterop.IsIconic(hwnd)) WindowInterop.ShowWindow(hwnd, 9 /*SW_RESTORE*/);
		WindowInterop.SetForegroundWindow(hwnd);
	}

	public void Reset()
	{
		foreach (var p in _pills.Values) p.Close();
		_pills.Clear();
		foreach (var p in _rowPills.Values) p.Close();
		_rowPills.Clear();
		_scrolling = false;
		// _scrolling is cleared first so that SetWheelHook actually removes the hook.
		SetWheelHook(false);
	}
}
