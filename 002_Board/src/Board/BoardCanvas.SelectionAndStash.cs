/*
 * Builds the board's compact note cards and the trash view, tracks which cards are selected, and
 * moves the board window between a stashed edge tab and full view. AttachCard records each card in
 * _order and _cardBorders and hooks a press handler that also sees presses child buttons already
 * handled. RefreshSelection reads those maps to repaint highlights and the selection strip. Stash
 * saves the window bounds, hides the window and shows the edge tab. Peek brings the window out at
 * the stash edge, and Unstash closes the tab and puts the saved bounds back.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Shell;
using TackNote;
using Windows.System;
using Windows.UI;
using Windows.UI.Core;

namespace Board;

/// <summary>
/// The "open board" — one borderless, always-on-top window showing EVERY card at once, tiled in a
/// wrapping grid. Closing the ✕ stashes the whole board back into the edge tab —
/// it doesn't close and doesn't quit.
/// </summary>
internal sealed partial class BoardCanvas
{
	/// <summary>
	/// Records the note id in display order and maps it to its border, so RefreshSelection and
	/// SelectedNotes can find the card later. A card rebuilt for an already selected note gets its
	/// highlight back straight away.
	/// </summary>
	private void AttachCard(Border card, Note note)
	{
		_order.Add(note.Id);
		_cardBorders[note.Id] = card;
		// AddHandler(…, handledEventsToo:true) directly on the Border — this is the click-select path for
		// EVERYTHING inside the card, including buttons that set Handled. Listening on the
		// outer _content would never see a click the buttons swallowed.
		var select = new PointerSelectHandler { card = card, Board = this, note = note };
		card.AddHandler(UIElement.PointerPressedEvent,
			new PointerEventHandler(select.OnPointerPressed), handledEventsToo: true);
		if (_selection.Contains(note.Id)) SetCardSelected(card, true);
	}

	/// <summary>
	/// Reads the live key state for the calling thread rather than an event argument, so any
	/// UI-thread handler can ask whether a key is held at that moment; toggle flags such as Locked
	/// are ignored.
	/// </summary>
	internal static bool IsKeyDown(VirtualKey key) =>
		InputKeyboardSource.GetKeyStateForCurrentThread(key).HasFlag(CoreVirtualKeyStates.Down);

	/// <summary>
	/// Selected cards get an opaque blue 3-pixel border. Deselecting clears both the brush and the
	/// thickness, so the card looks exactly as it did before.
	/// </summary>
	private static void SetCardSelected(Border card, bool on)
	{
		card.BorderBrush = on ? new SolidColorBrush(Color.FromArgb(255, 47, 124, 246)) : null;
		card.BorderThickness = new Thickness(on ? 3 : 0);
	}

	/// <summary>Drop selections for cards that are no longer on the board, repaint every card's
	/// highlight, refresh the selection strip and redraw the links.</summary>
	private void RefreshSelection()
	{
		_selection.IntersectWith(_order);
		foreach (var (id, card) in _cardBorders)
			SetCardSelected(card, _selection.Contains(id));
		// The localized plural form is chosen from the live count, after pruning, so deleted cards
		// never inflate it.
		_selectionCount.Text = Loc.Plural(BoardStrings.SelectedCount, _selection.Count);
		// The strip stays collapsed while nothing is selected.
		_selectionBar.Visibility = _selection.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
		DrawLinks();
	}

	/// <summary>
	/// Walks _order rather than _selection, so notes come back in board display order. Any id whose
	/// lookup yields null is dropped by OfType.
	/// </summary>
	private List<Note> SelectedNotes() =>
		_order.Where(_selection.Contains).Select(_manager.FindNoteById).OfType<Note>().ToList();

	/// <summary>
	/// Creates and stores _selectionCount and _selectionBar, which RefreshSelection writes to, so
	/// this must run before the first RefreshSelection. The file, color, delete and deselect
	/// actions all route through one shared FileMenuBuilder.
	/// </summary>
	private FrameworkElement BuildSelectionBar()
	{
		_selectionCount = new TextBlock { VerticalAlignment = VerticalAlignment.Center,
			FontWeight = FontWeights.SemiBold, Margin = new Thickness(4, 0, 8, 0) };
		var fileBtn = new DropDownButton { Content = Loc.Localize(BoardStrings.Files) };
		var fileMenu = new MenuFlyout();
		var files = new FileMenuBuilder { fileMenu = fileMenu, Board = this };
		// The file menu items are supplied each time the flyout opens, not once here.
		fileMenu.Opening += files.BuildItems;
		fileBtn.Flyout = fileMenu;
		var colorBtn = new DropDownButton { Content = Loc.Localize(BoardStrings.Color) };
		var colors = new MenuFlyout();
		foreach (var (name, hex) in NoteColors.Presets)
			colors.Items.Add(UiHelpers.CreateMenuItem(name, new ColorChangeHandler { hex = hex, Builder = files }.ApplyColor, null, true));
		colorBtn.Flyout = colors;
		var deleteBtn = new Button { Content = Loc.Localize(BoardStrings.Delete) };
		deleteBtn.Click += files.DeleteSelection;
		var clearBtn = new Button { Content = Loc.Localize(BoardStrings.DeselectAll) };
		clearBtn.Click += files.ClearSelection;
		var panel = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
		panel.Children.Add(_selectionCount);
		panel.Children.Add(fileBtn);
		panel.Children.Add(colorBtn);
		panel.Children.Add(deleteBtn);
		panel.Children.Add(clearBtn);
		// Starts collapsed. A Z translation of 32, above the cards' 12, lifts the strip over the
		// cards so its ThemeShadow falls onto them.
		_selectionBar = new Border
		{
			Child = panel,
			Padding = new Thickness(12, 8, 12, 8), CornerRadius = new CornerRadius(10),
			Background = (Brush)Microsoft.UI.Xaml.Application.Current.Resources["OrbBack"],
			BorderBrush = new SolidColorBrush(Color.FromArgb(64, 128, 128, 128)), BorderThickness = new Thickness(1),
			HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom,
			Margin = new Thickness(0, 0, 0, 18), Visibility = Visibility.Collapsed,
			Translation = new System.Numerics.Vector3(0, 0, 32),
			Shadow = new ThemeShadow()
		};
		ToolTipService.SetToolTip(_selectionCount, Loc.Localize(BoardStrings.BoardPickTip));
		return _selectionBar;
	}

	private MenuFlyout BuildCardMenu(Note note)
	{
		var menu = new MenuFlyout();
		var builder = new NoteContextMenuBuilder { menu = menu, Board = this, note = note };
		menu.Opening += builder.BuildMenu;
		return menu;
	}

	private FrameworkElement BuildCompactCard(Note note)
	{
		// A private note shows only placeholder title and body while the app lock is still
		// engaged.
		bool locked = note.IsPrivate && !AppLock.Unlocked;
		string title = locked ? Loc.Localize(BoardStrings.PrivateNote) : note.DisplayTitle;
		// For real task lists the body shows at most the first 5 checkbox items, each as its mark
		// and text, joined by " · ".
		string body  = locked ? BoardStrings.PrivateBody
				: note.HasRealTasks ? string.Join(" · ", System.Linq.Enumerable.Select(
					System.Linq.Enumerable.Take(System.Linq.Enumerable.Where(note.Checklist, t => t.IsCheckbox), 5),
					CachedDelegates.Instance.ChecklistLabel)) : note.Text;

		var grid = UiHelpers.CreateRowGrid(new GridLength[] { UiHelpers.Auto, UiHelpers.Star, UiHelpers.Auto });
		grid.Padding = new Thickness(12, 10, 12, 8);
		grid.RowSpacing = 4;
		UiHelpers.AddToGrid(grid, new TextBlock { Text = title, FontWeight = FontWeights.SemiBold, FontSize = 14, TextTrimming = TextTrimming.CharacterEllipsis }, 0, 0, 1, 1);
		UiHelpers.AddToGrid(grid, new TextBlock
		{
			Text = body, FontSize = 12, Opacity = 0.8,
			TextWrapping = TextWrapping.Wrap, TextTrimming = TextTrimming.CharacterEllipsis
		}, 1, 0, 1, 1);

		var foot = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
		// The footer reads "unanchored" for anchorless notes. Otherwise it shows the browser host,
		// falling back to AppName when the note is not a browser note or no host was extracted.
		foot.Children.Add(new TextBlock
		{
			Text = note.Anchorless ? Loc.Localize(BoardStrings.Unanchored)
				: ((note.IsBrowser ? BrowserUrlReader.ExtractHost(note.Url) : null) ?? note.AppName),
			FontSize = 11, Opacity = 0.6
		});
		// A priority of 2 shows "!!". Any other positive priority, 1 or 3 alike, shows a single
		// "!".
		if (note.Priority > 0) foot.Children.Add(new TextBlock
		{ Text = note.Priority == 2 ? "!!" : "!", FontSize = 11,
			Foreground = new SolidColorBrush(Color.FromArgb(255, 217, 58, 43)) });
		if (note.ReminderAt is { } when) foot.Children.Add(new TextBlock
		{ Text = "🔔 " + UiHelpers.FormatRelativeDate(when), FontSize = 11, Opacity = 0.7 });
		UiHelpers.AddToGrid(grid, foot, 2, 0, 1, 1);

		var (width, height) = CardSize;
		// The card's opacity is floored at 0.6, so a note stored at 0.3 is drawn at 0.6.
		var border = new Border
		{
			Width = width, Height = height, CornerRadius = new CornerRadius(8),
			Child = grid,
			Background = new SolidColorBrush(UiHelpers.WithOpacity(UiHelpers.ParseColor(note.ColorHex), Math.Max(0.6, note.Opacity))),
			Translation = new System.Numerics.Vector3(0, 0, 12),
			Shadow = new ThemeShadow()
		};
		ToolTipService.SetToolTip(border, Loc.Localize(BoardStrings.OpenCardTip));
		border.DoubleTapped += new NoteDoubleTapHandler { Board = this, note = note }.OnDoubleTapped;
		border.ContextFlyout = BuildCardMenu(note);
		ApplyChaosTilt(border, note);
		EnableCardDrag(border, note, null);
		AttachCard(border, note);
		AttachCardHandlers(border, note);
		return border;
	}

	/// <summary>
	/// The items are rebuilt on every opening, so the check mark follows the current preference.
	/// Picking an edge saves it and stashes at once, and ShowStashTab then places the tab on the
	/// new edge.
	/// </summary>
	private MenuFlyout BuildBoardMenu()
	{
		var menu = new MenuFlyout();
		menu.Opening += (_, _) =>
		{
			menu.Items.Clear();
			foreach (var (label, edge) in new[] { (BoardStrings.EdgeLeft, "left"), (BoardStrings.EdgeTop, "top"), (BoardStrings.EdgeBottom, "bottom"), (BoardStrings.EdgeRight, "right") })
				menu.Items.Add(UiHelpers.CreateToggleMenuItem(Loc.Localize(label), Prefs.Current.BoardStashEdge == edge, _ =>
				{
					Prefs.Current.BoardStashEdge = edge;
					Prefs.Current.Save();
					Stash();
				}));
		};
		return menu;
	}

	private void Stash()
	{
		// Bounds are saved only when leaving full view. Stashing while peeking would otherwise
		// save the peek position, which Peek set without clearing _stashed.
		if (!_stashed) SaveWindowBounds();   // leaving for the tab commits the layout
		_stashed = true;
		HideToStash();
	}

	/// <summary>
	/// Leaves _stashed and the saved bounds untouched, so a peek that ends just falls back to the
	/// tab.
	/// </summary>
	private void HideToStash()
	{
		_peeking = false;
		_window.AppWindow.Hide();
		ShowStashTab();
	}

	/// <summary>
	/// The tab is hidden rather than closed, so ShowStashTab can reuse the same window later.
	/// </summary>
	private void Peek()
	{
		// The tab is a straight pass-through: press it and the WHOLE window comes out at the stash edge,
		// at its own size (clipped to the work area).
		_peeking = true;
		_tab?.AppWindow.Hide();
		var wa = DisplayArea.Primary.WorkArea;
		var full = _window.AppWindow.Size;
		int w = Math.Min(full.Width, wa.Width), h = Math.Min(full.Height, wa.Height);
		// Hangs off the stash edge (default right), centered along it.
		var (x, y) = Prefs.Current.BoardStashEdge switch
		{
			"left"   => (wa.X, wa.Y + (wa.Height - h) / 2),
			"top"    => (wa.X + (wa.Width - w) / 2, wa.Y),
			"bottom" => (wa.X + (wa.Width - w) / 2, wa.Y + wa.Height - h),
			_        => (wa.X + wa.Width - w, wa.Y + (wa.Height - h) / 2),
		};
		_window.AppWindow.MoveAndResize(new Windows.Graphics.RectInt32(x, y, w, h));
		_window.AppWindow.Show();
		_window.Activate();
		WindowInterop.ForceForeground(windowHandle);
	}

	/// <summary>
	/// The tab is closed and the field nulled, so the next stash builds a fresh tab. The bounds
	/// saved by Stash are then reapplied.
	/// </summary>
	private void Unstash()
	{
		_stashed = false;
		_peeking = false;
		_tab?.Close();
		_tab = null;
		RestoreWindowBounds();
		_window.AppWindow.Show();
		_window.Activate();
		WindowInterop.ForceForeground(windowHandle);
	}

	/// <summary>
	/// The tab window is created once and reused while _tab is set. Its size and position are
	/// recomputed on every call because the stash edge may have changed.
	/// </summary>
	private void ShowStashTab()
	{
		if (_tab is null)
		{
			_tab = new Window { Title = Loc.Localize(BoardStrings.BoardTitle) };
			var presenter = OverlappedPresenter.Create();
			// The tab is a small borderless always-on-top sliver of the screen edge.
			presenter.SetBorderAndTitleBar(false, false);
			presenter.IsAlwaysOnTop = true;
			presenter.IsResizable = false;
			_tab.AppWindow.SetPresenter(presenter);
			// Keeps the tab out of the window switchers.
			_tab.AppWindow.IsShownInSwitchers = false;
			var grab = new Grid { Background = UiHelpers.CreateBrushFromHex(Prefs.Current.FlagColor ?? ColorPalette.Current.Resolve(App.Resources.StringTable.FlagColorKey())),
				Children = { new FontIcon { Glyph = "⇱", FontFamily = UiHelpers.IconFont, Foreground = new SolidColorBrush(UiHelpers.InkColor), FontSize = 16 } } };
			ToolTipService.SetToolTip(grab, Loc.Localize(BoardStrings.BoardTabTip));
			grab.PointerEntered += OnTabPointerEntered;                   // HOVER pops the board open
			grab.Tapped += OnTapped;                                    // on touch screens there is no hover — a tap pops it too
			_tab.Content = grab;
			_tab.Closed += ClearTabWindow;
		}
		// The DPI scale is taken from the board window. At a scale of 1.5, a right-edge tab is
		// 33×180 pixels, flush with the right of the work area and centered vertically.
		double s = WindowInterop.GetDpiScale(windowHandle);
		var area = DisplayArea.Primary.WorkArea;
		string edge = Prefs.Current.BoardStashEdge;
		bool horiz   = edge == "top" || edge == "bottom";
		int w = (int)((horiz ? 120 : 22) * s), h = (int)((horiz ? 22 : 120) * s);
		var (tx, ty) = edge switch
		{
			"left"   => (area.X, area.Y + (area.Height - h) / 2),
			"top"    => (area.X + (area.Width - w) / 2, area.Y),
			"bottom" => (area.X + (area.Width - w) / 2, area.Y + area.Height - h),
			_        => (area.X + area.Width - w, area.Y + (area.Height - h) / 2),
		};
		_tab.AppWindow.MoveAndResize(new Windows.Graphics.RectInt32(tx, ty, w, h));
		// Shows the tab without activating it, so focus stays where it was.
		_tab.AppWindow.Show(activateWindow: false);
	}

	private void RenderTrash()
	{
		// The empty message appears only when the trash has nothing in it. If the search filters
		// out every trashed note, an empty panel is shown instead.
		if (_manager.Trash.Count == 0)
		{
			_content.Children.Add(BuildEmptyMessage(Loc.Localize(BoardStrings.TrashEmpty)));
			return;
		}
		var wrap = new WrapPanel { HorizontalSpacing = 18, VerticalSpacing = 18 };
		foreach (var note in _manager.Trash.Where(MatchesSearch))
		{
			var grid = UiHelpers.CreateRowGrid(new GridLength[] { UiHelpers.Auto, UiHelpers.Star, UiHelpers.Auto });
			grid.Padding = new Thickness(14, 12, 14, 12);
			grid.RowSpacing = 6;
			UiHelpers.AddToGrid(grid, new TextBlock
			{
				Text = note.IsPrivate ? Loc.Localize(BoardStrings.PrivateTitle) : note.DisplayTitle,
				FontWeight = FontWeights.SemiBold, FontSize = 15, TextTrimming = TextTrimming.CharacterEllipsis
			}, 0, 0, 1, 1);
			UiHelpers.AddToGrid(grid, new TextBlock
			{
				Text = note.IsPrivate ? BoardStrings.PrivateBody : note.Text,
				TextWrapping = TextWrapping.Wrap, TextTrimming = TextTrimming.CharacterEllipsis,
				Opacity = 0.8, FontSize = 13
			}, 1, 0, 1, 1);

			var foot = UiHelpers.CreateColumnGrid(new GridLength[] { UiHelpers.Star, UiHelpers.Auto, UiHelpers.Auto });
			foot.ColumnSpacing = 6;
			UiHelpers.AddToGrid(foot, new TextBlock
			{
				Text = note.AppName + BoardStrings.MetaSeparator + UiHelpers.FormatTimeAgo(note.UpdatedAt),
				FontSize = 11, Opacity = 0.6, VerticalAlignment = VerticalAlignment.Center
			}, 0, 0, 1, 1);
			var restoreBtn = new Button { Content = Loc.Localize(BoardStrings.Restore) };
			// Each iteration's foreach variable is a fresh capture, so every button acts on its
			// own note.
			restoreBtn.Click += (_, _) => _manager.RestoreFromTrash(note);
			var deleteBtn = new Button { Content = Loc.Localize(BoardStrings.Delete) };
			deleteBtn.Click += (_, _) => _manager.PurgeNote(note);
			UiHelpers.AddToGrid(foot, restoreBtn, 0, 1, 1, 1);
			UiHelpers.AddToGrid(foot, deleteBtn, 0, 2, 1, 1);
			UiHelpers.AddToGrid(grid, foot, 2, 0, 1, 1);

			// Trash cards are plain 300×200 borders. They never pass through AttachCard, so they
			// cannot be selected or dragged.
			wrap.Children.Add(new Border
			{
				Width = 300, Height = 200, CornerRadius = new CornerRadius(10),
				Child = grid,
				Background = UiHelpers.CreateBrushFromHex(note.ColorHex),
				Opacity = 0.92
			});
		}
		_content.Children.Add(wrap);
	}

	/// <summary>
	/// Uses the shared inkBrush so the message matches the board's text color.
	/// </summary>
	private TextBlock BuildEmptyMessage(string text) => new TextBlock
	{
		Text = text, FontSize = 15, Opacity = 0.7,
		Margin = new Thickness(2, 12, 0, 0),
		Foreground = inkBrush
	};
}
