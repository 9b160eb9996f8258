/*
 * Builds the board window with its toolbar, sidebar and zoomable card area, applies the light or
 * dark theme, and holds the drag-drop and tree-layout logic for free-placed cards. The constructor
 * creates every shared collection and control, wires the search box, pickers and buttons to their
 * handlers, and subscribes to the note manager's change events and a one-shot reload timer. It
 * then restores the window bounds and builds the board. A finished card drag goes through
 * CompleteCardDrag, and ArrangeTree repositions a linked group of cards around a root. Both write
 * positions through the manager and then call ArrangeCards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Resources;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Shell;
using TackNote;
using TackNote.Desktop;
using WinRT.Interop;
using Windows.Foundation;
using Windows.UI;

namespace Board;

internal sealed partial class BoardCanvas
{
    /// <summary>
    /// Chooses dark when the appearance preference equals the first cached value, or equals the
    /// second while the app theme is dark; any other value gives light. The same background color
    /// goes to the root and the side panel, and the sidebar ink color is stored for later sidebar
    /// rebuilds.
    /// </summary>
    public void ApplyTheme()
    {
        bool dark = Prefs.Current.Appearance == StringTable.CachedString315() || (Prefs.Current.Appearance == StringTable.CachedString316() && Application.Current.RequestedTheme == ApplicationTheme.Dark);
        _root.RequestedTheme = dark ? ElementTheme.Dark : ElementTheme.Light;
        Color background = (dark ? Color.FromArgb(255, 43, 42, 40) : Color.FromArgb(255, 243, 241, 238));
        _root.Background = new SolidColorBrush(background);
        _side.Background = new SolidColorBrush(background);
        _sideInk = (dark ? Colors.White : UiHelpers.InkColor);
        // The sidebar is rebuilt only when it already has children, so a call while it is still
        // empty, as from the constructor, only sets colors.
        if (_sidebar.Children.Count > 0)
        {
            RebuildSidebar();
        }
    }

    public bool IsOpen => !_closed;

    /// <summary>
    /// Collection fields are created before any control or handler that uses them. _root and _side
    /// must be assigned before ApplyTheme runs, and RestoreWindowBounds, ApplyBoardBackground and
    /// the first RebuildBoard run last, once every control and subscription exists.
    /// </summary>
    public BoardCanvas(NoteManager manager, MenuCommands app)
    {
        _headerHost = new Border();
        // The overlay shares the scroll viewer's grid cell, so it is not hit-testable and pointer
        // input passes through to the cards beneath it.
        _overlay = new Canvas
        {
            IsHitTestVisible = false
        };
        _moveDropZones = new List<(FrameworkElement, Action<List<Guid>>, bool)>();
        _boardSurfaces = new Dictionary<Guid, Border>();
        _lineLayer = new Canvas();
        _topLayer = new Canvas();
        _freeCards = new Dictionary<Guid, FrameworkElement>();
        _rects = new Dictionary<Guid, Rect>();
        _lines = new List<(Guid, Guid, List<Point>)>();
        _sidebar = new StackPanel
        {
            Spacing = 1.0,
            Padding = new Thickness(10.0, 12.0, 10.0, 12.0)
        };
        _content = new StackPanel
        {
            Spacing = 18.0,
            Padding = new Thickness(24.0, Gap, 24.0, 32.0)
        };
        _heading = new TextBlock();
        inkBrush = new SolidColorBrush(UiHelpers.InkColor);
        _cards = new Dictionary<Guid, NoteCard>();
        _pendingReload = new HashSet<Guid>();
        _filter = new AllNotesFilter();
        _sideInk = UiHelpers.InkColor;
        _cardNotes = new List<Note>();
        _selection = new HashSet<Guid>();
        _order = new List<Guid>();
        _cardBorders = new Dictionary<Guid, Border>();
        // The builder keeps references to the bar, picker scroller, action panel and menu, which
        // its SizeChanged and Opening handlers work on later.
        MoreMenuBuilder more = new MoreMenuBuilder();
        more.canvas = this;
        _manager = manager;
        _app = app;
        _window = new Window
        {
            Title = StringTable.CachedString317()
        };
        windowHandle = WindowNative.GetWindowHandle(_window);
        _window.AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, StringTable.CachedString318()));
        _search = new TextBox
        {
            PlaceholderText = Loc.Localize(StringTable.CachedString319()),
            MinWidth = 160.0,
            MaxWidth = 440.0,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            VerticalAlignment = VerticalAlignment.Center
        };
        _search.TextChanged += OnSearchTextChanged;
        // Each picker pairs localized labels with stored values in the same order, starts on the
        // current preference and reports changes through the given setter.
        _group = CreateComboBox(new[]
        {
            Loc.Localize(StringTable.CachedString320()),
            Loc.Localize(StringTable.CachedString321()),
            Loc.Localize(StringTable.CachedString322()),
            Loc.Localize(StringTable.CachedString323())
        }, new[]
        {
            StringTable.CachedString324(),
            StringTable.CachedString325(),
            StringTable.CachedString326(),
            StringTable.CachedString327()
        }, Prefs.Current.BoardGroup, SetBoardGroup);
        _sort = CreateComboBox(new[]
        {
            Loc.Localize(StringTable.CachedString328()),
            Loc.Localize(StringTable.CachedString329()),
            Loc.Localize(StringTable.CachedString330()),
            Loc.Localize(StringTable.CachedString331())
        }, new[]
        {
            StringTable.CachedString332(),
            StringTable.CachedString333(),
            StringTable.CachedString334(),
            StringTable.CachedString335()
        }, Prefs.Current.BoardSort, SetBoardSort);
        _background = CreateComboBox(new[]
        {
            Loc.Localize(StringTable.CachedString336()),
            Loc.Localize(StringTable.CachedString337()),
            Loc.Localize(StringTable.CachedString338()),
            Loc.Localize(StringTable.CachedString339())
        }, new[]
        {
            StringTable.CachedString340(),
            StringTable.CachedString286(),
            StringTable.CachedString287(),
            StringTable.CachedString288()
        }, Prefs.Current.BoardBackground, SetBoardBackground);
        ToolTipService.SetToolTip(_group, Loc.Localize(StringTable.CachedString341()));
        ToolTipService.SetToolTip(_background, Loc.Localize(StringTable.CachedString342()));
        Button addButton = new Button
        {
            Content = Loc.Localize(StringTable.CachedString343()),
            Style = (Style)Application.Current.Resources[StringTable.CachedString344()]
        };
        ToolTipService.SetToolTip(addButton, Loc.Localize(StringTable.CachedString345()));
        addButton.Click += OnAddClicked;
        Button homelessNoteButton = new Button
        {
            Content = Loc.Localize(StringTable.CachedString346())
        };
        ToolTipService.SetToolTip(homelessNoteButton, Loc.Localize(StringTable.CachedString347()));
        homelessNoteButton.Click += OnNewBoardNoteClicked;
        Button newBoardButton = new Button
        {
            Content = Loc.Localize(StringTable.CachedString348())
        };
        ToolTipService.SetToolTip(newBoardButton, Loc.Localize(StringTable.CachedString349()));
        newBoardButton.Click += (_, _) => PromptNewBoard();
        Button stashButton = UiHelpers.CreateIconButton(StringTable.CachedString350(), Loc.Localize(StringTable.CachedString351()), 34.0, 15.0);
        stashButton.Click += OnStashClicked;
        // A click stashes the window; the board menu is reachable through the same button's
        // context flyout.
        stashButton.ContextFlyout = BuildBoardMenu();
        Button moreButton = UiHelpers.CreateIconButton(StringTable.CachedString352(), Loc.Localize(StringTable.CachedString353()), 34.0, 15.0);
        _boardMore = moreButton;
        // Menu items are built on every Opening rather than once, so they reflect the state at the
        // time the menu opens.
        more.moreMenu = new MenuFlyout();
        more.moreMenu.Opening += more.BuildItems;
        moreButton.Flyout = more.moreMenu;
        Button settingsButton = UiHelpers.CreateIconButton(StringTable.CachedString354(), Loc.Localize(StringTable.CachedString355()), 34.0, 15.0);
        settingsButton.Click += OnSettingsClicked;
        StackPanel pickers = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8.0
        };
        FrameworkElement[] children = new FrameworkElement[3] { _group, _sort, _background };
        foreach (FrameworkElement element in children)
        {
            pickers.Children.Add(element);
        }
        // The pickers sit in a horizontally scrollable viewer with a hidden scroll bar, so they
        // can be squeezed when the bar is narrow instead of pushing the action buttons out.
        more.pickerScroll = new ScrollViewer
        {
            Content = pickers,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
            HorizontalScrollMode = ScrollMode.Auto,
            VerticalScrollMode = ScrollMode.Disabled
        };
        more.actions = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 6.0
        };
        FrameworkElement[] actionButtons = new FrameworkElement[6] { addButton, homelessNoteButton, newBoardButton, stashButton, moreButton, settingsButton };
        foreach (FrameworkElement action in actionButtons)
        {
            more.actions.Children.Add(action);
        }
        // Column one is star-sized, so the search box takes whatever width the pickers and actions
        // leave, within its 160 to 440 limits.
        more.bar = UiHelpers.CreateColumnGrid(new GridLength(1.0, GridUnitType.Star), GridLength.Auto, GridLength.Auto);
        more.bar.ColumnSpacing = 8.0;
        _bar = more.bar;
        more.bar.Padding = new Thickness(24.0, 14.0, Gap, 10.0);
        UiHelpers.AddToGrid(more.bar, _search, 0, 0, 1, 1);
        UiHelpers.AddToGrid(more.bar, more.pickerScroll, 0, 1, 1, 1);
        UiHelpers.AddToGrid(more.bar, more.actions, 0, 2, 1, 1);
        more.bar.SizeChanged += more.OnBarSizeChanged;
        // Zoom is limited to 0.2x to 3x; IsTabStop lets the viewer take keyboard focus.
        _scroll = new ScrollViewer
        {
            Content = _content,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollMode = ScrollMode.Auto,
            ZoomMode = ZoomMode.Enabled,
            MinZoomFactor = 0.2f,
            MaxZoomFactor = 3f,
            IsTabStop = true
        };
        _scroll.ViewChanged += OnViewChanged;
        _scroll.SizeChanged += OnSizeChanged;
        // Rows are bar, header host and content. The scroll viewer, overlay and selection bar all
        // go into row two and stack in the order added, so the selection bar is on top.
        _main = UiHelpers.CreateRowGrid(UiHelpers.Auto, UiHelpers.Auto, UiHelpers.Star);
        UiHelpers.AddToGrid(_main, more.bar, 0, 0, 1, 1);
        UiHelpers.AddToGrid(_main, _headerHost, 1, 0, 1, 1);
        UiHelpers.AddToGrid(_main, _scroll, 2, 0, 1, 1);
        UiHelpers.AddToGrid(_main, _overlay, 2, 0, 1, 1);
        UiHelpers.AddToGrid(_main, BuildSelectionBar(), 2, 0, 1, 1);
        ScrollViewer sidebarScroll = new ScrollViewer
        {
            Content = _sidebar,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };
        Grid sideGrid = new Grid();
        sideGrid.Children.Add(sidebarScroll);
        _side = sideGrid;
        // The sidebar gets a fixed 230 pixel column and the main area takes the rest.
        Grid body = UiHelpers.CreateColumnGrid(UiHelpers.PixelLength(230.0), UiHelpers.Star);
        UiHelpers.AddToGrid(body, _side, 0, 0, 1, 1);
        UiHelpers.AddToGrid(body, _main, 0, 1, 1, 1);
        Grid root = UiHelpers.CreateRowGrid(UiHelpers.Auto, UiHelpers.Star);
        _root = root;
        ApplyTheme();
        UiHelpers.AddToGrid(root, BuildMenuBar(), 0, 0, 1, 1);
        UiHelpers.AddToGrid(root, body, 1, 0, 1, 1);
        root.FlowDirection = Loc.Flow;
        _window.Content = root;
        // handledEventsToo makes the window key handler run even when a child control has already
        // marked the key as handled.
        root.AddHandler(UIElement.KeyDownEvent, new KeyEventHandler(OnWindowKeyDown), handledEventsToo: true);
        root.PreviewKeyDown += OnTabOrEnterKeyDown;
        // A single-shot 300 ms timer on the window's dispatcher; each tick goes to OnTimerTick.
        _reloadTimer = _window.DispatcherQueue.CreateTimer();
        _reloadTimer.Interval = TimeSpan.FromMilliseconds(300.0);
        _reloadTimer.IsRepeating = false;
        _reloadTimer.Tick += OnTimerTick;
        _manager.NotesChanged += RequestRebuild;
        _manager.NoteChanged += QueueReloadForNote;
        _window.Activated += OnWindowActivated;
        _window.Closed += OnWindowClosing;
        RestoreWindowBounds();
        ApplyBoardBackground();
        RebuildBoard();
    }

    /// <summary>
    /// A stashed window is brought back only through Unstash, skipping activation and the minimized
    /// restore below.
    /// </summary>
    public void ActivateWindow()
    {
        if (_stashed)
        {
            Unstash();
            return;
        }
        _window.Activate();
        if (_window.AppWindow.Presenter is OverlappedPresenter p)
        {
            if (p.State == OverlappedPresenterState.Minimized)
            {
                p.Restore();
            }
        }
        // Forces the window to the foreground through its native handle after it is activated and
        // restored.
        WindowInterop.ForceForeground(windowHandle);
    }

    private void CompleteCardDrag(DragSession drag, Point point)
    {
        // Dragged cards go back to z-index 1; ids without a free card are skipped.
        foreach (Guid id in drag.Ids)
        {
            if (_freeCards.TryGetValue(id, out FrameworkElement card))
            {
                Canvas.SetZIndex(card, 1);
            }
        }
        // Dropping over a board takes priority: its highlight is cleared and the cards move onto
        // it.
        if (drag.OverBoard is Guid board)
        {
            HighlightBoard(board, false);
            MoveCardsToBoard(drag.Ids, board);
            return;
        }
        if (drag.Outside)
        {
            // The list is copied first so an action may change _moveDropZones without breaking the
            // loop. Zones with no XamlRoot are not in the visual tree and are skipped; the others
            // have their bounds mapped to window coordinates, and the first one containing the
            // point gets the ids.
            foreach (var (zone, action, _) in _moveDropZones.ToList())
            {
                if (zone.XamlRoot != null)
                {
                    Rect bounds = new Rect(0.0, 0.0, zone.ActualWidth, zone.ActualHeight);
                    Rect rect = zone.TransformToVisual(null).TransformBounds(bounds);
                    if (rect.Contains(point))
                    {
                        action(drag.Ids);
                        return;
                    }
                }
            }
            // When no zone is hit, nothing is saved and ArrangeCards returns the cards to their
            // stored places.
            ArrangeCards();
        }
        else
        {
            // For a drop inside the canvas, each dragged card's current position is collected by
            // id and written in one call before the layout is refreshed.
            _manager.ApplyBoardPositions(drag.Ids.ToDictionary((Guid id) => id, GetCardPosition), false, true);
            ArrangeCards();
        }
    }

    /// <summary>
    /// Each card gets its own CardMoveHandler holding the canvas, handle, card and note. Capture
    /// loss is wired too, so a drag can end when the pointer capture is taken away.
    /// </summary>
    private void WireCardPointerEvents(UIElement handle, Note n, FrameworkElement card)
    {
        CardMoveHandler drag = new CardMoveHandler();
        drag.canvas = this;
        drag.handle = handle;
        drag.card = card;
        drag.note = n;
        drag.handle.PointerPressed += drag.OnPointerPressed;
        drag.handle.PointerMoved += drag.OnPointerMoved;
        drag.handle.PointerReleased += drag.OnPointerReleased;
        drag.handle.PointerCaptureLost += drag.OnPointerCaptureLost;
    }

    /// <summary>
    /// Lays out the linked group around start as a tree, top to bottom when down is true and left
    /// to right otherwise, keeping the root at its current place. Outside free layout it does
    /// nothing.
    /// </summary>
    private void ArrangeTree(Guid start, bool down)
    {
        if (!FreeLayout)
        {
            return;
        }
        // Only cards that already have a layout rectangle take part, as parents or as children.
        HashSet<Guid> here = _rects.Keys.ToHashSet();
        Guid root = start;
        // This loop walks up to find a root, always taking the first linked note not yet seen that
        // has an arrow into the current one. The seen set stops it from circling forever on a cycle.
        HashSet<Guid> seen = new HashSet<Guid> { start };
        while (true)
        {
            Guid? next = (from id in _manager.GetLinkedNoteIds(root)
                          where here.Contains(id) && !seen.Contains(id) && _manager.HasArrow(id, root)
                          select (Guid?)id).FirstOrDefault();
            if (!next.HasValue)
            {
                break;
            }
            Guid value = next.GetValueOrDefault();
            seen.Add(value);
            root = value;
        }
        // Breadth-first pass from the root. It builds a tree where every reachable note appears
        // exactly once. Linked cards with an arrow back into a node are not its children, and the
        // visited set drops back-links and cycles, so each node has at most one parent.
        Dictionary<Guid, List<Guid>> kids = new Dictionary<Guid, List<Guid>>();
        HashSet<Guid> visited = new HashSet<Guid> { root };
        Queue<Guid> queue = new Queue<Guid>([root]);
        while (queue.Count > 0)
        {
            Guid n = queue.Dequeue();
            // Sorting by current Y and then X keeps sibling order close to what is on screen.
            List<Guid> children = (from id in _manager.GetLinkedNoteIds(n)
                               where here.Contains(id) && !visited.Contains(id) && !_manager.HasArrow(id, n)
                               orderby _rects[id].Y, _rects[id].X
                               select id).ToList();
            // Every dequeued node gets an entry, even an empty one, so later lookups in kids never
            // miss.
            kids[n] = children;
            foreach (Guid child in children)
            {
                visited.Add(child);
                queue.Enqueue(child);
            }
        }
        // Stops when the root has no children or has no rectangle, which happens when start itself
        // is not laid out.
        if (visited.Count <= 1 || !_rects.TryGetValue(root, out Rect rootRect))
        {
            return;
        }
        (double w, double h) = CardSize;
        // along is the gap between depth levels (60 downward, 80 sideways), across is the gap
        // between siblings, and cross is a card's size across the growth direction.
        int along = (down ? 60 : 80);
        double across = 24.0;
        double cross = (down ? w : h);
        Dictionary<Guid, double> span = new Dictionary<Guid, double>();
        // Memoized subtree width: a leaf takes cross, a parent takes its children's spans plus
        // gaps. With downward layout, w = 200 and three leaf children, the root spans 3 × 200 + 2
        // × 24 = 648.
        double MeasureSpan(Guid id)
        {
            if (span.TryGetValue(id, out double known))
            {
                return known;
            }
            List<Guid> list = kids[id];
            double d = ((list.Count == 0) ? cross : (list.Sum(MeasureSpan) + across * (list.Count - 1)));
            span[id] = d;
            return d;
        }
        MeasureSpan(root);
        Dictionary<Guid, Point> pos = new Dictionary<Guid, Point>();
        void PlaceNode(Guid id, int depth, double offset)
        {
            List<Guid> list = kids[id];
            // Centers the node over its subtree. In the example above the root sits at (648 − 200)
            // / 2 = 224, and its children start at offsets 0, 224 and 448, so the middle child is
            // right under it.
            double mid = offset + (MeasureSpan(id) - cross) / 2.0;
            pos[id] = (down ? new Point(mid, depth * (h + along)) : new Point(depth * (w + along), mid));
            double next = offset;
            foreach (Guid child in list)
            {
                PlaceNode(child, depth + 1, next);
                // span[child] is already filled, because PlaceNode(child) measured it.
                next += span[child] + across;
            }
        }
        PlaceNode(root, 0, 0.0);
        // Shifts the whole tree so the root lands on its current rectangle.
        double dx = rootRect.X - pos[root].X;
        double dy = rootRect.Y - pos[root].Y;
        // A second shift keeps every card at or above zero. With the root at X = 100 and tree X =
        // 224, dx is −124; the leftmost child then lands at −124, so dx grows by 124 to 0 and the
        // root ends at 224.
        dx += Math.Max(0.0, 0.0 - pos.Values.Min((Point p) => p.X + dx));
        dy += Math.Max(0.0, 0.0 - pos.Values.Min((Point p) => p.Y + dy));
        // Each target is snapped to the grid, then all positions are written in one call and the
        // cards are laid out again.
        Dictionary<Guid, Point> targets = pos.ToDictionary((KeyValuePair<Guid, Point> kvp) => kvp.Key, (KeyValuePair<Guid, Point> kvp) => SnapToGrid(new Point(kvp.Value.X + dx, kvp.Value.Y + dy)));
        _manager.ApplyBoardPositions(targets, false, true);
        ArrangeCards();
    }
}
