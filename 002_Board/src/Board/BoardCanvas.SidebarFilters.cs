/*
 * Builds the board's sidebar of filter rows and decides which notes the board shows, in what order
 * and in what groups. RebuildSidebar clears the sidebar and adds section headers and one row per
 * filter, each row with its count, an optional context menu and, for folder rows, drop handling.
 * Clicking a row runs FilterHandlers.ApplyFilter, and the stored _filter then drives both row
 * highlighting and MatchesFilter. FilterNotes combines the search box, the current board and
 * _filter to pick notes, and SortNotes and GroupNotes order them from saved preferences. The
 * preference setters save at once and then repaint.
 */
using Shell;
using Velopack;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI;
using Windows.Foundation;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Text;
using System.Runtime.InteropServices;
using Windows.System;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using App.Resources;
using TackNote;

namespace Board;

sealed partial class BoardCanvas
{
    /// <summary>
    /// A rect counts only when a card exists for its id and that card is currently Visible; ids
    /// with no card are treated as hidden.
    /// </summary>
    private bool IsCardVisible(KeyValuePair<Guid, Rect> r) => _freeCards.TryGetValue(r.Key, out var c) && c.Visibility == Visibility.Visible;
    /// <summary>
    /// Uses the top-left corner of the card's stored rect.
    /// </summary>
    private Point GetCardPosition(Guid id) => new(_rects[id].X, _rects[id].Y);

    private void RebuildSidebar()
    {
        _sidebar.Children.Clear();
        _moveDropZones.RemoveAll(z => z.Item3);          // sidebar zones are rebuilt below

        // Each count uses the same predicate MatchesFilter applies to that filter, not the later
        // board-membership step in FilterNotes, so a row's number can differ from the cards shown.
        var all = _manager.Notes;
        AddFilterButton(new AllNotesFilter(), all.Count(n => !n.NeedsHome), null, StringTable.CachedString117());
        AddFilterButton(new OpenTasksFilter(), all.Count(n => n.OpenTasks > 0), Color.FromArgb(255, 46, 154, 71), StringTable.CachedString435());
        AddFilterButton(new RemindersFilter(), all.Count(n => n.ReminderAt != null || n.NudgeOnOpen), null, StringTable.CachedString424());
        // The Images row appears only when at least one note has an image.
        if (all.Any(n => n.Images.Count > 0)) AddFilterButton(new ImagesFilter(), all.Count(n => n.Images.Count > 0), null, StringTable.CachedString436());
        // The pattern binds the count and tests it in one step, so the row appears only for a
        // count above zero.
        if (all.Count(n => n.NeedsHome) is var needsHome and > 0)
            AddFilterButton(new NeedsHomeFilter(), needsHome, Color.FromArgb(255, 194, 90, 20), StringTable.CachedString437());
        AddSectionHeader(Loc.Localize(StringTable.CachedString438()).ToUpper(CultureInfo.CurrentCulture), OnCreateProject);
        // Union keeps saved projects first, in their order, then adds projects that only notes
        // still reference, each name once.
        foreach (var proj in Prefs.Current.Projects.Union(all.Where(n => n.Project != null).Select(n => n.Project!)).Distinct())
        {
            // Indent 1 gives left padding 10 + 1 × 12 = 22, and subfolder rows at indent 2 get 34.
            AddFilterButton(new ProjectScope(proj, null), all.Count(n => n.Project == proj), null, StringTable.CachedString117(), 1, BuildProjectMenu(proj));
            // Only subfolders saved in preferences get rows; a project with no entry yields an
            // empty list.
            foreach (var s in Prefs.Current.Subfolders.GetValueOrDefault(proj) ?? [])
                AddFilterButton(new ProjectScope(proj, s), all.Count(n => n.Project == proj && n.Subfolder == s), null, StringTable.CachedString117(), 2,
                    BuildSubfolderMenu(proj, s));
        }
        AddSectionHeader(Loc.Localize(StringTable.CachedString439()).ToUpper(CultureInfo.CurrentCulture), null);
        // Notes without an anchor share one group under a fixed key and are labelled with a
        // localized name instead of an app name. Other notes group by their lower-cased bundle id,
        // so ids that differ only in case share a row. The anchorless group comes first, then the
        // others by the app name of their first note.
        foreach (var grp in all.Where(n => !n.Homeless && !n.IsBoard).GroupBy(CachedDelegates.Instance.BundleKey).OrderBy(CachedDelegates.Instance.FirstAppName))
            AddFilterButton(new AppFilter(grp.Key!, grp.Key == StringTable.CachedString117() ? Loc.Localize(StringTable.CachedString421()) : grp.First().AppName), grp.Count(), null, StringTable.CachedString117(), 1);
        // Counts the same notes MatchesFilter picks for NoProjectFilter: no project and not
        // needing a home.
        AddFilterButton(new NoProjectFilter(), all.Count(n => n.Project == null && !n.NeedsHome), null, StringTable.CachedString117());
        AddSectionHeader(Loc.Localize(StringTable.CachedString440()).ToUpper(CultureInfo.CurrentCulture), null);
        // Trash counts come from the manager's trash, not from the Notes list used above.
        AddFilterButton(new TrashFilter(), _manager.Trash.Count, null, StringTable.CachedString441());
    }

    // Handlers are bound to the project passed in, not the filter at menu-open time.
    private MenuFlyout BuildProjectMenu(string project)
    {
        var actions = new ProjectActions { project = project, Board = this };
        return new()
        {
            Items =
            {
                UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString442()), actions.AddSubfolderAsync, null, true),
                UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString443()), actions.RenameProjectAsync, null, true),
                UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString444()), actions.RemoveProjectAsync, null, true)
            }
        };
    }

    /// <summary>
    /// As with BuildProjectMenu, each row gets its own SubfolderActions holding its project and
    /// subfolder, so rename and delete act on that row's folder.
    /// </summary>
    private MenuFlyout BuildSubfolderMenu(string project, string sub)
    {
        var actions = new SubfolderActions { sub = sub, project = project, Board = this };
        return new()
        {
            Items =
            {
                UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString445()), actions.RenameSubfolderAsync, null, true),
                UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString446()), actions.DeleteSubfolderAsync, null, true)
            }
        };
    }

    // Header above a group of sidebar rows. When onAdd is set it also carries a "+" button that runs it.
    private void AddSectionHeader(string title, Func<Task>? onAdd)
    {
        // The title column stretches and the auto column keeps the optional button at the right
        // edge.
        var row = UiHelpers.CreateColumnGrid([UiHelpers.Star, UiHelpers.Auto]);
        row.Margin = new(10, 14, 0, 2);
        UiHelpers.AddToGrid(row, new TextBlock { Text = title, FontSize = 11, FontWeight = FontWeights.SemiBold, Opacity = .5,
            VerticalAlignment = VerticalAlignment.Center, Foreground = new SolidColorBrush(_sideInk) }, 0, 0, 1, 1);
        if (onAdd != null)
        {
            var add = UiHelpers.CreateIconButton(StringTable.CachedString365(), Loc.Localize(StringTable.CachedString447()), 22, 11);
            // The handler awaits onAdd, for example OnCreateProject for the projects header.
            add.Click += async (_, _) => await onAdd();
            UiHelpers.AddToGrid(row, add, 0, 1, 1, 1);
        }
        _sidebar.Children.Add(row);
    }

    /// <summary>
    /// Every rebuild creates fresh filter objects, so a row is highlighted only when its new filter
    /// compares equal to _filter under ==.
    /// </summary>
    private void AddFilterButton(SidebarFilter filter, int count, Color? color, string prefix = "", int indent = 0, MenuFlyout? menu = null)
    {
        var handlers = new FilterHandlers { filter = filter, Board = this };
        var sel = filter == _filter;
        var grid = UiHelpers.CreateColumnGrid([UiHelpers.Star, UiHelpers.Auto]);
        UiHelpers.AddToGrid(grid, new TextBlock {
                Text = prefix + filter.Label, FontSize = 14, TextTrimming = TextTrimming.CharacterEllipsis,
                Foreground = new SolidColorBrush(sel ? Microsoft.UI.Colors.White : color ?? _sideInk),
                FontWeight = sel ? FontWeights.SemiBold : FontWeights.Normal },
            0, 0, 1, 1);
        // A zero count shows no number at all.
        if (count > 0)
            UiHelpers.AddToGrid(grid, new TextBlock
            {
                Text = count.ToString(), FontSize = 12, Opacity = .6, VerticalAlignment = VerticalAlignment.Center,
                Foreground = new SolidColorBrush(sel ? Microsoft.UI.Colors.White : _sideInk)
            }, 0, 1, 1, 1);
        // Selected rows use the Accent background with white text; others are transparent and use
        // the given color or _sideInk.
        var b = new Button
        {
            Content = grid, HorizontalAlignment = HorizontalAlignment.Stretch, HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Padding = new(10 + indent * 12, 6, 10, 6), Background = new SolidColorBrush(sel ? Accent : Microsoft.UI.Colors.Transparent),
            BorderThickness = new(0), CornerRadius = new(7)
        };
        // Each button has its own FilterHandlers, so the click applies this row's filter.
        b.Click += handlers.ApplyFilter;
        b.ContextFlyout = menu;
        // Only ProjectScope rows get a Folder, so only they and the no-project row become drop
        // targets below.
        handlers.Folder = filter as ProjectScope;
        if (handlers.Folder is { } pr)
        {
            // Project rows pass a null Sub and subfolder rows pass their subfolder, so drops land
            // at the matching level.
            EnableFolderDrop(b, pr.Project, pr.Sub);
            RegisterDropZone(b, handlers.MoveIdsToFolder, true);
        }
        else if (filter is NoProjectFilter)
        {
            // Null project and subfolder make this row the target for taking notes out of any
            // project.
            EnableFolderDrop(b, null, null);
            RegisterDropZone(b, handlers.MoveIdsToRoot, true);
        }
        _sidebar.Children.Add(b);
    }

    /// <summary>
    /// Fixed zoom levels in ascending order, where 1 is unscaled.
    /// </summary>
    private static readonly double[] ZoomSteps = [.2, .25, .33, .5, .67, .8, 1, 1.25, 1.5, 2, 3];
    /// <summary>
    /// Background of the selected sidebar row.
    /// </summary>
    private static readonly Color Accent = Color.FromArgb(255, 47, 124, 246);

    /// <summary>
    /// The query is trimmed, so whitespace alone counts as no search.
    /// </summary>
    private bool MatchesSearch(Note n) => MatchesSearchText(n, _search.Text.Trim());

    /// <summary>
    /// An empty query matches every note; a locked note is matched only against the localized
    /// placeholder, never its own text, ignoring case in the current culture.
    /// </summary>
    internal static bool MatchesSearchText(Note n, string q) =>
        q.Length == 0 || (AppLock.IsNoteLocked(n) ? Loc.Localize(StringTable.CachedString313()) : n.SearchableText)
            .Contains(q, StringComparison.CurrentCultureIgnoreCase);

    // Title shown on the card; a locked note shows a placeholder instead of its own text.
    internal static string GetNoteTitle(Note n) => AppLock.IsNoteLocked(n) ? Loc.Localize(StringTable.CachedString313()) : n.DisplayTitle;

    // Picks the notes the board shows: search matches, the members of the current board, or the sidebar filter.
    private IEnumerable<Note> FilterNotes(IEnumerable<Note> all)
    {
        // The order matters: a search overrides the board and board membership, and a valid
        // current board overrides the sidebar filter.
        var membership = new BoardMembershipFilter { Board = this };
        var visible = all.ToList();
        // While searching, results come from every board but must still pass the sidebar filter.
        if (_search.Text.Trim().Length > 0)
            return visible.Where(MatchesSearch).Where(MatchesFilter);
        membership.boards = _manager.GetBoardIds();
        if (_currentBoard is { } b1)
        {
            membership.BoardId = b1;
            // A current board id that is no longer among the manager's boards is ignored, and the
            // sidebar filter applies instead.
            if (membership.boards.Contains(b1)) return visible.Where(membership.IsOnBoard);
        }
        var inView = visible.Where(MatchesFilter).ToList();
        if (_filter is ProjectScope)
        {
            // These sets are built from the filtered notes, but IsUnboardedVisible is then applied
            // to all notes; OfType<Guid> drops notes whose FirstBoardId is null.
            var unboarded = new VisibleNoteFilter { Matcher = membership };
            unboarded.holders = inView.Select(membership.FirstBoardId).OfType<Guid>().ToHashSet();
            unboarded.inView = inView.Select(n => n.Id).ToHashSet();
            return visible.Where(unboarded.IsUnboardedVisible);
        }
        // All notes and No project show only notes that sit on no board; other filters show any
        // matching note except board notes themselves.
        return _filter is AllNotesFilter or NoProjectFilter ? inView.Where(membership.HasNoBoard) : inView.Where(n => !n.IsBoard);
    }

    /// <summary>
    /// Filters with no case here, such as TrashFilter, match every note.
    /// </summary>
    private bool MatchesFilter(Note n) => _filter switch
    {
        AllNotesFilter => !n.NeedsHome,
        OpenTasksFilter => n.OpenTasks > 0,
        RemindersFilter => n.ReminderAt != null || n.NudgeOnOpen,
        ImagesFilter => n.Images.Count > 0,
        NeedsHomeFilter => n.NeedsHome,
        ProjectScope p => n.Project == p.Project && (p.Sub == null || n.Subfolder == p.Sub),
        AppFilter app => !n.Homeless && !n.IsBoard && (app.Key == StringTable.CachedString117() ? n.Anchorless : !n.Anchorless && string.Equals(n.BundleID, app.Key, StringComparison.OrdinalIgnoreCase)),
        NoProjectFilter => n.Project == null && !n.NeedsHome,
        _ => true
    };

    /// <summary>
    /// Missing dates sort as DateTime.MinValue, so undated notes come last; the title sort uses
    /// GetNoteTitle, so locked notes sort by the placeholder; an unknown mode falls back to newest
    /// update first.
    /// </summary>
    private IEnumerable<Note> SortNotes(IEnumerable<Note> items) => Prefs.Current.BoardSort switch
    {
        var mode when mode == StringTable.CachedString333() => items.OrderByDescending(n => n.CreatedAt ?? DateTime.MinValue),
        var mode when mode == StringTable.CachedString334() => items.OrderBy(n => GetNoteTitle(n), StringComparer.CurrentCultureIgnoreCase),
        var mode when mode == StringTable.CachedString335() => items.OrderByDescending(n => n.Priority).ThenByDescending(n => n.UpdatedAt ?? DateTime.MinValue),
        _ => items.OrderByDescending(n => n.UpdatedAt ?? DateTime.MinValue)
    };

    // Grouping: each group becomes a header, and the sort holds inside every group.
    private IEnumerable<(string? Key, List<Note> Notes)> GroupNotes(List<Note> items) => Prefs.Current.BoardGroup switch
    {
        var mode when mode == StringTable.CachedString325() => items.GroupBy(n => n.AppName).OrderBy(g => g.Key)
            .Select(g => (g.Key, g.ToList())),
        var mode when mode == StringTable.CachedString326() => items.GroupBy(CachedDelegates.Instance.ProjectOrLabel).OrderBy(CachedDelegates.Instance.IsUnfiledGroup).ThenBy(CachedDelegates.Instance.GroupLabel)
            .Select(CachedDelegates.Instance.GroupAsPair),
        var mode when mode == StringTable.CachedString327() => items.GroupBy(CachedDelegates.Instance.FolderPath).OrderBy(CachedDelegates.Instance.IsUnfiledGroupKey).ThenBy(CachedDelegates.Instance.GroupName)
            .Select(CachedDelegates.Instance.GroupAsEntry),
        _ => [(null, items)]
    };

    /// <summary>
    /// labels and values are parallel arrays; a current value not in values gives IndexOf -1, which
    /// Math.Max turns into the first item.
    /// </summary>
    private static ComboBox CreateComboBox(string[] labels, string[] values, string current, Action<string> onPick)
    {
        var box = new ComboBox
        {
            ItemsSource = labels, SelectedIndex = Math.Max(0, Array.IndexOf(values, current)),
            VerticalAlignment = VerticalAlignment.Center, MaxWidth = 230
        };
        // The handler is attached after SelectedIndex is set, so the initial selection does not
        // call onPick.
        box.SelectionChanged += (_, _) => onPick(values[box.SelectedIndex]);
        return box;
    }

    /// <summary>
    /// Every keystroke in the search box rebuilds the whole board.
    /// </summary>
    private void OnSearchTextChanged(object sender, Microsoft.UI.Xaml.Controls.TextChangedEventArgs e) => RebuildBoard();
    // Each setting is saved right away and the board repaints with it.
    private void SetBoardGroup(string value) { Prefs.Current.BoardGroup        = value; Prefs.Current.Save(); RebuildBoard(); }
    private void SetBoardSort(string value) { Prefs.Current.BoardSort = value; Prefs.Current.Save(); RebuildBoard(); }
    /// <summary>
    /// A background change only reapplies the background instead of rebuilding the cards.
    /// </summary>
    private void SetBoardBackground(string value) { Prefs.Current.BoardBackground = value; Prefs.Current.Save(); ApplyBoardBackground(); }

    private void OnAddClicked(object sender, RoutedEventArgs e) => AddNoteAtCursor();
    private void OnNewBoardNoteClicked(object sender, RoutedEventArgs e)
    {
        // The new note goes to the current board and, when a project or subfolder row is selected,
        // to that project; the subfolder is not passed on.
        _manager.CreateNoteOnBoard(_currentBoard, (_filter as ProjectScope)?.Project);
    }
}
