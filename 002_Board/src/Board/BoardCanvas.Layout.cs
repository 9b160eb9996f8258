/*
 * Builds the board window's menu bar and rebuilds the board's visible content: the header, the
 * grouped card panels, the free-layout wall, or the trash view. RebuildBoard wraps PopulateBoard.
 * PopulateBoard first clears all per-build card state, so the capture-exclusion check that follows
 * only sees notes placed during that build. RequestRebuild sets _dirty instead of rebuilding while
 * _hold is positive. Card reloads caused by edits elsewhere are collected in _pendingReload and
 * applied together when _reloadTimer fires. Window bounds go through Prefs as an [x, y, width,
 * height] array, and the tour helpers move the window aside and later restore it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Resources;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Shell;
using TackNote;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics;
using Windows.System;

namespace Board;

internal sealed partial class BoardCanvas
{
	/// <summary>
	/// Each top-level menu is filled in turn and then appended to the bar in a fixed order at the
	/// end, so the order of the final array is the order shown on screen.
	/// </summary>
	MenuBar BuildMenuBar()
	{
		var menu = new MenuBar();

		var appMenu = new MenuBarItem { Title = StringTable.CachedString356() };
		// Passing VirtualKey.Separator makes AddKeyboardAccelerator bind Ctrl plus comma, and the
		// extra string replaces the shortcut text shown beside the item.
		appMenu.Items.Add(AddKeyboardAccelerator(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString357()), _app.Settings, StringTable.CachedString354(), true), VirtualKey.Separator, StringTable.CachedString358()));
		appMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString359()), _app.License, null, true));
		appMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString360()), _app.Walkthrough, null, true));
		appMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString361()), CachedDelegates.Instance.ShowVersionDialog, null, true));
		appMenu.Items.Add(new MenuFlyoutSeparator());
		appMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString362()), _app.Quit, null, true));

		var file = new MenuBarItem { Title = Loc.Localize(StringTable.CachedString363()) };
		file.Items.Add(AddKeyboardAccelerator(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString364()), CreateNoteAtCursor, StringTable.CachedString365(), true), VirtualKey.N));
		file.Items.Add(new MenuFlyoutSeparator());
		file.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString366()), ImportFile, null, true));
		file.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString367()), ImportFiles, null, true));
		file.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString368()), ExportToFolder, null, true));
		file.Items.Add(new MenuFlyoutSeparator());
		file.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString369()), CachedDelegates.Instance.OpenDataFolder, null, true));
		file.Items.Add(AddKeyboardAccelerator(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString370()), CloseWindow, null, true), VirtualKey.W));

		var editMenu = new MenuBarItem { Title = Loc.Localize(StringTable.CachedString371()) };
		editMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString372()), UndoInEditor, null, true));
		editMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString373()), RedoInEditor, null, true));
		editMenu.Items.Add(new MenuFlyoutSeparator());
		editMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString374()), CutInEditor, null, true));
		editMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString375()), CopyInEditor, null, true));
		editMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString376()), PasteInEditor, null, true));
		editMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString377()), SelectAllInEditor, null, true));
		editMenu.Items.Add(new MenuFlyoutSeparator());
		editMenu.Items.Add(AddKeyboardAccelerator(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString378()), FocusSearch, StringTable.CachedString379(), true), VirtualKey.F));

		var view = new MenuBarItem { Title = Loc.Localize(StringTable.CachedString380()) };
		// The toggle's initial state is read from Prefs.Current.BoardCompact at the moment the bar
		// is built.
		view.Items.Add(UiHelpers.CreateToggleMenuItem(Loc.Localize(StringTable.CachedString381()), Prefs.Current.BoardCompact, SetBoardCompactMode));
		view.Items.Add(new MenuFlyoutSeparator());
		// Each submenu takes its choices and its current selection from the matching board
		// ComboBox, so the menu and the combo box share one selection by index.
		view.Items.Add(CreateRadioSubMenu(Loc.Localize(StringTable.CachedString382()), _group));
		view.Items.Add(CreateRadioSubMenu(Loc.Localize(StringTable.CachedString383()), _sort));
		view.Items.Add(CreateRadioSubMenu(Loc.Localize(StringTable.CachedString384()), _background));
		view.Items.Add(new MenuFlyoutSeparator());
		view.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString385()), ReturnWindowsFromMenuBar, null, true));

		var noteMenu = new MenuBarItem { Title = Loc.Localize(StringTable.CachedString386()) };
		noteMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString387()), Stash, StringTable.CachedString350(), true));
		noteMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString388()), MinimizeWindow, null, true));
		noteMenu.Items.Add(new MenuFlyoutSeparator());
		noteMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString389()), _manager.BringFloatingWindowsToFront, null, true));
		noteMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString390()), _manager.SendFloatingWindowsToBack, null, true));
		noteMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString391()), _manager.LockPrivate, StringTable.CachedString392(), true));

		var help = new MenuBarItem { Title = Loc.Localize(StringTable.CachedString393()) };
		help.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString394()), CachedDelegates.Instance.OpenUrl, null, true));
		help.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString360()), _app.Walkthrough, null, true));
		help.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString395()), CachedDelegates.Instance.SendFeedback, null, true));

		foreach (var it in new MenuBarItem[] { appMenu, file, editMenu, view, noteMenu, help }) menu.Items.Add(it);
		return menu;
	}

	/// <summary>
	/// Always adds Ctrl as the modifier. The same item is returned, so the call can wrap
	/// CreateMenuItem inline. When label is null, the item keeps its default accelerator text.
	/// </summary>
	static MenuFlyoutItem AddKeyboardAccelerator(MenuFlyoutItem item, VirtualKey key, string? label = null)
	{
		item.KeyboardAccelerators.Add(key == VirtualKey.Separator
			? new() { Key = (VirtualKey)188, Modifiers = VirtualKeyModifiers.Control } // Separator stands in for the comma key, which VirtualKey has no name for
			: new() { Key = key, Modifiers = VirtualKeyModifiers.Control });
		if (label != null) item.KeyboardAcceleratorTextOverride = label;
		return item;
	}

	// A menu row that opens a submenu of radio choices, mirroring a board ComboBox by index.
	static MenuFlyoutSubItem CreateRadioSubMenu(string text, ComboBox source)
	{
		var sync = new RadioMenuSync { source = source, sub = new MenuFlyoutSubItem { Text = text } };
		// The source ComboBox's ItemsSource must be a non-null string array. Any other type fails
		// at the cast, and null fails at items.Length.
		var items = (string[])sync.source.ItemsSource!;
		for (var i = 0; i < items.Length; i++) {
			var selector = new RadioMenuSelector { sync = sync, index = i };
			// GroupName is set to the submenu text, so the choices within one submenu exclude each
			// other. Only the item at the combo box's current SelectedIndex starts out checked.
			var r = new RadioMenuFlyoutItem { Text = items[i], GroupName = text, IsChecked = selector.sync.source.SelectedIndex == i };
			r.Click += selector.OnSelect;
			selector.sync.sub.Items.Add(r);
		}
		// RadioMenuSync.SyncChecks is attached to the submenu's Loaded event, so it runs each time
		// the submenu loads, not only at build time.
		sync.sub.Loaded += sync.SyncChecks;
		return sync.sub;
	}

	/// <summary>
	/// Only a focused TextBox or RichEditBox triggers a callback. With any other focused element,
	/// or none, nothing happens.
	/// </summary>
	void InvokeOnFocusedTextInput(Action<TextBox> box, Action<RichEditBox> rich)
	{
		var f = FocusManager.GetFocusedElement(_window.Content.XamlRoot);
		if (f is TextBox b) box(b);
		else if (f is RichEditBox r) rich(r);
	}

	/// <summary>
	/// Returns false when no board card holds the focused box or when its note is not private, so
	/// the caller can fall back to ordinary copying. True means the card handled the copy.
	/// </summary>
	bool CopyPrivateRichSelection(RichEditBox box, bool cut)
	{
		var filter = new RichEditFocusFilter { box = box };
		var card = _cards.Values.FirstOrDefault(filter.IsFocused);
		if (card == null || !card.Note.IsPrivate) return false;
		card.CopyRichSelection(cut);
		return true;
	}

	bool CopyPrivateTextSelection(TextBox box, bool cut)
	{
		var filter = new TextBoxFocusFilter { box = box };
		var card = _cards.Values.FirstOrDefault(filter.IsFocused);
		if (card == null || !card.Note.IsPrivate) return false;
		// Still returns true when nothing is copied, because the selection is empty or the note is
		// locked. The copy therefore counts as handled for a private card.
		if (box.SelectionLength == 0 || AppLock.IsNoteLocked(card.Note)) return true;
		var package = new DataPackage();
		package.SetText(box.SelectedText);
		// The non-short-circuit & always runs CopyToClipboard. The selection is replaced only when
		// the copy succeeded, a cut was requested, and the box is editable.
		if (ClipboardHelper.CopyToClipboard(package, true) & cut && !box.IsReadOnly) box.SelectedText = StringTable.CachedString117();
		return true;
	}

	static void ShowNotice(string? message)
	{
		// A null message shows no toast.
		if (message != null) ToastPopup.Show(message, null, null, 7);
	}

	void RestoreWindowBounds()
	{
		var rect = Prefs.Current.BoardBounds;
		// Saved bounds are used only when exactly four values exist and both width and height
		// exceed 300. Otherwise a default size is centered on the primary display.
		if (rect is { Length: 4 } && rect[2] > 300 && rect[3] > 300)
			_window.AppWindow.MoveAndResize(new RectInt32(rect[0], rect[1], rect[2], rect[3]));
		else {
			// Fit 1180x800 logical pixels, at the window's scale, into the primary work area.
			var scale = WindowInterop.GetDpiScale(windowHandle);
			var area = DisplayArea.Primary.WorkArea;
			// Example: at scale 1.5 with a 1920x1040 work area, the wanted size is 1770x1200. The
			// 90% caps of 1728 and 936 win, and the window is placed 96 and 52 pixels in from the
			// area's corner.
			var w = (int)Math.Min(1180 * scale, area.Width * 0.9);
			var h = (int)Math.Min(800 * scale, area.Height * 0.9);
			_window.AppWindow.MoveAndResize(new RectInt32(area.X + (area.Width - w) / 2, area.Y + (area.Height - h) / 2, w, h));
		}
	}

	void SaveWindowBounds()
	{
		// Values are stored in the same [x, y, width, height] order that RestoreWindowBounds reads
		// back.
		var p = _window.AppWindow.Position;
		var s = _window.AppWindow.Size;
		Prefs.Current.BoardBounds = new[] { p.X, p.Y, s.Width, s.Height };
		Prefs.Current.Save();
	}

	void RequestRebuild()
	{
		// While a hold is active the rebuild is only recorded in _dirty, so several changes do not
		// each rebuild the board.
		if (_hold > 0) _dirty = true;
		else RebuildBoard();
	}

	// Other cards showing the note reload once the timer fires; the card that made the change is left alone.
	void QueueReloadForNote(Note note, NoteCard source)
	{
		if (_cards.TryGetValue(note.Id, out var card) && !ReferenceEquals(card, source)) {
			_pendingReload.Add(note.Id);
			// Stopping before starting restarts the wait, so each new change pushes the batched
			// reload later.
			_reloadTimer.Stop();
			_reloadTimer.Start();
		}
	}

	void ReloadPendingCards()
	{
		// Ids whose cards disappeared in a rebuild are skipped. The set is cleared afterward so
		// each id reloads at most once per batch.
		foreach (var id in _pendingReload) if (_cards.TryGetValue(id, out var card)) card.LoadNote();
		_pendingReload.Clear();
	}

	void ApplyBoardBackground()
	{
		// Any background value that matches none of the three cached strings falls through to the
		// last color.
		_main.Background = new SolidColorBrush(Prefs.Current.BoardBackground switch {
			var b when b == StringTable.CachedString286() => Windows.UI.Color.FromArgb(0xff, 0xd9, 0xd1, 0xc5),
			var b when b == StringTable.CachedString287() => Windows.UI.Color.FromArgb(0xff, 0xfa, 0xfa, 0xf8),
			var b when b == StringTable.CachedString288() => Windows.UI.Color.FromArgb(0xff, 0x22, 0x21, 0x20),
			_ => Windows.UI.Color.FromArgb(0xff, 0xc9, 0xa8, 0x77),
		});
		// Only the third background choice switches the ink to white. The rebuild then recreates
		// headings and labels so they use the new inkBrush.
		inkBrush = new SolidColorBrush(Prefs.Current.BoardBackground == StringTable.CachedString288() ? Colors.White : UiHelpers.InkColor);
		RebuildBoard();
	}

	void RebuildBoard()
	{
		// After the window is closed, rebuild requests are ignored.
		if (_closed) return;
		PopulateBoard();
		// Screen capture is excluded only when the app is unlocked, the trash is not showing, and
		// either a placed note is private or _privateOnBoardCards was set during this build.
		CaptureProtection.SetCaptureExcluded(windowHandle, AppLock.Unlocked && _filter is not TrashFilter && (_cardNotes.Any(CachedDelegates.Instance.IsPrivateNote) || _privateOnBoardCards));
	}

	void PopulateBoard()
	{
		_cardNotes.Clear();
		_privateOnBoardCards = false;
		// A current board whose id the manager no longer lists is dropped before the sidebar is
		// rebuilt.
		if (_currentBoard is { } b && !_manager.GetBoardIds().Contains(b)) _currentBoard = null;
		RebuildSidebar();
		// All card collections are emptied before anything is added, so lookups never reach
		// elements from the previous build.
		_content.Children.Clear();
		_cards.Clear();
		_order.Clear();
		_cardBorders.Clear();
		ResetBoard();

		// The header has two columns: a star column for the breadcrumb or heading, and an auto
		// column for the toolbar or trash button.
		var header = UiHelpers.CreateColumnGrid(new[] { UiHelpers.Star, UiHelpers.Auto });
		header.ColumnSpacing = 12;
		header.Padding = new Thickness(24, 2, Gap, 8);
		_heading = new TextBlock {
			Text = _filter.Label, FontSize = GridStep, FontWeight = FontWeights.SemiBold,
			VerticalAlignment = VerticalAlignment.Center, Foreground = inkBrush,
		};
		_headerHost.Child = header;
		// Normal views show the breadcrumb and toolbar. The trash view shows only the filter's
		// heading text.
		if (_filter is not TrashFilter) {
			UiHelpers.AddToGrid(header, BuildBreadcrumbPanel(), 0, 0, 1, 1);
			UiHelpers.AddToGrid(header, BuildToolbar(), 0, 1, 1, 1);
		} else UiHelpers.AddToGrid(header, _heading, 0, 0, 1, 1);

		// The empty-trash button appears only when the trash holds items. The trash renderer then
		// takes over, and no note cards are built.
		if (_filter is TrashFilter) {
			if (_manager.Trash.Count > 0) {
				var emptyTrash = new Button { Content = Loc.Localize(StringTable.CachedString396()) };
				ToolTipService.SetToolTip(emptyTrash, Loc.Localize(StringTable.CachedString397()));
				emptyTrash.Click += (_, _) => OnEmptyTrash();
				UiHelpers.AddToGrid(header, emptyTrash, 0, 1, 1, 1);
			}
			RenderTrash();
			return;
		}

		var notes = SortNotes(FilterNotes(_manager.Notes)).ToList();
		if (notes.Count == 0) {
			// The first matching case picks the message. A board with a blank search comes first,
			// then the specific filter types. Finally, any non-empty search text chooses the
			// search message, and whitespace-only text counts as non-empty here.
			_content.Children.Add(BuildEmptyMessage(
				_currentBoard.HasValue && _search.Text.Trim().Length == 0 ? Loc.Localize(StringTable.CachedString290())
				: _filter is OpenTasksFilter ? Loc.Localize(StringTable.CachedString398())
				: _filter is RemindersFilter ? Loc.Localize(StringTable.CachedString399())
				: _filter is ImagesFilter ? Loc.Localize(StringTable.CachedString400())
				: _filter is NeedsHomeFilter ? Loc.Localize(StringTable.CachedString401())
				: _filter is ProjectScope ? Loc.Localize(StringTable.CachedString402())
				: _search.Text.Length > 0 ? Loc.Localize(StringTable.CachedString404()) : Loc.Localize(StringTable.CachedString403())));
			return;
		}
		// Free layout hands the whole sorted list to ShowWall and skips grouping.
		if (FreeLayout) { ShowWall(notes); return; }
		foreach (var (label, cards) in GroupNotes(notes)) {
			// A group with a null label gets no heading. The heading text is the name, a cached
			// separator string, and the card count.
			if (label is { } name) _content.Children.Add(new TextBlock {
				Text = $"{name}{StringTable.CachedString405()}{cards.Count}", FontSize = 14, FontWeight = FontWeights.SemiBold, Opacity = 0.75,
				Foreground = inkBrush, Margin = new(2, 6, 0, -6),
			});
			var panel = new WrapPanel { HorizontalSpacing = 18, VerticalSpacing = 18 };
			foreach (var note in cards) panel.Children.Add(CreateCardElement(note));
			_content.Children.Add(panel);
		}
	}

	FrameworkElement CreateCardElement(Note note)
	{
		// Every placed note is recorded in _cardNotes, including board, title-strip and compact
		// variants. Only full cards are registered in _cards.
		_cardNotes.Add(note);
		if (note.IsBoard) return BuildBoardCard(note);
		if (ShowingTitles) return BuildTitleStrip(note);
		if (Prefs.Current.BoardCompact) return BuildCompactCard(note);
		var card = new NoteCard(note, _manager, true);
		_cards[note.Id] = card;
		// The Z translation of 16 gives the ThemeShadow its visible depth.
		var (w, h) = CardSize;
		var shell = new Border {
			Width = w, Height = h, CornerRadius = new CornerRadius(ColorPalette.Current.Radius),
			Child = card, Translation = new System.Numerics.Vector3(0, 0, 16), Shadow = new Microsoft.UI.Xaml.Media.ThemeShadow(),
		};
		ApplyChaosTilt(shell, note);
		// Each drag zone on the card starts a drag for the same note, using the border as the card
		// root.
		foreach (var zone in card.DragZones) EnableCardDrag(zone, note, shell);
		AttachCard(shell, note);
		AttachCardHandlers(shell, note);
		shell.ContextFlyout = BuildCardMenu(note);
		return shell;
	}

	// Seeded by the note's id, so each card keeps the same tilt across rebuilds. Free layout is never tilted.
	void ApplyChaosTilt(FrameworkElement shell, Note note)
	{
		if (!Prefs.Current.ChaosBoard || FreeLayout) return;
		// The rotation falls between -3.5 and 3.5 degrees, and each offset falls between -8 and
		// Gap minus 8 pixels.
		var rnd = new Random(note.Id.GetHashCode());
		shell.RenderTransformOrigin = new(.5, .5);
		shell.RenderTransform = new CompositeTransform {
			Rotation = rnd.NextDouble() * 7 - 3.5,
			TranslateX = rnd.NextDouble() * Gap - 8,
			TranslateY = rnd.NextDouble() * Gap - 8,
		};
	}

	void EnableCardDrag(UIElement handle, Note note, FrameworkElement? cardRoot = null)
	{
		var starter = new CardDragStarter { canvas = this, note = note };
		// Free layout uses pointer handling on cardRoot, or on the handle itself when no root is
		// given, in place of system drag and drop.
		if (FreeLayout) { WireCardPointerEvents(handle, starter.note, cardRoot ?? (FrameworkElement)handle); return; }
		handle.CanDrag = true;
		handle.DragStarting += starter.OnDragStarting;
	}

	void EnableFolderDrop(Button row, string? project, string? subfolder)
	{
		// The row's current background is kept in drop.normal before the drag handlers are
		// attached.
		var drop = new ProjectDropHandler { project = project, subfolder = subfolder, row = row, canvas = this };
		drop.row.AllowDrop = true;
		drop.normal = drop.row.Background;
		drop.row.DragOver += drop.OnDragOver;
		drop.row.DragLeave += drop.OnDragLeave;
		drop.row.Drop += drop.OnDrop;
	}

	void MoveNotesToFolder(List<Note> notes, string? project, string? subfolder)
	{
		var filter = new ProjectMismatchFilter { project = project, subfolder = subfolder };
		// Notes already in the target project and subfolder are skipped. When none remain, nothing
		// is saved, shown, or rebuilt.
		var moving = notes.Where(filter.IsDifferentFolder).ToList();
		if (moving.Count == 0) return;
		foreach (var n in moving) { n.Project = project; n.Subfolder = subfolder; n.Touch(); }
		_manager.Store.SaveAll();
		// Moving out of a project uses one plural message. Moving in names the subfolder when one
		// is given, otherwise the project.
		ToastPopup.Show(project == null ? Loc.Plural(StringTable.CachedString407(), moving.Count) : Loc.Plural(StringTable.CachedString406(), moving.Count, subfolder ?? project), null, null, 3);
		// The selection is cleared before the rebuild, so it no longer refers to the moved notes.
		_selection.Clear();
		RebuildBoard();
	}

	public nint WindowHandle => windowHandle;

	public WindowInterop.WindowRect? GetTourTargetRect(string target)
	{
		// Targets are matched against cached strings. The window target returns the whole window
		// rectangle, not an element's bounds.
		if (target == StringTable.CachedString408()) {
			WindowInterop.GetWindowRect(windowHandle, out var windowRect);
			return windowRect;
		}
		FrameworkElement? element;
		if (target == StringTable.CachedString409()) element = _side;
		else if (target == StringTable.CachedString410()) element = _bar;
		else if (target == StringTable.CachedString411()) element = _boardMore;
		else if (target == StringTable.CachedString286()) element = _order.Count > 0 && _cardBorders.TryGetValue(_order[0], out var first) ? first : null;
		else element = null;
		// Any unmatched target, or a matched element that is missing, yields null.
		if (element != null) return UiHelpers.GetScreenBounds(element, windowHandle);
		return null;
	}

	public void FitWindowAroundTour(RectInt32 area)
	{
		WindowInterop.GetWindowRect(windowHandle, out var rect);
		// Returns early when the window already overlaps the area at all. The window moves only
		// when it lies entirely outside it.
		if (rect.Left < area.X + area.Width && rect.Right > area.X && rect.Top < area.Y + area.Height && rect.Bottom > area.Y) return;
		// The first saved rectangle is kept across repeated calls, so a restore returns to the
		// position from before the tour.
		_rectBeforeTour ??= rect;
		// Example: a 1400-pixel-wide window and a 1000-pixel-wide area give a width of 960,
		// centered 20 pixels from the area's left edge.
		var w = Math.Min(rect.Right - rect.Left, area.Width - 40);
		var h = Math.Min(rect.Bottom - rect.Top, area.Height - 40);
		_window.AppWindow.MoveAndResize(new RectInt32(area.X + (area.Width - w) / 2, area.Y + (area.Height - h) / 2, w, h));
	}

	public void RestoreRectBeforeTour()
	{
		if (_rectBeforeTour is not { } rect) return;
		// Clearing first makes a second call do nothing. A closed window is not moved, but the
		// saved rectangle is still discarded.
		_rectBeforeTour = null;
		if (IsOpen) _window.AppWindow.MoveAndResize(new RectInt32(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top));
	}
}
