/*
 * Holds the state of a board view that shows notes as cards, either freely placed when a board is
 * open or in a flowing layout otherwise, and builds its breadcrumb header, card context menu and
 * toolbar. Changes to notes go through _manager. Calls that should trigger at most one board
 * rebuild are wrapped in RunWithHold. Moving into a board goes through SetCurrentBoard, which
 * clears the selection, rebuilds and resets scroll and zoom. Breadcrumb links register themselves
 * as drag targets in _moveDropZones, and BuildBreadcrumbPanel removes the non-kept ones each time
 * it rebuilds the header, so stale links do not linger.
 */
namespace Board;

using App.Resources;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using TackNote.Desktop;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using static Shell.UiHelpers;

sealed partial class BoardCanvas
{
    /// <summary>
    /// Null means no board is open. FreeLayout requires a value, and GetBoardChain takes it to
    /// build the breadcrumb and find the parent.
    /// </summary>
    private Guid? _currentBoard;
    private readonly Border _headerHost;
    private readonly Canvas _overlay;
    private bool _privateOnBoardCards;
    private TextBlock _zoomLabel;
    private const double Gap = 16;
    private const double GridStep = 20;
    /// <summary>
    /// Nesting depth of RunWithHold calls. _dirty is checked and cleared only when this depth
    /// returns to zero.
    /// </summary>
    private int _hold;
    private bool _dirty;
    /// <summary>
    /// Each entry pairs an element with the action that moves dropped card ids. Entries with Keep
    /// set survive BuildBreadcrumbPanel; the others are removed there.
    /// </summary>
    private readonly List<(FrameworkElement Zone, Action<List<Guid>> Drop, bool Keep)> _moveDropZones;
    private readonly Dictionary<Guid, Border> _boardSurfaces;
    private Guid? _altFrom;
    private bool _altCanDrag;
    private Canvas _wall;
    private Canvas _lineLayer;
    private Canvas _topLayer;
    private Microsoft.UI.Xaml.Shapes.Path _gridDots;
    private readonly Dictionary<Guid, FrameworkElement> _freeCards;
    private readonly Dictionary<Guid, Rect> _rects;
    private List<(Guid, Guid, List<Point>)> _lines;
    private Guid? _hoverCard;
    private Guid? _handleCard;
    private (Guid, Guid)? _hoverLine;
    private DragState _wireDrag;
    private DragSession _move;
    private readonly NoteManager _manager;
    private readonly Window _window;
    private readonly nint windowHandle;
    private readonly StackPanel _sidebar;
    private readonly StackPanel _content;
    private readonly ScrollViewer _scroll;
    private readonly Grid _main;
    private readonly TextBox _search;
    private readonly ComboBox _group;
    private readonly ComboBox _sort;
    private readonly ComboBox _background;
    private TextBlock _heading;
    private SolidColorBrush inkBrush;
    private readonly Dictionary<Guid, NoteCard> _cards;
    private readonly HashSet<Guid> _pendingReload;
    private readonly DispatcherQueueTimer _reloadTimer;
    private SidebarFilter _filter;
    private bool _closed;
    private readonly MenuCommands _app;
    private Grid _side;
    private Grid _root;
    private Windows.UI.Color _sideInk;
    private readonly List<TackNote.Note> _cardNotes;
    private const string DragPrefix = "tacknote-note:";
    private FrameworkElement _bar;
    private FrameworkElement _boardMore;
    private WindowInterop.WindowRect? _rectBeforeTour;
    /// <summary>
    /// Set of selected card ids. It has no order of its own, so BuildCardMenuItems reads _order to
    /// list a multi-selection in a stable sequence.
    /// </summary>
    private readonly HashSet<Guid> _selection;
    private readonly List<Guid> _order;
    private readonly Dictionary<Guid, Border> _cardBorders;
    private Guid? _anchor;
    private Border _selectionBar;
    private TextBlock _selectionCount;
    private bool _stashed;
    private bool _peeking;
    private Window _tab;

    /// <summary>
    /// Free placement needs a board, an empty search and a filter that is not the trash.
    /// If any of these fails, cards fall back to the flowing layout.
    /// </summary>
    private bool FreeLayout =>
        _currentBoard.HasValue
        && _search.Text.Trim().Length == 0
        && _filter is not TrashFilter;

    /// <summary>
    /// The trash filter turns titles-only mode off even when the preference is set.
    /// </summary>
    private bool ShowingTitles =>
        TackNote.Prefs.Current.BoardTitles
        && _filter is not TrashFilter;

    /// <summary>
    /// Clamped from below, so a ZoomFactor of 0.1 yields 0.2.
    /// </summary>
    private double Zoom =>
        Math.Max(0.2, _scroll.ZoomFactor);

    /// <summary>
    /// Width and height of a card. Titles-only mode wins over everything else. The other sizes
    /// depend on free versus flowing layout and the compact preference.
    /// </summary>
    private (double, double) CardSize
    {
        get
        {
            // Example: a board is open, the search is empty, titles are off and compact is on,
            // which gives 260 by 150. The same preferences with no board open give 240 by 170.
            var size = ShowingTitles ? (220, 52)
                : FreeLayout
                    ? TackNote.Prefs.Current.BoardCompact ? (260, 150) : (320, 224)
                    : TackNote.Prefs.Current.BoardCompact ? (240, 170) : (340, 300);
            return (size.Item1, size.Item2);
        }
    }

    /// <summary>
    /// Runs the action with rebuilds held back. Only the outermost call can rebuild, and only if
    /// _dirty was set meanwhile.
    /// </summary>
    private void RunWithHold(Action action)
    {
        _hold++;
        try
        {
            action();
        }
        finally
        {
            // Inside finally, so the depth is restored even when the action throws. Example: a
            // nested call takes the depth 1, 2, 1, and only the outer call reaches 0 and may
            // rebuild.
            if (--_hold == 0 && _dirty)
            {
                _dirty = false;
                RebuildBoard();
            }
        }
    }

    /// <summary>
    /// Finds the note that CreateDefaultNote added by comparing ids before and after the call. That
    /// note is then placed on the open board.
    /// </summary>
    private void AddNoteAtCursor()
    {
        var before = _manager.Notes
            .Select(note => note.Id)
            .ToHashSet();
        _manager.CreateDefaultNote();
        // With no board open, the new note is left without a board.
        if (_currentBoard is not Guid board)
        {
            return;
        }
        var added = _manager.Notes
            .Where(note => !before.Contains(note.Id))
            .Select(note => note.Id)
            .ToList();
        // If no new id appeared, AssignBoard is not called.
        if (added.Count > 0)
        {
            _manager.AssignBoard(added, board);
        }
    }

    /// <summary>
    /// Dropping onto a board moves the card into it. Dropping onto an ordinary note makes a new
    /// board holding the target first and the dragged card second.
    /// </summary>
    private void DropCardOnTarget(Guid id, Guid target)
    {
        var targetNote = _manager.FindNoteById(target);
        if (targetNote != null && targetNote.IsBoard)
        {
            MoveCardsToBoard(new List<Guid> { id }, target);
            return;
        }
        // The task is discarded, so this method returns before the board exists.
        _ = CreateBoardFromIdsAsync(new List<Guid> { target, id });
    }

    private void MoveCardsToBoard(List<Guid> ids, Guid? board)
    {
        // Drops the destination itself from the list so a board is never assigned to itself.
        // Example: ids {A, B} with board A becomes {B}. With a null board nothing is removed.
        ids = ids.Where(id => id != board).ToList();
        if (ids.Count == 0)
        {
            return;
        }
        // The selection is cleared before the move, because the moved cards may leave the current
        // view.
        _selection.Clear();
        RunWithHold(() => _manager.AssignBoard(ids, board));
    }

    private void DeleteBoard(Guid id)
    {
        _selection.Clear();
        RunWithHold(() => _manager.DeleteBoard(id));
    }

    /// <summary>
    /// Choosing the board already shown returns early, with no rebuild and no scroll reset.
    /// </summary>
    private void SetCurrentBoard(Guid? board)
    {
        if (board == _currentBoard)
        {
            return;
        }
        _currentBoard = board;
        _selection.Clear();
        // Non-empty search text is replaced before RebuildBoard, because FreeLayout reads the
        // search text during the rebuild.
        if (_search.Text.Length > 0)
        {
            _search.Text = StringTable.CachedString117();
        }
        RebuildBoard();
        // Jumps to the top-left corner at zoom 1 with animation disabled.
        _scroll.ChangeView(0d, 0d, 1f, true);
        _scroll.Focus(FocusState.Programmatic);
    }

    /// <summary>
    /// The chain ends with the current board, so its second-to-last entry is the parent. Example:
    /// [Root, Projects, Q3] opens Projects. A chain shorter than two opens the top level.
    /// </summary>
    private void GoBackBoard()
    {
        if (_currentBoard is not Guid board)
        {
            return;
        }
        var chain = _manager.GetBoardChain(board);
        SetCurrentBoard(chain.Count < 2 ? null : chain[chain.Count - 2].Id);
    }

    private List<MenuFlyoutItemBase> BuildCardMenuItems(Guid id)
    {
        // Acts on the clicked card alone unless it belongs to a selection of several. Example:
        // order A, B, C, D with {B, D} selected: right-clicking D gives [B, D], and right-clicking
        // C gives [C].
        var ids = !_selection.Contains(id) || _selection.Count <= 1
            ? new List<Guid> { id }
            : _order.Where(_selection.Contains).ToList();
        var selection = new NoteSelectionHandler { View = this, ids = ids, boards = _manager.GetBoardIds(), Id = id };

        // The first item always makes a board from the cards. Its label switches to a plural form
        // with the count when more than one card is involved.
        var items = new List<MenuFlyoutItemBase>
        {
            CreateMenuItem(
                ids.Count > 1
                    ? TackNote.Loc.Plural(StringTable.CachedString261(), ids.Count)
                    : TackNote.Loc.Localize(StringTable.CachedString260()),
                selection.CreateBoardFromSelection,
                null,
                true)
        };

        // Offers the boards on the board being viewed, leaving out any among the cards being moved.
        var targets = _manager.Notes
            .Where(selection.IsCurrentBoardTarget)
            .OrderBy(note => note.Title, StringComparer.CurrentCultureIgnoreCase)
            .ToList();
        // The move-to submenu appears only when at least one target board exists.
        if (targets.Count > 0)
        {
            var moveTo = new MenuFlyoutSubItem
            {
                Text = TackNote.Loc.Localize(StringTable.CachedString262())
            };
            foreach (var target in targets)
            {
                moveTo.Items.Add(CreateMenuItem(
                    GetDisplayTitle(target),
                    () => MoveCardsToBoard(ids, target.Id),
                    null,
                    true));
            }
            items.Add(moveTo);
        }

        // Moving to the parent is offered only inside a board. At the first level, parent is null
        // and the cards go to the top level.
        if (_currentBoard is Guid board)
        {
            var chain = _manager.GetBoardChain(board);
            Guid? parent = chain.Count < 2 ? null : chain[chain.Count - 2].Id;
            items.Add(CreateMenuItem(
                TackNote.Loc.Localize(StringTable.CachedString263()),
                () => MoveCardsToBoard(ids, parent),
                null,
                true));
        }

        // Arranging and folding need free placement and at least one linked note.
        if (FreeLayout && _manager.GetLinkedNoteIds(id).Count > 0)
        {
            items.Add(new MenuFlyoutSeparator());
            var arrange = new MenuFlyoutSubItem
            {
                Text = TackNote.Loc.Localize(StringTable.CachedString264())
            };
            arrange.Items.Add(CreateMenuItem(
                TackNote.Loc.Localize(StringTable.CachedString265()),
                () => ArrangeTree(id, false),
                null,
                true));
            arrange.Items.Add(CreateMenuItem(
                TackNote.Loc.Localize(StringTable.CachedString266()),
                () => ArrangeTree(id, true),
                null,
                true));
            items.Add(arrange);

            int branchCount = _manager.GetArrowReachable(id).Count;
            if (branchCount > 0)
            {
                // A note that cannot be found counts as unfolded. The toggle runs under
                // RunWithHold so the board rebuilds once.
                bool folded = _manager.FindNoteById(id)?.BranchCollapsed ?? false;
                items.Add(CreateMenuItem(
                    folded
                        ? TackNote.Loc.Localize(StringTable.CachedString268(), branchCount)
                        : TackNote.Loc.Localize(StringTable.CachedString267(), branchCount),
                    () => RunWithHold(() => _manager.SetBranchCollapsed(id, !folded)),
                    null,
                    true));
            }
        }
        return items;
    }

    /// <summary>
    /// Returns the trimmed title. A blank or whitespace-only title falls back to a localized
    /// placeholder.
    /// </summary>
    private static string GetDisplayTitle(TackNote.Note note)
    {
        if (note.Title.Trim().Length != 0)
        {
            return note.Title.Trim();
        }
        return TackNote.Loc.Localize(StringTable.CachedString269());
    }

    private void RegisterDropZone(FrameworkElement zone, Action<List<Guid>> drop, bool keep = false)
    {
        _moveDropZones.Add((zone, drop, keep));
    }

    /// <summary>
    /// The non-kept zones are removed here because every breadcrumb link is rebuilt below and
    /// registers itself again through CreateBreadcrumbLink.
    /// </summary>
    private FrameworkElement BuildBreadcrumbPanel()
    {
        _moveDropZones.RemoveAll(zone => !zone.Keep);
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6,
            VerticalAlignment = VerticalAlignment.Center
        };
        var chain = _manager.GetBoardChain(_currentBoard);
        // An empty chain means no board is open, so the header is the heading followed by a small
        // dimmed caption.
        if (chain.Count == 0)
        {
            panel.Children.Add(_heading);
            panel.Children.Add(new TextBlock
            {
                Text = TackNote.Loc.Localize(StringTable.CachedString270()),
                FontSize = 12,
                Opacity = 0.6,
                Foreground = inkBrush,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(10, 3, 0, 0),
                TextTrimming = TextTrimming.CharacterEllipsis
            });
            return panel;
        }
        // The first link carries a null board and leads back out of all boards. Example: chain [A,
        // B] gives filter link, separator, link A, separator, heading B.
        panel.Children.Add(CreateBreadcrumbLink(_filter.Label, null));
        for (int i = 0; i < chain.Count; i++)
        {
            panel.Children.Add(new TextBlock
            {
                Text = StringTable.CachedString271(),
                FontSize = 18,
                Opacity = 0.6,
                Foreground = inkBrush,
                VerticalAlignment = VerticalAlignment.Center
            });
            if (i == chain.Count - 1)
            {
                // The last chain entry is the current board, shown as the shared heading instead
                // of a link.
                _heading.Text = GetDisplayTitle(chain[i]);
                panel.Children.Add(_heading);
            }
            else
            {
                panel.Children.Add(CreateBreadcrumbLink(GetDisplayTitle(chain[i]), chain[i].Id));
            }
        }
        return panel;
    }

    /// <summary>
    /// The link navigates on click and also accepts cards dragged onto it, moving them into its
    /// board. A null board means the top level.
    /// </summary>
    private FrameworkElement CreateBreadcrumbLink(string text, Guid? board)
    {
        var link = new HyperlinkButton
        {
            Content = text,
            FontSize = 15,
            Padding = new Thickness(4, 2, 4, 2),
            VerticalAlignment = VerticalAlignment.Center
        };
        link.Click += (_, _) => SetCurrentBoard(board);
        link.AllowDrop = true;
        link.DragOver += (_, e) =>
        {
            // Only drags that carry text are accepted, as a move.
            if (e.DataView.Contains(StandardDataFormats.Text))
            {
                e.AcceptedOperation = DataPackageOperation.Move;
            }
        };
        link.Drop += async (_, e) =>
        {
            var ids = await ReadDroppedIdsAsync(e.DataView);
            if (ids.Count > 0)
            {
                MoveCardsToBoard(ids, board);
            }
        };
        // Registered as not kept, so the next BuildBreadcrumbPanel call drops it.
        RegisterDropZone(link, ids => MoveCardsToBoard(ids, board), false);
        return link;
    }

    /// <summary>
    /// The titles checkbox and the zoom controls are always built. The snap checkbox and the
    /// arrange button are added only in free layout. A single BoardOptionsHandler serves every
    /// button, and the snap handler reaches it through Options.
    /// </summary>
    private FrameworkElement BuildToolbar()
    {
        var toolbar =
            new StackPanel
            {
                Orientation =
                    Orientation.Horizontal,
                Spacing = 6,
                VerticalAlignment = VerticalAlignment.Center
            };

        var titlesBox =
            new CheckBox();
        titlesBox.Content = TackNote.Loc.Localize(StringTable.CachedString272());
        titlesBox.IsChecked = TackNote.Prefs.Current.BoardTitles;
        titlesBox.MinWidth = 0;
        titlesBox.Foreground = inkBrush;
        titlesBox.Margin = new Thickness(0, 0, 8, 0);
        ToolTipService.SetToolTip(titlesBox, TackNote.Loc.Localize(StringTable.CachedString273()));
        var options = new BoardOptionsHandler { titles = titlesBox, View = this };
        titlesBox.Click += options.OnTitlesToggled;
        toolbar.Children.Add(titlesBox);
        if (FreeLayout)
        {
            var snapBox =
                new CheckBox();
            snapBox.Content = TackNote.Loc.Localize(StringTable.CachedString274());
            snapBox.IsChecked =
                TackNote.Prefs.Current.BoardSnap;
            snapBox.MinWidth = 0;
            snapBox.Foreground = inkBrush;
            ToolTipService.SetToolTip(snapBox, TackNote.Loc.Localize(StringTable.CachedString275()));
            snapBox.Click += new SnapOptionHandler { snap = snapBox, Options = options }.OnSnapToggled;
            toolbar.Children.Add(snapBox);

            var arrange =
                new Button
                {
                    Content = TackNote.Loc.Localize(StringTable.CachedString276()),
                    Margin = new Thickness(0, 0, 8, 0)
                };
            ToolTipService.SetToolTip(arrange, TackNote.Loc.Localize(StringTable.CachedString277()));
            arrange.Click += options.OnArrangeClicked;
            toolbar.Children.Add(arrange);
        }
        var zoomOut =
            CreateIconButton(StringTable.CachedString278(), TackNote.Loc.Localize(StringTable.CachedString279()), 30, 13);
        zoomOut.Click += options.OnZoomOutClicked;

        // Replaced on every toolbar build, so any later update to the label must use this field
        // rather than an older TextBlock.
        _zoomLabel = new TextBlock
        {
            Text = FormatZoomText(),
            FontSize = 12,
            VerticalAlignment = VerticalAlignment
            .Center
        };
        var zoomReset = new Button
        {
            Content = _zoomLabel,
            Padding = new Thickness(6, 2, 6, 3),
            MinWidth = 52,
            Background = new SolidColorBrush(
            Microsoft.UI.Colors.Transparent),
            BorderThickness = default,
            Foreground = inkBrush
        };
        _zoomLabel.Foreground = inkBrush;
        ToolTipService.SetToolTip(zoomReset, TackNote.Loc.Localize(StringTable.CachedString280()));
        AutomationProperties.SetName(zoomReset, TackNote.Loc.Localize(StringTable.CachedString280()));
        zoomReset.Click += options.OnZoomResetClicked;
        var zoomIn =
            CreateIconButton(StringTable.CachedString281(), TackNote.Loc.Localize(StringTable.CachedString282()), 30, 13);
        zoomIn.Click += options.OnZoomInClicked;
        var showBoard =
            new Button
            {
                Content = TackNote.Loc.Localize(StringTable.CachedString283())
            };
        ToolTipService.SetToolTip(showBoard, TackNote.Loc.Localize(StringTable.CachedString284()));
        showBoard.Click += options.OnCenterClicked;
        foreach (var b in new FrameworkElement[]
            { zoomOut, zoomReset, zoomIn, showBoard })
        {
            toolbar.Children.Add(b);
        }
        // Only the two icon buttons get the ink color. The others use the Foreground set when they
        // are created.
        foreach (
            var b in new[] { zoomOut, zoomIn })
        {
            SetIconColor(b, inkBrush.Color);
        }
        return toolbar;
    }

    /// <summary>
    /// Uses the raw ZoomFactor, not the clamped Zoom. Example: 1.25 gives 125 followed by the table
    /// suffix, and 0.333 rounds to 33.
    /// </summary>
    private string FormatZoomText()
    {
        return $"{(int)Math.Round(_scroll.ZoomFactor * 100f)}{StringTable.CachedString285()}";
    }
}
