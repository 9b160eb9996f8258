/*
 * Notes live in the NoteStore's Notes and Trash lists. Notes that share a StackID are shown
 * together in one StackWindow kept in _windows, and WindowOf finds a note's window by scanning
 * that list. Almost every mutation follows the same order: change the Note fields, call Touch on
 * each changed note, restart the store's save timer, then raise NotesChanged or NoteChanged so
 * views redraw. Links are kept symmetric and arrows are one-way per note, while each edge's label
 * and style sit on whichever note of the pair sorts first by key. Boards are notes with IsBoard,
 * and BoardID chains are walked with a seen-set so corrupt cycles end. Anchored windows follow
 * ForegroundTracker events; floating ones are clamped to the virtual screen and moved between
 * desktops by a 700 ms timer that RestoreWindows starts.
 */
using System.Diagnostics;
using System.IO;
using App.Resources;
using Board;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Shell;
using Windows.Graphics;
using WinRT.Interop;

namespace TackNote.Desktop;

/// <summary>
/// Owns every note window: creates, stacks, trashes and restores notes, keeps
/// links, arrows and boards consistent, and moves the notes anchored to the
/// frontmost app along with it.
/// </summary>
internal sealed class NoteManager : INoteActions
{
    /// <summary>
    /// Indices passed to WindowInterop.GetSystemMetrics: the first reads the primary screen width,
    /// and the four virtual-screen ones read the origin and size of the box spanning all monitors,
    /// all in physical pixels.
    /// </summary>
    private const int SmCxScreen = 0;
    private const int SmXVirtualScreen = 76;
    private const int SmYVirtualScreen = 77;
    private const int SmCxVirtualScreen = 78;
    private const int SmCyVirtualScreen = 79;
    /// <summary>
    /// Show command passed to ShowWindow in FocusWindow to un-minimise a window before it is
    /// brought forward.
    /// </summary>
    private const int SwRestore = 9;

    private readonly NoteStore _store;
    private readonly ForegroundTracker _tracker;
    /// <summary>
    /// Created only in RestoreWindows; stays null until then, so nothing follows desktops or polls
    /// the lock before that call.
    /// </summary>
    private DispatcherQueueTimer? _desktopTimer;
    /// <summary>
    /// Set on the first RefreshPills call so the overlay's RequestUpdate callback is assigned
    /// exactly once.
    /// </summary>
    private bool _pillsWired;
    /// <summary>
    /// Counts desktop-timer ticks; every third tick refreshes the pills, which at 700 ms is roughly
    /// every 2.1 s.
    /// </summary>
    private int _pillTick;
    /// <summary>
    /// The window currently showing its drop ring while another is dragged; UpdateDropTarget swaps
    /// it and TryDropOnTarget consumes it.
    /// </summary>
    private StackWindow? _stickHover;
    /// <summary>
    /// Last seen value of AppLock.Unlocked, so CheckUnlockChange can detect the unlocked-to-locked
    /// transition between ticks.
    /// </summary>
    private bool _wasUnlocked;

    /// <summary>
    /// Shared tail of the graph and board mutators: schedule a save, then announce the change.
    /// Callers pass refresh=false to batch several edits and call this once at the end.
    /// </summary>
    private void _refresh()
    {
        _store.RestartSaveTimer();
        NotesChanged?.Invoke();
    }

    /// <summary>
    /// Turns an id into the string key used in LinkLabels and LinkStyles and for ordering pairs in
    /// _pair; upper-casing means the same Guid always yields the same key text.
    /// </summary>
    private static string _key(Guid p) => p.ToString(StringTable.CachedString940()).ToUpperInvariant();

    /// Ids of the notes linked to p, live ones only.
    public List<Guid> GetLinkedNoteIds(Guid p)
    {
        // FindNoteById searches live notes only, so a trashed or unknown id returns an empty list.
        Note? a = FindNoteById(p);
        if (a == null) return [];
        // Stored Links are not pruned here; ids whose notes are gone are just filtered out of the
        // result.
        return a.Links.Where(Exists).ToList();
    }

    /// Link both ways. Returns whether anything changed; false if either end is gone.
    public bool AddLink(Guid p, Guid q, bool refresh = true)
    {
        // A note cannot link to itself.
        if (p == q) return false;
        Note? a = FindNoteById(p), b = FindNoteById(q);
        if (a == null || b == null) return false;
        bool changed = false;
        // Each side is repaired independently: if a already lists q but b lacks p, only b changes,
        // and the result is still true.
        if (!a.Links.Contains(q)) { a.Links.Add(q); a.Touch(); changed = true; }
        if (!b.Links.Contains(p)) { b.Links.Add(p); b.Touch(); changed = true; }
        // With refresh=false the edit stays unsaved until the caller refreshes, as AddArrow and
        // MoveArrowEnd do.
        if (changed && refresh) _refresh();
        return changed;
    }

    /// Links the pair and, when <paramref name="withArrow"/> is set, adds the
    /// arrow from p to q.
    public bool AddArrow(Guid p, Guid q, bool withArrow = true)
    {
        // Both ends must be live notes; the pattern binds a in the same test so it can receive the
        // arrow below.
        if (p == q || FindNoteById(p) is not { } a || FindNoteById(q) == null) return false;
        // AddLink's result is ignored because the pair may already be linked; the link is needed
        // either way before the arrow is added.
        AddLink(p, q, false);
        if (withArrow && !a.ArrowsTo.Contains(q)) { a.ArrowsTo.Add(q); a.Touch(); }
        // Refreshes even when the pair was already linked and the arrow already present, so the
        // method returns true whenever both notes exist.
        _refresh();
        return true;
    }

    /// Read-only: does p point at q.
    public bool HasArrow(Guid p, Guid q) => FindNoteById(p)?.ArrowsTo.Contains(q) ?? false;

    /// Set which way the arrows between p and q point: p's outgoing list
    /// loses the arrow, q's loses the opposite one, then each flag puts its
    /// arrow back.
    public void SetArrows(Guid p, Guid q, bool aIntoB, bool bIntoA)
    {
        // RemoveAll clears any duplicate entries before the optional Add, so afterwards each list
        // holds at most one arrow to the other note. Example: aIntoB true and bIntoA false leaves
        // only p→q. Links are not touched, and a missing note is skipped.
        if (FindNoteById(p) is { } a)
        {
            a.ArrowsTo.RemoveAll(id => id == q);
            if (aIntoB) a.ArrowsTo.Add(q);
            a.Touch();
        }
        if (FindNoteById(q) is { } b)
        {
            b.ArrowsTo.RemoveAll(id => id == p);
            if (bIntoA) b.ArrowsTo.Add(p);
            b.Touch();
        }
        // Refreshes unconditionally, even if both notes were missing.
        _refresh();
    }

    /// The canonical order for a pair, so the two notes' label maps always
    /// key the same way no matter who labels first.
    private static (Guid A, Guid B) _pair(Guid p, Guid q) =>
        string.CompareOrdinal(_key(p), _key(q)) <= 0 ? (p, q) : (q, p);

    /// The label on an edge, or the fallback text when it has none.
    public string GetLinkLabel(Guid a, Guid b)
    {
        (Guid first, Guid second) = _pair(a, b);
        // The label is read from the first note's map under the second note's key; a missing host
        // note or missing entry both give the fallback text.
        return FindNoteById(first)?.LinkLabels.GetValueOrDefault(_key(second)) ?? StringTable.CachedString117();
    }

    /// Set (or, with blank text, clear) the label of that edge. Stored on
    /// the note that sorts first, so the two directions of the relation
    /// can never hold two conflicting labels.
    public void SetLinkLabel(Guid a, Guid b, string text, bool refresh = true)
    {
        (Guid first, Guid second) = _pair(a, b);
        if (FindNoteById(first) is not { } host) return;
        // Text is trimmed, so whitespace-only input removes the entry rather than storing a blank
        // label.
        string t = text.Trim();
        if (t.Length == 0) host.LinkLabels.Remove(_key(second));
        else host.LinkLabels[_key(second)] = t;
        // The host is touched and the change announced even when the label was already the same.
        host.Touch();
        if (refresh) _refresh();
    }

    /// The drawn shape of that edge's connector, null when it has none.
    /// Stored on the note that sorts first, exactly like SetLinkLabel.
    public string? GetLinkStyle(Guid a, Guid b)
    {
        (Guid first, Guid second) = _pair(a, b);
        // Null both when the host note is gone and when the edge has no style.
        return FindNoteById(first)?.LinkStyles.GetValueOrDefault(_key(second));
    }

    /// <summary>
    /// Like SetLinkLabel, but the style string is stored exactly as given; only null removes it.
    /// </summary>
    public void SetLinkStyle(Guid a, Guid b, string? style, bool refresh = true)
    {
        (Guid first, Guid second) = _pair(a, b);
        if (FindNoteById(first) is not { } host) return;
        if (style == null) host.LinkStyles.Remove(_key(second));
        else host.LinkStyles[_key(second)] = style;
        host.Touch();
        if (refresh) _refresh();
    }

    /// Fold or expand what hangs off p.
    public void SetBranchCollapsed(Guid p, bool c)
    {
        // Returns early when the note is missing or already in that state, so no save or event is
        // raised for a no-op.
        if (FindNoteById(p) is not { } n || n.BranchCollapsed == c) return;
        n.BranchCollapsed = c; n.Touch(); _refresh();
    }

    /// Everything reachable from p by following outgoing arrows.
    public HashSet<Guid> GetArrowReachable(Guid p)
    {
        // Iterative depth-first walk: seen doubles as the result and as the cycle guard, so each
        // note is expanded once. Example: arrows p→a, a→b, b→p yield {a, b}, because p itself is
        // never added.
        HashSet<Guid> seen = [];
        Stack<Guid> stack = new([p]);
        while (stack.Count > 0)
        {
            // A popped id whose note is missing contributes nothing; ids of missing notes are also
            // never pushed.
            foreach (Guid id in FindNoteById(stack.Pop())?.ArrowsTo ?? [])
                if (id != p && FindNoteById(id) != null && seen.Add(id)) stack.Push(id);
        }
        return seen;
    }

    /// Move the far end of an edge: p–old becomes p–now, keeping the
    /// direction of its arrows, its label and its style.
    public bool MoveArrowEnd(Guid p, Guid old, Guid now)
    {
        // Rejects moving the end onto p itself, onto the same end, or onto a note that does not
        // exist.
        if (now == p || now == old || FindNoteById(now) == null) return false;
        // The edge must appear in p's own Links list; a link recorded only on old's side is not
        // enough.
        if (!GetLinkedNoteIds(p).Contains(old)) return false;
        // Every read of this edge, before anything is removed.
        bool pToOld = HasArrow(p, old), oldToP = HasArrow(old, p);
        string oldLabel = GetLinkLabel(p, old);
        string? oldStyle = GetLinkStyle(p, old);
        // Neither call refreshes; the single _refresh at the end announces the whole move.
        RemoveLink(p, old, false);
        AddLink(p, now, false);
        // Arrow direction is copied over: p→old becomes p→now, and old→p becomes now→p. RemoveAll
        // first avoids a duplicate if an arrow to or from now already existed.
        if (FindNoteById(p) is { } host)
        {
            host.ArrowsTo.RemoveAll(id => id == now);
            if (pToOld) host.ArrowsTo.Add(now);
        }
        if (FindNoteById(now) is { } far)
        {
            far.ArrowsTo.RemoveAll(id => id == p);
            if (oldToP) far.ArrowsTo.Add(p);
        }
        // SetLinkLabel stores the text under the new pair's canonical host, which may be a
        // different note from the one that held the old label.
        if (oldLabel.Length > 0) SetLinkLabel(p, now, oldLabel, false);
        if (oldStyle != null) SetLinkStyle(p, now, oldStyle, false);
        // One save and one NotesChanged for the whole move.
        _refresh();
        return true;
    }

    /// Sever the edge between two notes in both directions, wherever it exists.
    public bool RemoveLink(Guid p, Guid q, bool refresh = true)
    {
        // Each side is cleaned only if that note is live; the result is true if either side
        // removed anything.
        bool changed = false;
        if (FindNoteById(p) is { } a) changed |= _unlink(a, q);
        if (FindNoteById(q) is { } b) changed |= _unlink(b, p);
        if (changed && refresh) _refresh();
        return changed;
    }

    /// <summary>
    /// Removes every trace of other from one note: its link, its arrow, and the label and style
    /// keyed by other.
    /// </summary>
    private static bool _unlink(Note n, Guid other)
    {
        // The label and style live with the pair, not the set the edge was
        // written through, so they are cleared whichever of them was found.
        bool any = n.Links.RemoveAll(id => id == other) > 0;
        // The non-short-circuit | makes all removals run; with || a found link would skip the
        // arrow, label and style removals.
        any |= n.ArrowsTo.RemoveAll(id => id == other) > 0
            | n.LinkLabels.Remove(_key(other))
            | n.LinkStyles.Remove(_key(other));
        // Only a note that actually changed is touched.
        if (any) n.Touch();
        return any;
    }

    /// Strips a note's id out of every edge in the notes and the trash.
    public void RemoveConnectionsToNote(Guid p)
    {
        // Trashed notes are scanned too, so a note later restored from the trash does not point at
        // the removed id.
        bool any = false;
        foreach (Note n in _store.Notes.Concat(_store.Trash)) any |= _unlink(n, p);
        // Only schedules a save; callers such as DeleteBoard, PurgeNote and EmptyTrash raise
        // NotesChanged themselves.
        if (any) _store.RestartSaveTimer();
    }

    /// Boards that currently exist.
    public HashSet<Guid> GetBoardIds() =>
        _store.Notes.Where(n => n.IsBoard).Select(n => n.Id).ToHashSet();

    /// The board holding n, or null for the top level. A BoardID whose board
    /// was deleted resolves to null.
    public Guid? GetContainingBoard(Note n, HashSet<Guid>? boards = null)
    {
        // A note with no BoardID, or one naming itself, is at the top level.
        if (n.BoardID is not { } b || b == n.Id) return null;
        // The optional set lets loops such as DeleteBoard and GetBoardChain build the board list
        // once instead of per note.
        return (boards ?? GetBoardIds()).Contains(b) ? b : null;
    }

    /// The chain of boards down to boardId, outermost first. Empty for the top level.
    public List<Note> GetBoardChain(Guid? boardId)
    {
        // Walks outward from boardId and inserts each board at the front, so the list reads
        // outermost first. Example: C on B and B at the top level gives GetBoardChain(C) = [B, C].
        var boards = GetBoardIds();
        List<Note> chain = [];
        var seen = new HashSet<Guid>();  // a corrupt cycle must not spin
        Guid? cur = boardId;
        // Stops at null, at a repeated id, at a missing note or at a note that is not a board.
        while (cur is { } id && seen.Add(id) && FindNoteById(id) is { IsBoard: true } board)
        {
            chain.Insert(0, board);
            cur = GetContainingBoard(board, boards);
        }
        return chain;
    }

    /// True when putting q on board would place q inside itself.
    private bool _wouldCycle(Guid q, Guid? board)
    {
        // Climbs from the target board through its containers; meeting q means q would end up
        // inside itself. Example: moving B onto C, where C sits on B, climbs C then B and returns
        // true. Moving q onto q is caught on the first step.
        var boards = GetBoardIds();
        var seen = new HashSet<Guid>();
        Guid? cur = board;
        while (cur is { } id && seen.Add(id))
        {
            if (id == q) return true;
            // A missing board ends the climb as if it were the top level.
            cur = FindNoteById(id) is { } n ? GetContainingBoard(n, boards) : null;
        }
        return false;
    }

    /// A note's whole stack, or the note alone.
    private IEnumerable<Note> _stackOf(Note n) =>
        n.StackID is { } s ? _store.Notes.Where(o => o.StackID == s) : [n];

    /// Moves whole stacks onto board (null = top level), skipping any move
    /// that would put a board inside itself.
    public bool AssignBoard(IEnumerable<Guid> ids, Guid? board)
    {
        // The ids are copied first, so a lazy query that filters on BoardID is not re-evaluated
        // while this loop changes BoardID.
        bool changed = false;
        foreach (Guid id in ids.ToList())
        {
            // The cycle test uses the seed id; a seed that would land inside itself is skipped
            // together with its whole stack.
            if (_wouldCycle(id, board)) continue;
            if (FindNoteById(id) is not { } seed) continue;
            foreach (Note m in _stackOf(seed).ToList())
            {
                if (m.BoardID == board) continue;
                // Both board coordinates are reset to null when a note changes board.
                m.BoardID = board; m.BoardX = m.BoardY = null; m.Touch();
                changed = true;
            }
        }
        // Saves and announces only if at least one note moved.
        if (changed) _refresh();
        return changed;
    }

    /// Creates a board on <paramref name="board"/>, taking the project of the
    /// first of <paramref name="ids"/> that has one, and moves those notes onto it.
    public Note? CreateBoard(string? name, Guid? board, IEnumerable<Guid> ids)
    {
        // TrialExpired has already shown the user a toast when it returns true; no board is
        // created.
        if (TrialExpired()) return null;
        var list = ids.ToList();
        // The ids are materialised once because they are used twice: for the project lookup and
        // for AssignBoard.
        Note created = ApplyDefaults(new Note
        {
            BundleID = StringTable.CachedString117(),
            BoundTitle = StringTable.CachedString1754(),
            Anchorless = true,
            IsBoard = true,
            Title = name,
            BoardID = board,
            OffsetX = 0, OffsetY = 0,
            Project = list.Select(FindNoteById).FirstOrDefault(n => n?.Project != null)?.Project,
            Origin = StringTable.CachedString1385(),
        });
        // Set after ApplyDefaults so it overrides the default colour that call assigns.
        created.ColorHex = StringTable.CachedString429();
        _store.Notes.Add(created);
        // AssignBoard refreshes only if something moved; the _refresh below always runs, so a
        // board created with no ids is still saved and announced.
        AssignBoard(list, created.Id);
        _refresh();
        return created;
    }

    /// Stores board positions for whole stacks. With <paramref name="save"/>
    /// false the notes are not marked as edited.
    public void ApplyBoardPositions(IReadOnlyDictionary<Guid, Windows.Foundation.Point> rects,
                       bool refresh = true, bool save = true)
    {
        bool changed = false;
        // Each entry is keyed by one note id, and its whole stack receives the same point; unknown
        // ids are skipped.
        foreach (var (seed, at) in rects)
        {
            Note? n = FindNoteById(seed);
            if (n == null) continue;
            foreach (Note m in _stackOf(n))
            {
                // Notes already at the point are skipped so they are not marked as changed.
                if (m.BoardX == at.X && m.BoardY == at.Y) continue;
                m.BoardX = at.X; m.BoardY = at.Y;
                if (save) m.Touch();
                changed = true;
            }
        }
        if (!changed) return;
        // With refresh false the new positions are still scheduled for saving, but NotesChanged is
        // not raised.
        if (refresh) _refresh(); else _store.RestartSaveTimer();
    }

    public void RenameBoard(Guid id, string? title)
    {
        // Only boards can be renamed; the title may be null.
        if (FindNoteById(id) is not { IsBoard: true } n) return;
        n.Title = title; n.Touch(); _refresh();
    }

    /// Deletes a board, moving its contents up to the board that held it
    /// (or the top level) and leaving a tombstone for it.
    public void DeleteBoard(Guid id)
    {
        if (FindNoteById(id) is not { IsBoard: true } board) return;
        // The board set is built while the board still exists, so its contents resolve to it
        // below.
        var boards = GetBoardIds();
        // The parent is found before anything moves; it becomes the new home of the contents.
        Guid? parent = GetContainingBoard(board, boards);
        // Only notes directly on this board are collected; notes on nested boards stay where they
        // are and move up with their board.
        List<Guid> contents = _store.Notes
            .Where(n => GetContainingBoard(n, boards) == id)
            .Select(n => n.Id).ToList();
        // AssignBoard moves whole stacks and clears their board coordinates.
        AssignBoard(contents, parent);
        // The board is removed outright rather than moved to the trash.
        _store.Notes.Remove(board);
        // Any earlier tombstone for the id is dropped, so exactly one remains, stamped with the
        // current UTC time.
        _store.Tombstones.RemoveAll(t => t.Id == id);
        _store.Tombstones.Add(new Tombstone { Id = id, DeletedAt = DateTime.UtcNow });
        // Edges pointing at the deleted board are stripped from every note and from the trash.
        RemoveConnectionsToNote(id);
        _refresh();
    }

    public Note? CreateNoteOnBoard(Guid? board, string? project)
    {
        // CreateHomelessNote already checks the licence and raises NotesChanged; with a board
        // given, AssignBoard refreshes again.
        Note? note = CreateHomelessNote(project);
        if (note != null && board.HasValue) AssignBoard([note.Id], board);
        return note;
    }

    /// <summary>
    /// Raised after most changes to the set of notes or their windows; subscribers redraw lists.
    /// </summary>
    public event Action? NotesChanged;
    /// <summary>
    /// Carries the edited note and the card that made the edit; the card is null when the manager
    /// itself changed the note, as in nudges, URL fetches and reminders.
    /// </summary>
    public event Action<Note, NoteCard?>? NoteChanged;
    /// <summary>
    /// Raised when an expanded window closes after its own card edited the note.
    /// </summary>
    public event Action? EditedNoteClosed;
    public event Action? OpenSettingsRequested;
    public event Action? LicenseNeeded;

    /// <summary>
    /// Every tracked stack window. WindowOf returns the first one whose Notes contains the note,
    /// and removing a window from this list is how the manager stops managing it.
    /// </summary>
    private readonly List<StackWindow> _windows = [];
    /// <summary>
    /// The standalone windows opened by OpenExpanded; each removes itself on close, and
    /// RefreshPrivacy walks them.
    /// </summary>
    private readonly List<WindowEntry> _expanded = [];
    private readonly ChatPillOverlay _pills = new();

    /// <summary>
    /// Only subscribes to the tracker; no window exists or is shown until RestoreWindows runs.
    /// </summary>
    public NoteManager(NoteStore store, ForegroundTracker tracker)
    {
        _store = store;
        _tracker = tracker;
        _tracker.TargetChanged += OnTargetChanged;
        _tracker.TargetMoved += OnTargetMoved;
    }

    public IReadOnlyList<Note> Notes => _store.Notes;
    public IReadOnlyList<Note> Trash => _store.Trash;
    public NoteStore Store => _store;

    /// <summary>
    /// Static, so it applies to every instance; when set, the floating-layer and document-scope
    /// dialogs are skipped.
    /// </summary>
    public static bool SuppressPrompts { get; set; }

    /// <summary>
    /// Reads the lock state directly; no copy is kept here.
    /// </summary>
    public bool PrivateUnlocked => AppLock.Unlocked;

    /// Opens a window for every stack that has one, puts floating windows
    /// back on their desktops and starts the desktop watcher.
    public void RestoreWindows()
    {
        // Unstacked notes group under their own id. A group gets a window unless every note in it
        // is NoWindow, and notes in the group keep their order in the store.
        foreach (var group in _store.Notes.GroupBy(n => n.StackID ?? n.Id))
        {
            if (!group.All(n => n.NoWindow))
                Track(new StackWindow(group.ToList(), this));
        }
        // Only floating windows are clamped and shown here; anchored ones wait for the
        // OnTargetChanged call below.
        foreach (StackWindow w in _windows.Where(w => w.Anchor.Anchorless))
        {
            ClampToScreen(w);
            // A window not shown on all desktops is sent back to its recorded desktop, when one is
            // recorded.
            if (!w.Anchor.OnAllDesktops && DesktopIdentity.GetNoteDesktopId(w.Anchor) is { } desktop)
                DesktopIdentity.MoveWindowToDesktop(w.Hwnd, desktop);
        }
        // Shows the anchored windows that match whatever app is in front right now.
        OnTargetChanged();
        // Uses the dispatcher queue of the calling thread, so this must be called on the UI
        // thread.
        _desktopTimer = DispatcherQueue.GetForCurrentThread().CreateTimer();
        _desktopTimer.Interval = TimeSpan.FromMilliseconds(700);
        _desktopTimer.Tick += OnDesktopTick;
        _desktopTimer.Start();
    }

    /// Floating notes shown on all desktops follow the user to the current one.
    private void FollowCurrentDesktop()
    {
        // The current desktop id is looked up lazily, at most once per tick, and only when a
        // window needs moving.
        Guid? current = null;
        foreach (StackWindow w in _windows)
        {
            // Only shown, all-desktop floating windows known to be on another desktop are moved.
            if (w.Anchor.Anchorless && w.Anchor.OnAllDesktops && w.IsShown
                && !DesktopIdentity.IsOnCurrentDesktop(w.Hwnd))
            {
                current ??= DesktopIdentity.GetCurrentDesktopId();
                // If the current desktop cannot be determined, this tick gives up; the next tick
                // tries again.
                if (!current.HasValue) return;
                DesktopIdentity.MoveWindowToDesktop(w.Hwnd, current.Value);
            }
        }
    }

    /// Opens the note in a large standalone window centred on the primary display.
    public void OpenExpanded(Note note)
    {
        // Expanded windows are plain Windows tracked in _expanded, not StackWindows in _windows.
        var window = new Window { Title = WindowTitleFor(note) };
        window.AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, StringTable.CachedString318()));
        var view = new NoteCard(note, this, true);
        window.Content = view;
        nint hwnd = WindowNative.GetWindowHandle(window);
        var entry = new WindowEntry(window, view, hwnd);
        _expanded.Add(entry);
        CaptureProtection.SetCaptureExcluded(hwnd, note.IsPrivate);
        // The preference sizes are kept in device-independent units and converted with this
        // window's DPI scale. Example: 800 at scale 1.5 gives 1200 px.
        double scale = WindowInterop.GetDpiScale(hwnd);
        RectInt32 area = DisplayArea.Primary.WorkArea;
        int width = (int)(Prefs.Current.ExpandWidth * scale);
        int height = (int)(Prefs.Current.ExpandHeight * scale);
        // Centred in the primary work area: X = area.X + (area.Width − width) / 2, and likewise
        // for Y.
        window.AppWindow.MoveAndResize(new RectInt32(
            area.X + (area.Width - width) / 2, area.Y + (area.Height - height) / 2, width, height));
        // Captured by the handler below; set once this window's own card has edited the note.
        bool edited = false;

        // Ignores other notes. An edit from this card only sets edited, while an edit from
        // anywhere else reloads the card, so the card is never reloaded over its own typing. Title
        // and privacy are refreshed in both cases.
        void OnChanged(Note changed, NoteCard? source)
        {
            if (changed != note) return;
            if (source == view) edited = true;
            if (source != view) view.LoadNote();
            RefreshExpanded(entry);
        }

        // Subscribed to the manager's own event and removed on close, so a closed window no longer
        // receives changes.
        NoteChanged += OnChanged;
        window.Closed += (_, _) =>
        {
            _expanded.Remove(entry);
            NoteChanged -= OnChanged;
            if (edited) EditedNoteClosed?.Invoke();
            // The final size is converted back with the scale captured at open. Example: 1200 px /
            // 1.5 = 800, which becomes the size of the next expanded window.
            SizeInt32 size = window.AppWindow.Size;
            Prefs.Current.ExpandWidth = Math.Round(size.Width / scale);
            Prefs.Current.ExpandHeight = Math.Round(size.Height / scale);
            Prefs.Current.Save();
        };
        window.Activate();
        // Activate alone may not bring the window in front of the current app, so it is also
        // forced to the foreground.
        WindowInterop.ForceForeground(hwnd);
    }

    /// <summary>
    /// A note that AppLock reports as locked shows a localised placeholder as its title instead of
    /// its own title.
    /// </summary>
    private static string WindowTitleFor(Note note) =>
        AppLock.IsNoteLocked(note) ? Loc.Localize(StringTable.CachedString313()) : note.DisplayTitle;

    private static void RefreshExpanded(WindowEntry entry)
    {
        // Updates the privacy cover, sets the title only when it differs, and makes capture
        // exclusion follow the note's IsPrivate flag.
        entry.View.UpdatePrivacyCover();
        string title = WindowTitleFor(entry.View.Note);
        if (entry.Window.Title != title) entry.Window.Title = title;
        CaptureProtection.SetCaptureExcluded(entry.Hwnd, entry.View.Note.IsPrivate);
    }

    /// Brings a floating or resticking window back to the middle of the
    /// primary display; an anchored one goes to its app instead.
    public void RestickNote(Note note)
    {
        StackWindow? w = WindowOf(note);
        if (w == null) return;
        // An anchored window that is not being resticked goes through Open, which brings up its
        // app instead of recentring.
        if (!w.Anchor.Anchorless && !w.Resticking)
        {
            Open(note);
            return;
        }
        RectInt32 area = DisplayArea.Primary.WorkArea;
        double scale = SystemScale;
        // Centre of the primary work area converted to device-independent units, minus half the
        // note size. Example: a 1920 px wide area at scale 1.5 and a 340 wide note gives 960 / 1.5
        // − 170 = 470.
        w.Anchor.OffsetX = Math.Round((area.X + area.Width / 2) / scale - w.Anchor.Width / 2);
        w.Anchor.OffsetY = Math.Round((area.Y + area.Height / 2) / scale - w.Anchor.Height / 2);
        // ClampToScreen places the window at the new offset and shows it.
        ClampToScreen(w);
        w.ReapplyZOrder();
        _store.RestartSaveTimer();
    }

    /// Shows the note on all virtual desktops, or pins it to the one its window is on.
    public void SetOnAllDesktops(Note note, bool allDesktops)
    {
        // The window is looked up first so its current desktop can be recorded when pinning.
        StackWindow? w = WindowOf(note);
        note.OnAllDesktops = allDesktops;
        // Showing on all desktops clears the stored desktop id; pinning a note that has no window
        // also stores null. No window is moved here; all-desktop windows are moved by the timer.
        DesktopIdentity.SetNoteDesktopId(note, !allDesktops && w != null ? DesktopIdentity.GetDesktopId(w.Hwnd) : null);
        note.Touch();
        _store.RestartSaveTimer();
    }

    /// <summary>
    /// Anchoring needs a non-floating, non-homeless note, an on-screen target and the same
    /// executable, compared without regard to case.
    /// </summary>
    private static bool IsAnchoredTo(Note note, ForegroundTarget? target)
    {
        if (note.Anchorless || note.Homeless || target == null || !target.OnScreen
            || !string.Equals(note.BundleID, target.Exe, StringComparison.OrdinalIgnoreCase))
            return false;
        // An app-scoped note matches any window of its app.
        if (note.AppScoped) return true;
        // The URL decides when it can; otherwise the title comparison decides.
        return MatchesBrowserUrl(note, target) ?? MatchesTitle(note.BoundTitle, target);
    }

    /// Null when the URL can't decide (not a page-scoped browser note, or
    /// either URL is unreadable); the title is compared instead.
    internal static bool? MatchesBrowserUrl(Note note, ForegroundTarget target)
    {
        // Decides only for a browser note on a browser target whose UrlScope equals the constant
        // tested here, and only if both URLs canonicalise; the canonical forms are then compared.
        if (note.IsBrowser && target.IsBrowser && note.UrlScope == StringTable.CachedString862()
            && BrowserUrlReader.CanonicalizeUrl(note.Url) is { } mine
            && BrowserUrlReader.CanonicalizeUrl(target.Url) is { } theirs)
            return mine == theirs;
        return null;
    }

    /// <summary>
    /// Tries exact matches against the target's title key and raw title first, then a normalised
    /// key: through TitleMatcher for browsers, or through ExecutableTitles.KeyFor, keyed by the
    /// executable, for other apps. A null title is replaced by a fallback string before
    /// normalising.
    /// </summary>
    internal static bool MatchesTitle(string? title, ForegroundTarget target) =>
        title == target.TitleKey || title == target.Title
        || (target.IsBrowser && TitleMatcher.NormalizeTitle(title ?? StringTable.CachedString117()) == target.TitleKey)
        || (!target.IsBrowser && ExecutableTitles.KeyFor(target.Exe, title) == target.TitleKey);

    /// <summary>
    /// Runs on every foreground change and after restores, imports, syncs and attachments, so it is
    /// the one place that decides which anchored windows are visible.
    /// </summary>
    private void OnTargetChanged()
    {
        ForegroundTarget? target = _tracker.Current;
        foreach (StackWindow w in _windows)
        {
            // A window being resticked gets its hint updated for the new target; floating windows
            // are left alone.
            if (w.Resticking)
            {
                ShowTargetHint(w);
            }
            else if (!w.Anchor.Anchorless)
            {
                if (IsAnchoredTo(w.Anchor, target))
                {
                    // A window the user is dragging is not repositioned, so it does not jump away
                    // from the cursor.
                    if (!w.UserDragging) PlaceOnTarget(w, target!);
                    bool wasShown = w.IsShown;
                    w.ShowInactive();
                    // Shown without activation so focus stays on the app; nudges fire only when
                    // the window goes from hidden to shown.
                    if (!wasShown) ApplyNudges(w);
                }
                else
                {
                    w.Hide();
                }
            }
        }
        // Pills are refreshed once, after every window has been updated.
        RefreshPills();
    }

    public void RefreshPills()
    {
        if (!_pillsWired)
        {
            _pills.RequestUpdate = RefreshPills;
            _pillsWired = true;
        }
        // Passes the current target's handle, or zero when there is none.
        _pills.UpdatePills(_windows, _tracker.Current?.Hwnd ?? IntPtr.Zero, Prefs.Current.ShowNotePills);
    }

    private void OnTargetMoved()
    {
        ForegroundTarget? target = _tracker.Current;
        // Without a target nothing moves.
        if (target == null) return;
        foreach (StackWindow w in _windows)
        {
            // Only shown, anchored windows follow the app; those being resticked or dragged are
            // left where they are.
            if (w.IsShown && !w.Resticking && !w.UserDragging && IsAnchoredTo(w.Anchor, target))
                PlaceOnTarget(w, target);
        }
    }

    private static void PlaceOnTarget(StackWindow w, ForegroundTarget target)
    {
        // The stored offset is in device-independent units relative to the target's top-left
        // corner and is scaled by the target's DPI. Example: offset (200, 56) at scale 1.25 on a
        // target at (100, 100) gives (350, 170).
        var rect = WindowInterop.GetWindowBounds(target.Hwnd);
        double scale = WindowInterop.GetDpiScale(target.Hwnd);
        w.PlaceWindow(rect.Left + (int)Math.Round(w.Anchor.OffsetX * scale),
                      rect.Top + (int)Math.Round(w.Anchor.OffsetY * scale), scale);
    }

    private static double SystemScale
    {
        get
        {
            uint dpi = WindowInterop.GetSystemDpi();
            // A DPI of zero is treated as 96, which gives scale 1. Example: 144 DPI gives 1.5.
            return dpi != 0 ? dpi / 96.0 : 1.0;
        }
    }

    /// Keeps a floating window's grip on the virtual screen, then shows it there.
    private static void ClampToScreen(StackWindow w)
    {
        // The virtual-screen bounds are converted to device-independent units so they compare
        // directly with the stored offsets.
        double scale = SystemScale;
        double left = WindowInterop.GetSystemMetrics(SmXVirtualScreen) / scale;
        double top = WindowInterop.GetSystemMetrics(SmYVirtualScreen) / scale;
        double width = WindowInterop.GetSystemMetrics(SmCxVirtualScreen) / scale;
        double height = WindowInterop.GetSystemMetrics(SmCyVirtualScreen) / scale;
        // Keeps the top-left corner at least 60 units inside the virtual screen's right and bottom
        // edges. Example: left 0 and width 1920 allow 0 to 1860, so an offset of 2000 becomes
        // 1860. Math.Max keeps the range valid if the screen were narrower than 60.
        w.Anchor.OffsetX = Math.Clamp(w.Anchor.OffsetX, left, Math.Max(left, left + width - 60));
        w.Anchor.OffsetY = Math.Clamp(w.Anchor.OffsetY, top, Math.Max(top, top + height - 60));
        // Converted back with the system scale, not the scale of the monitor the window lands on.
        w.PlaceWindow((int)Math.Round(w.Anchor.OffsetX * scale), (int)Math.Round(w.Anchor.OffsetY * scale), scale);
        // Every clamp also shows the window, which is why callers use this to reveal floating
        // windows.
        w.ShowInactive();
    }

    private void ApplyNudges(StackWindow w)
    {
        // Each nudged note has its flag cleared, so it nudges once.
        foreach (Note n in w.Notes.Where(n => n.NudgeOnOpen))
        {
            n.NudgeOnOpen = false;
            n.Touch();
            // The flash runs on the window's card for each nudged note, whichever card is active.
            w.View.FlashFillColor();
            _store.RestartSaveTimer();
            NoteChanged?.Invoke(n, null);
        }
    }

    /// <summary>
    /// Subscribes to the window's move and close requests; the manager then handles saving its
    /// position and trashing its card.
    /// </summary>
    private void Track(StackWindow w)
    {
        _windows.Add(w);
        w.UserMoved += OnUserMoved;
        w.CloseRequested += OnCloseRequested;
    }

    /// <summary>
    /// First window whose Notes contains the note, or null for homeless, NoWindow or trashed notes.
    /// </summary>
    private StackWindow? WindowOf(Note note) => _windows.FirstOrDefault(w => w.Notes.Contains(note));

    private void OnUserMoved(StackWindow w)
    {
        var rect = w.WindowRect;
        // Floating or resticked windows store an absolute offset in device-independent units and
        // record their desktop unless shown on all desktops.
        if (w.Anchor.Anchorless || w.Resticking)
        {
            double scale = SystemScale;
            w.Anchor.OffsetX = Math.Round(rect.Left / scale);
            w.Anchor.OffsetY = Math.Round(rect.Top / scale);
            if (!w.Anchor.OnAllDesktops)
                DesktopIdentity.SetNoteDesktopId(w.Anchor, DesktopIdentity.GetDesktopId(w.Hwnd));
        }
        else
        {
            ForegroundTarget? target = _tracker.Current;
            // An anchored window moved while its app is not the current target is not recorded:
            // this returns before the touch and the save.
            if (!IsAnchoredTo(w.Anchor, target)) return;
            var targetRect = WindowInterop.GetWindowBounds(target!.Hwnd);
            double scale = WindowInterop.GetDpiScale(target.Hwnd);
            // Offset relative to the target in the target's units. Example: window at 1300 px,
            // target at 1000 px and scale 1.5 give 200.
            w.Anchor.OffsetX = Math.Round((rect.Left - targetRect.Left) / scale);
            w.Anchor.OffsetY = Math.Round((rect.Top - targetRect.Top) / scale);
        }
        w.Anchor.Touch();
        _store.RestartSaveTimer();
    }

    private static Note ApplyDefaults(Note note)
    {
        // Fills colour, text colour and opacity from the preferences and returns the same note, so
        // it can wrap an object initialiser.
        note.ColorHex = ColorPalette.Current.Resolve(Prefs.Current.DefaultColor);
        note.TextColorHex = Prefs.Current.DefaultTextColor;
        note.Opacity = Prefs.Current.DefaultOpacity;
        return note;
    }

    public StackWindow AddWindowForNote(Note note, bool activate)
    {
        // The note joins the store before the window is built, so later WindowOf and FindNoteById
        // calls find it.
        _store.Notes.Add(note);
        var w = new StackWindow([note], this);
        Track(w);
        _store.RestartSaveTimer();
        // A floating note is clamped, which also shows it. An anchored one is placed only if it
        // matches the current target, and is shown only through activate or the next target
        // change.
        if (note.Anchorless) ClampToScreen(w);
        else if (IsAnchoredTo(note, _tracker.Current)) PlaceOnTarget(w, _tracker.Current!);
        if (activate) w.ShowAndActivate();
        // NotesChanged is raised directly because the save timer was already restarted above.
        NotesChanged?.Invoke();
        return w;
    }

    /// True (after telling the user why) when the licence doesn't allow new notes.
    private bool TrialExpired()
    {
        // When the licence is usable, creation may go on and no toast is shown.
        if (Licensing.IsUsable) return false;
        // A lapsed standing gets a toast whose action runs the clock check in CheckLicenseNeeded;
        // every other unusable state gets a toast that raises LicenseNeeded directly.
        if (Licensing.CheckInStanding.Kind == Licensing.StandingKind.Lapsed)
        {
            ToastPopup.Show(Loc.Localize(StringTable.CachedString1867()), Loc.Localize(StringTable.CachedString149()), CheckLicenseNeeded, 10);
            return true;
        }
        ToastPopup.Show(Loc.Localize(StringTable.CachedString1868()), Loc.Localize(StringTable.CachedString146()), RaiseLicenseNeeded, 8);
        return true;
    }

    public void RefreshAllViews()
    {
        // Re-evaluates only whether each card can be edited; NotifyChanged below redraws the whole
        // view.
        foreach (StackWindow w in _windows) w.View.UpdateEditability();
        NotesChanged?.Invoke();
    }

    /// Redraws every note window after notes were edited in place (the board's bulk recolour).
    public void NotifyChanged()
    {
        // Used when notes were changed in place elsewhere, so each window reloads its content.
        foreach (StackWindow w in _windows) w.RefreshView();
        NotesChanged?.Invoke();
    }

    /// A new note anchored to the frontmost app, or a floating one when there is none.
    public void CreateNoteAtTarget()
    {
        if (TrialExpired()) return;
        // A fresh sample is preferred, falling back to the tracker's last known target.
        ForegroundTarget? target = _tracker.Sample() ?? _tracker.Current;
        // With no usable target the user gets a floating note instead, possibly after a dialog,
        // run without awaiting.
        if (target == null || !target.OnScreen)
        {
            _ = PromptFloatingNoteAsync();
            return;
        }
        var rect = WindowInterop.GetWindowBounds(target.Hwnd);
        double scale = WindowInterop.GetDpiScale(target.Hwnd);
        // Target width in device-independent units. The note starts near the right edge: width −
        // 340 − 28, but at least 16. Example: 1500 px at 1.5 gives 1000, so OffsetX = 632.
        double width = (rect.Right - rect.Left) / scale;
        // Browser notes start 96 units down and others 56.
        Note note = ApplyDefaults(new Note
        {
            BundleID = target.Exe,
            BoundTitle = target.TitleKey,
            IsBrowser = target.IsBrowser,
            Width = 340, Height = 230,
            OffsetX = Math.Max(16, Math.Round(width - 340 - 28)),
            OffsetY = target.IsBrowser ? 96 : 56,
        });
        // A non-browser note is made app-scoped up front when the scope preference holds this
        // particular value.
        if (Prefs.Current.DocumentScope == StringTable.CachedString325() && !target.IsBrowser)
            note.AppScoped = true;
        // One particular executable gets its install folder looked up from the window; any other
        // app resolves a shortcut path from the window title.
        if (!target.IsBrowser)
            note.DocumentPath = string.Equals(target.Exe, StringTable.CachedString889(), StringComparison.OrdinalIgnoreCase)
                ? AppLocator.FindInstallFolderForWindow(target.Hwnd, target.Title)
                : AppLocator.ResolveShortcutPath(target.Title);
        // The window is created and activated before the URL fetch or the scope dialog, so the
        // note appears at once.
        StackWindow w = AddWindowForNote(note, true);
        if (target.IsBrowser)
        {
            // Browser notes fetch their URL in the background and never see the scope dialog.
            _ = AttachUrlAsync(note, w, target);
            return;
        }
        // The dialog appears only when the scope preference holds the same value
        // PromptFloatingNoteAsync treats as asking, only for listed document apps, and only when
        // prompts are not suppressed.
        if (Prefs.Current.DocumentScope == StringTable.CachedString1110() && DocumentApps.Contains(target.Exe) && !SuppressPrompts)
            _ = PromptScopeAsync(note, target);
    }

    private async Task PromptScopeAsync(Note note, ForegroundTarget target)
    {
        string app = AppNames.Friendly(target.Exe);
        var answer = await DialogPrompts.ChoicePrompt(
            Loc.Localize(StringTable.CachedString2049()),
            Loc.Localize(StringTable.CachedString2050(), app),
            new[] { Loc.Localize(StringTable.CachedString2051()), Loc.Localize(StringTable.CachedString2052(), app) },
            true);
        // A dismissed dialog leaves the note unchanged.
        if (answer is not { } choice) return;
        // Choosing the second option makes the note's whole stack app-scoped; the first leaves
        // AppScoped as it is.
        if (choice.Item1 == 1) SetAppScoped(note, true);
        // The remember flag stores the matching value in the preferences, so later notes skip the
        // dialog.
        if (choice.Item2)
        {
            Prefs.Current.DocumentScope = choice.Item1 == 1 ? StringTable.CachedString325() : StringTable.CachedString1294();
            Prefs.Current.Save();
        }
    }

    private async Task AttachUrlAsync(Note note, StackWindow w, ForegroundTarget target)
    {
        // A URL already known from the tracker is used; otherwise the address bar is read, which
        // may take time.
        note.Url = target.Url ?? await BrowserUrlReader.ReadAddressBarAsync(target.Hwnd, target.Exe);
        // If no URL could be read, the note keeps a null URL and nothing is saved or announced.
        if (note.Url == null) return;
        _store.RestartSaveTimer();
        w.View.LoadNote();
        NoteChanged?.Invoke(note, null);
    }

    public StackWindow? FindWindowForNote(Note note) => WindowOf(note);

    public Note? CreateNoteAt(int x, int y)
    {
        if (TrialExpired()) return null;
        double scale = SystemScale;
        // The note is centred on the given physical point: half of 340 is 170 and half of 230 is
        // 115. Example: x = 1500 at scale 1.5 gives OffsetX 830. The window is not activated.
        Note note = ApplyDefaults(new Note
        {
            Anchorless = true,
            FloatOnTop = true,
            Width = 340, Height = 230,
            OffsetX = Math.Round(x / scale) - 170,
            OffsetY = Math.Round(y / scale) - 115,
            Text = Loc.Localize(StringTable.CachedString1869()),
        });
        AddWindowForNote(note, false);
        return note;
    }

    /// <summary>
    /// Unlike TrashNote, this shows no undo toast.
    /// </summary>
    public void CloseNoteWindow(Note note)
    {
        StackWindow? w = WindowOf(note);
        // When RemoveNote returns false, the window is dropped from the list and closed.
        if (w != null && !w.RemoveNote(note))
        {
            _windows.Remove(w);
            w.CloseWindow();
        }
        // Only a live note is moved to the trash.
        if (_store.Notes.Contains(note)) _store.MoveToTrash(note);
        NotesChanged?.Invoke();
    }

    private async Task PromptFloatingNoteAsync()
    {
        // With prompts suppressed, the note goes on top without asking.
        if (SuppressPrompts)
        {
            CreateNoteAtCursor(true, StringTable.CachedString117());
            return;
        }
        // The layer preference decides directly unless it holds the value that means asking the
        // user.
        bool onTop = Prefs.Current.DesktopLayer == StringTable.CachedString1299();
        if (Prefs.Current.DesktopLayer == StringTable.CachedString1110())
        {
            var answer = await DialogPrompts.ChoicePrompt(
                Loc.Localize(StringTable.CachedString2053()),
                Loc.Localize(StringTable.CachedString2054()),
                new[] { Loc.Localize(StringTable.CachedString1297()), Loc.Localize(StringTable.CachedString1054()) },
                true);
            // Dismissing the dialog cancels the note. Choosing the second option puts it on top,
            // and the remember flag saves that choice as the preference.
            if (answer is not { } choice) return;
            onTop = choice.Item1 == 1;
            if (choice.Item2)
            {
                Prefs.Current.DesktopLayer = onTop ? StringTable.CachedString1299() : StringTable.CachedString1298();
                Prefs.Current.Save();
            }
        }
        CreateNoteAtCursor(onTop, StringTable.CachedString117());
    }

    /// <summary>
    /// A floating, on-top note at the cursor with the fallback text.
    /// </summary>
    public void CreateDefaultNote() => CreateNoteAtCursor(true, StringTable.CachedString117());

    /// A floating note holding the text recognised in a screen selection.
    public async Task CreateNoteFromScreenTextAsync()
    {
        if (TrialExpired()) return;
        // Waits for the user's screen selection and its recognised text; blank results show a
        // toast and create no note.
        string text = await ScreenCapture.RecognizeSelection();
        if (string.IsNullOrWhiteSpace(text))
        {
            ToastPopup.Show(Loc.Localize(StringTable.CachedString1902()), null, null, 3);
            return;
        }
        CreateNoteAtCursor(true, text.Trim());
    }

    public void CreateNoteAtCursor(bool onTop, string text = "")
    {
        if (TrialExpired()) return;
        WindowInterop.GetCursorPos(out WindowInterop.ScreenPoint cursor);
        double scale = SystemScale;
        // Cursor in physical pixels, converted. Each floating window already open shifts the new
        // one by 24 units, wrapping every 6, so 7 floating windows give 24. The −240 places the
        // 230-tall note just above the cursor.
        int cascade = 24 * (_windows.Count(w => w.Anchor.Anchorless) % 6);
        AddWindowForNote(ApplyDefaults(new Note
        {
            Anchorless = true,
            FloatOnTop = onTop,
            Width = 340, Height = 230,
            OffsetX = Math.Round(cursor.X / scale) - 170 + cascade,
            OffsetY = Math.Round(cursor.Y / scale) - 240 + cascade,
            Text = text,
        }), true);
    }

    /// <summary>
    /// A homeless note gets no window; it lives in the store and opens through OpenExpanded.
    /// </summary>
    public Note? CreateHomelessNote(string? project = null)
    {
        if (TrialExpired()) return null;
        Note note = ApplyDefaults(new Note
        {
            Homeless = true,
            Origin = StringTable.CachedString1385(),
            Project = project,
            Width = 340, Height = 230,
        });
        _store.Notes.Add(note);
        _store.RestartSaveTimer();
        NotesChanged?.Invoke();
        return note;
    }

    public void AddCardOrCreateNote()
    {
        // If a note of the frontmost app is visible, a card is added to that window's active
        // card's stack; otherwise a new note is anchored to the app.
        StackWindow? w = _windows.FirstOrDefault(IsVisibleOnTarget);
        if (w == null)
        {
            CreateNoteAtTarget();
            return;
        }
        AddCard(w.Active);
    }

    public void CreateWelcomeNote()
    {
        // The welcome note skips the licence check and the default colours, and is added without
        // activation.
        var note = new Note
        {
            Anchorless = true,
            FloatOnTop = true,
            Width = 330, Height = 290,
            OffsetX = 120, OffsetY = 120,
            Title = Loc.Localize(StringTable.CachedString1571()),
            Text = Loc.Localize(StringTable.CachedString1870()) + StringTable.CachedString602()
                 + Loc.Localize(StringTable.CachedString1871()) + StringTable.CachedString602()
                 + Loc.Localize(StringTable.CachedString1872()),
        };
        AddWindowForNote(note, false);
    }

    public void ApplyChange(Note note, NoteCard? source)
    {
        _store.RestartSaveTimer();
        StackWindow? w = WindowOf(note);
        // The card that made the edit is not reloaded, so its own typing is kept; the window
        // reloads only when it is showing this note.
        if (w != null && w.View != source && w.View.Note == note) w.View.LoadNote();
        // Topmost state depends on the stack's anchor, so it is recalculated only when the anchor
        // changed.
        if (w != null && w.Anchor == note) w.UpdateTopmost();
        w?.UpdateNativePrivacy();
        NoteChanged?.Invoke(note, source);
    }

    /// Moves the note to the trash, offering an undo.
    public void TrashNote(Note note)
    {
        StackWindow? w = WindowOf(note);
        if (w != null && !w.RemoveNote(note))
        {
            _windows.Remove(w);
            w.CloseWindow();
        }
        _store.MoveToTrash(note);
        NotesChanged?.Invoke();
        // The toast's action restores this same note object.
        ToastPopup.Show(Loc.Localize(StringTable.CachedString1873()), Loc.Localize(StringTable.CachedString372()),
            () => RestoreFromTrash(note), 6);
    }

    public void DeleteNotesWithUndo(List<Note> notes)
    {
        // An empty list does nothing and shows no toast.
        if (notes.Count == 0) return;
        // A single note uses TrashNote, so it gets the singular message.
        if (notes.Count == 1)
        {
            TrashNote(notes[0]);
            return;
        }
        // Each note leaves its window separately; a window that loses its last card is closed.
        foreach (Note n in notes)
        {
            StackWindow? w = WindowOf(n);
            if (w != null && !w.RemoveNote(n))
            {
                _windows.Remove(w);
                w.CloseWindow();
            }
            _store.MoveToTrash(n);
        }
        NotesChanged?.Invoke();
        // One toast for the whole batch with a plural count; its undo restores every note in list
        // order.
        ToastPopup.Show(Loc.Plural(StringTable.CachedString1874(), notes.Count), Loc.Localize(StringTable.CachedString372()),
            () => { foreach (Note n in notes) RestoreFromTrash(n); }, 6);
    }

    public void RestoreFromTrash(Note note)
    {
        bool wasPrivate = note.IsPrivate;
        // A note no longer in the trash is ignored, so a second undo does nothing.
        if (!_store.Trash.Remove(note)) return;
        note.IsPrivate = wasPrivate;
        // Any tombstone for this id is dropped so the note is no longer recorded as deleted.
        _store.Tombstones.RemoveAll(t => t.Id == note.Id);
        // The stack id is cleared, so the note comes back as its own one-card window even if its
        // old stack still exists.
        note.StackID = null;
        note.Touch();
        _store.Notes.Add(note);
        _store.RestartSaveTimer();
        // NoWindow notes return to the store only; others get a window, and OnTargetChanged shows
        // it if its app is in front.
        if (!note.NoWindow)
        {
            var w = new StackWindow([note], this);
            Track(w);
            if (note.Anchorless) ClampToScreen(w);
            OnTargetChanged();
        }
        NotesChanged?.Invoke();
    }

    public void PurgeNote(Note note)
    {
        // The note leaves the trash, and every edge to it is stripped from the live notes and the
        // rest of the trash.
        _store.Trash.Remove(note);
        RemoveConnectionsToNote(note.Id);
        _store.RestartSaveTimer();
        NotesChanged?.Invoke();
    }

    public void EmptyTrash()
    {
        // The ids are captured before clearing, because RemoveConnectionsToNote needs them after
        // the trash is empty.
        List<Guid> ids = _store.Trash.Select(n => n.Id).ToList();
        _store.Trash.Clear();
        foreach (Guid id in ids) RemoveConnectionsToNote(id);
        _store.RestartSaveTimer();
        NotesChanged?.Invoke();
    }

    /// Collapses the note's window.
    public void Collapse(Note note)
    {
        // Schedules a save even when the note has no window.
        WindowOf(note)?.Collapse();
        _store.RestartSaveTimer();
    }

    /// Opens the note, and for an anchored one brings up or starts the app,
    /// document or page it belongs to.
    public void Open(Note note)
    {
        StackWindow? w = WindowOf(note);
        if (w == null)
        {
            // Without a window, only a homeless note that is not a board opens, in an expanded
            // window.
            if (note.Homeless && !note.IsBoard) OpenExpanded(note);
            return;
        }
        int index = w.Notes.IndexOf(note);
        // Selects the card first, so the window opens on the requested note.
        if (index >= 0 && w.Active != note) w.SelectNote(index);
        w.Expand();
        // Floating and resticked windows are simply shown and activated on screen.
        if (w.Anchor.Anchorless || w.Resticking)
        {
            ClampToScreen(w);
            w.ShowAndActivate();
            return;
        }
        // Looks for the app's window with the note's title, and for any window of the same app.
        var (exact, sameApp) = FindAppWindows(w.Anchor);
        Logger.WriteLine(StringTable.CachedString1875() + w.Anchor.BundleID
            + StringTable.CachedString1876() + (exact != IntPtr.Zero)
            + StringTable.CachedString1877() + (sameApp != IntPtr.Zero));
        // A window of the same app that lacks the title is used here only for app-scoped notes;
        // other notes try the launch steps below first.
        nint handle = exact != IntPtr.Zero ? exact : w.Anchor.AppScoped ? sameApp : IntPtr.Zero;
        if (handle != IntPtr.Zero)
        {
            FocusWindow(handle);
            return;
        }
        // A browser note with a web URL reopens the page through the shell.
        if (w.Anchor.IsBrowser && PathValidator.IsWebUrl(w.Anchor.Url))
        {
            Process.Start(new ProcessStartInfo(w.Anchor.Url) { UseShellExecute = true });
            return;
        }
        // A stored document path that still exists on disk wins; otherwise a shortcut path is
        // resolved from the bound title.
        string? document = w.Anchor.DocumentPath;
        string? path = document != null && (File.Exists(document) || Directory.Exists(document))
            ? document
            : AppLocator.ResolveShortcutPath(w.Anchor.BoundTitle);
        // A path that the validator will not launch is logged by its extension only and dropped.
        if (path != null && !PathValidator.IsLaunchablePath(path))
        {
            Logger.WriteLine(StringTable.CachedString1878() + Path.GetExtension(path));
            path = null;
        }
        Logger.WriteLine(StringTable.CachedString1879() + (path == null ? StringTable.CachedString324() : StringTable.CachedString1857()));
        if (path != null)
        {
            // A newly resolved path is remembered on the anchor, so the next open can use it
            // directly.
            if (w.Anchor.DocumentPath != path)
            {
                w.Anchor.DocumentPath = path;
                _store.RestartSaveTimer();
            }
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            return;
        }
        // With nothing to launch, any open window of the app is brought forward, with a toast
        // naming the shortened title.
        if (sameApp != IntPtr.Zero)
        {
            FocusWindow(sameApp);
            ToastPopup.Show(Loc.Localize(StringTable.CachedString1880(), ShortTitle(w.Anchor.BoundTitle)), null, null, 6);
            return;
        }
        // Two special cases compare the bundle and title against fixed strings and start a fixed
        // target through the shell.
        if (string.Equals(w.Anchor.BundleID, StringTable.CachedString1712(), StringComparison.OrdinalIgnoreCase)
            && w.Anchor.BoundTitle == StringTable.CachedString136())
        {
            Process.Start(new ProcessStartInfo(StringTable.CachedString1881()) { UseShellExecute = true });
            return;
        }
        if (string.Equals(w.Anchor.BundleID, StringTable.CachedString889(), StringComparison.OrdinalIgnoreCase)
            && (w.Anchor.BoundTitle?.StartsWith(StringTable.CachedString1882()) ?? false))
        {
            Process.Start(new ProcessStartInfo(StringTable.CachedString889()) { UseShellExecute = true });
            return;
        }
        // This bundle is opened as a package through WarnMissingAppAsync, which warns if the
        // launch fails.
        if (string.Equals(w.Anchor.BundleID, StringTable.CachedString1712(), StringComparison.OrdinalIgnoreCase))
        {
            _ = WarnMissingAppAsync(w.Anchor);
            return;
        }
        // A bare executable name is started through the shell; if starting throws, the package
        // launch is tried instead.
        if (LooksLikeExe(w.Anchor.BundleID))
        {
            try
            {
                Process.Start(new ProcessStartInfo(w.Anchor.BundleID) { UseShellExecute = true });
                ToastPopup.Show(Loc.Localize(StringTable.CachedString1883(), w.Anchor.AppName, ShortTitle(w.Anchor.BoundTitle)), null, null, 6);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(StringTable.CachedString1884() + w.Anchor.BundleID
                    + StringTable.CachedString1885() + ex.Message + StringTable.CachedString1886());
                _ = WarnMissingAppAsync(w.Anchor);
            }
        }
        else
        {
            // For anything else, a toast names the title and app that could not be opened.
            ToastPopup.Show(Loc.Localize(StringTable.CachedString1887(), ShortTitle(w.Anchor.BoundTitle), w.Anchor.AppName), null, null, 7);
        }
    }

    private static async Task WarnMissingAppAsync(Note anchor)
    {
        // The toast appears only when the package launch reports failure.
        if (!await AppLauncher.LaunchPackageAsync(anchor.BundleID, anchor.BoundTitle, false))
            ToastPopup.Show(Loc.Localize(StringTable.CachedString2065(), ShortTitle(anchor.BoundTitle)), null, null, 7);
    }

    private static string ShortTitle(string? title)
    {
        if (title == null) return StringTable.CachedString117();
        // Titles up to 48 characters are kept whole; longer ones keep 47 characters plus a suffix,
        // so 60 characters become 47 plus the suffix.
        return title.Length <= 48 ? title : title.Substring(0, 47) + StringTable.CachedString1158();
    }

    /// <summary>
    /// True for a name longer than 4 characters with the tested ending, no path separator or colon,
    /// none of the tested substring, and not one of the two executables Open handles before this
    /// test.
    /// </summary>
    private static bool LooksLikeExe(string? name) =>
        name != null && name.Length > 4
        && name.EndsWith(StringTable.CachedString198(), StringComparison.OrdinalIgnoreCase)
        && name.IndexOfAny(new[] { '\\', '/', ':' }) < 0
        && !name.Contains(StringTable.CachedString4())
        && !name.Equals(StringTable.CachedString889(), StringComparison.OrdinalIgnoreCase)
        && !name.Equals(StringTable.CachedString1712(), StringComparison.OrdinalIgnoreCase);

    private static void FocusWindow(nint hwnd)
    {
        // A minimised window is restored before being forced to the foreground.
        if (WindowInterop.IsIconic(hwnd)) WindowInterop.ShowWindow(hwnd, SwRestore);
        WindowInterop.ForceForeground(hwnd);
    }

    /// The app's window showing the note's title, and any window of the same
    /// app, each preferring uncloaked windows.
    private static (nint Exact, nint SameApp) FindAppWindows(Note note)
    {
        // Four candidates are collected during enumeration; uncloaked windows are preferred for
        // both results.
        nint exact = IntPtr.Zero, exactCloaked = IntPtr.Zero;
        nint sameApp = IntPtr.Zero, sameAppCloaked = IntPtr.Zero;
        WindowInterop.EnumWindows((hwnd, _) =>
        {
            // Invisible windows, other executables, untitled windows and four window classes are
            // skipped.
            if (!WindowInterop.IsWindowVisible(hwnd)) return true;
            if (!string.Equals(WindowInterop.GetExeName(hwnd), note.BundleID, StringComparison.OrdinalIgnoreCase)) return true;
            string title = WindowInterop.GetWindowTitle(hwnd);
            if (title.Length == 0) return true;
            string cls = WindowInterop.GetClassName(hwnd);
            if (cls == StringTable.CachedString1684() || cls == StringTable.CachedString1685()
                || cls == StringTable.CachedString1501() || cls == StringTable.CachedString1686())
                return true;
            bool cloaked = WindowInterop.IsCloaked(hwnd);
            // Browser titles also match after normalisation, the same way MatchesTitle compares
            // them.
            if (title == note.BoundTitle || (note.IsBrowser && TitleMatcher.NormalizeTitle(title) == note.BoundTitle))
            {
                if (!cloaked)
                {
                    exact = hwnd;
                    // Returning false stops the enumeration at the first uncloaked exact match.
                    return false;
                }
                // Only the first cloaked exact match is kept, as a fallback.
                if (exactCloaked == IntPtr.Zero) exactCloaked = hwnd;
            }
            else if (!cloaked && sameApp == IntPtr.Zero)
            {
                // A window that matches the title is never counted as a same-app window; only the
                // first of each kind is kept.
                sameApp = hwnd;
            }
            else if (cloaked && sameAppCloaked == IntPtr.Zero)
            {
                sameAppCloaked = hwnd;
            }
            return true;
        }, IntPtr.Zero);
        // Each result falls back to its cloaked candidate, or zero when there is none.
        return (exact != IntPtr.Zero ? exact : exactCloaked, sameApp != IntPtr.Zero ? sameApp : sameAppCloaked);
    }

    /// Turns the note's stack into a floating window where it stands.
    public void MakeFloating(Note note)
    {
        StackWindow? w = WindowOf(note);
        if (w == null) return;
        var rect = w.WindowRect;
        double scale = SystemScale;
        // Every card of the stack is unbound from its app, so the stack floats as one.
        foreach (Note n in w.Notes)
        {
            n.Anchorless = true;
            n.Homeless = false;
            n.AppScoped = false;
            n.Touch();
        }
        // The window's current physical position becomes the floating offset, so the note stays
        // where it stands.
        w.Anchor.OffsetX = Math.Round(rect.Left / scale);
        w.Anchor.OffsetY = Math.Round(rect.Top / scale);
        // Topmost is updated before the clamp so the window is shown in its floating layer.
        w.UpdateTopmost();
        ClampToScreen(w);
        w.RefreshView();
        _store.RestartSaveTimer();
        NotesChanged?.Invoke();
    }

    /// Puts the note into restick mode, giving it a window first if it has none.
    public void StartRestick(Note note)
    {
        StackWindow? w = WindowOf(note);
        if (w == null)
        {
            // A windowless note gets a window near the cursor: 170 units left so the cursor sits
            // mid-width, and 60 up.
            note.Homeless = false;
            w = new StackWindow([note], this);
            Track(w);
            WindowInterop.GetCursorPos(out WindowInterop.ScreenPoint cursor);
            double scale = SystemScale;
            note.OffsetX = Math.Round(cursor.X / scale) - 170;
            note.OffsetY = Math.Round(cursor.Y / scale) - 60;
        }
        // Starts with the generic hint; ClampToScreen then shows the window.
        w.SetResticking(true, Loc.Localize(StringTable.CachedString1888()), null);
        ClampToScreen(w);
        w.ReapplyZOrder();
        // Replaces the generic hint with an attach action when a target is available now.
        ShowTargetHint(w);
    }

    private void ShowTargetHint(StackWindow w)
    {
        ForegroundTarget? target = _tracker.Current;
        // With no usable target the hint carries no action.
        if (target == null || !target.OnScreen)
        {
            w.SetResticking(true, Loc.Localize(StringTable.CachedString1888()), null);
            return;
        }
        string kind = target.IsBrowser ? Loc.Localize(StringTable.CachedString1890()) : Loc.Localize(StringTable.CachedString1889());
        // The action captures this target, so a click attaches the note to the app that was in
        // front when the hint was set.
        w.SetResticking(true, Loc.Localize(StringTable.CachedString1891(), AppNames.Friendly(target.Exe), kind),
            () => AttachToTarget(w, target));
        w.ReapplyZOrder();
    }

    private void AttachToTarget(StackWindow w, ForegroundTarget target)
    {
        var rect = w.WindowRect;
        var targetRect = WindowInterop.GetWindowBounds(target.Hwnd);
        double scale = WindowInterop.GetDpiScale(target.Hwnd);
        // Every card in the stack is rebound to the target's executable and title key and stops
        // being floating or homeless.
        foreach (Note n in w.Notes)
        {
            n.BundleID = target.Exe;
            n.BoundTitle = target.TitleKey;
            n.IsBrowser = target.IsBrowser;
            n.Anchorless = false;
            n.Homeless = false;
            n.Url = null;
            // The document path is set the same way as in CreateNoteAtTarget; browser notes get
            // none.
            n.DocumentPath = target.IsBrowser ? null
                : string.Equals(target.Exe, StringTable.CachedString889(), StringComparison.OrdinalIgnoreCase)
                    ? AppLocator.FindInstallFolderForWindow(target.Hwnd, target.Title)
                    : AppLocator.ResolveShortcutPath(target.Title);
            n.Touch();
        }
        if (target.IsBrowser)
        {
            // Each card fetches the URL on its own in the background.
            foreach (Note n in w.Notes) _ = AttachUrlAsync(n, w, target);
        }
        // Offset relative to the target, floored at 0. Example: note at 900 px, target at 1000 px
        // gives 0, so the note never starts left of or above the app's corner.
        w.Anchor.OffsetX = Math.Max(0, Math.Round((rect.Left - targetRect.Left) / scale));
        w.Anchor.OffsetY = Math.Max(0, Math.Round((rect.Top - targetRect.Top) / scale));
        // Leaving restick mode before OnTargetChanged means the window is treated as anchored and
        // placed on its app.
        w.SetResticking(false, null, null);
        w.RefreshView();
        _store.RestartSaveTimer();
        OnTargetChanged();
        NotesChanged?.Invoke();
    }

    /// Scopes the note's stack to the whole app rather than one title.
    public void SetAppScoped(Note note, bool appScoped)
    {
        // The whole stack changes when the note has a window; otherwise only the note.
        List<Note> notes = WindowOf(note)?.Notes ?? [note];
        foreach (Note n in notes)
        {
            n.AppScoped = appScoped;
            n.Touch();
        }
        _store.RestartSaveTimer();
        // Visibility is re-evaluated under the new scope.
        OnTargetChanged();
        NotesChanged?.Invoke();
    }

    public void UpdateTopmost(Note note)
    {
        StackWindow? w = WindowOf(note);
        if (w == null) return;
        w.UpdateTopmost();
        // Floating windows are also re-clamped, which shows them, and their z-order is reapplied.
        if (w.Anchor.Anchorless)
        {
            ClampToScreen(w);
            w.ReapplyZOrder();
        }
    }

    /// Adds a new card to the note's stack, in the next colour along.
    public void AddCard(Note note)
    {
        if (TrialExpired()) return;
        StackWindow? w = WindowOf(note);
        if (w == null) return;
        Note anchor = w.Anchor;
        // The stack id is created lazily, turning a one-card window into a stack.
        anchor.StackID ??= Guid.NewGuid();
        // The new card copies the anchor's binding, size and board placement, and takes the colour
        // after the active card's.
        var card = new Note
        {
            StackID = anchor.StackID,
            BundleID = anchor.BundleID,
            BoundTitle = anchor.BoundTitle,
            IsBrowser = anchor.IsBrowser,
            AppScoped = anchor.AppScoped,
            Anchorless = anchor.Anchorless,
            FloatOnTop = anchor.FloatOnTop,
            Url = anchor.Url,
            ColorHex = ColorPalette.Current.Resolve(NoteColors.Next(w.Active.ColorHex)),
            Width = anchor.Width,
            Height = anchor.Height,
            BoardID = anchor.BoardID,
            BoardX = anchor.BoardX,
            BoardY = anchor.BoardY,
        };
        // The card is inserted right after the window's last card, so the stack stays contiguous
        // in the store in window order, the order RestoreWindows groups it back in.
        int last = _store.Notes.IndexOf(w.Notes[^1]);
        // If the last card is not found, IndexOf returns −1 and the card is appended.
        _store.Notes.Insert(last < 0 ? _store.Notes.Count : last + 1, card);
        w.AddNote(card);
        w.ShowAndActivate();
        _store.RestartSaveTimer();
        NotesChanged?.Invoke();
    }

    /// While a window is dragged, rings the window under its centre as a drop target.
    public void UpdateDropTarget(StackWindow w)
    {
        var rect = w.WindowRect;
        // Hit-testing uses the dragged window's centre in physical pixels.
        int cx = (rect.Left + rect.Right) / 2;
        int cy = (rect.Top + rect.Bottom) / 2;
        StackWindow? over = null;
        foreach (StackWindow other in _windows)
        {
            // Only other windows that are shown, expanded and not being resticked can receive a
            // drop; the first one containing the centre wins.
            if (other != w && other.IsShown && !other.Anchor.Collapsed && !other.Resticking)
            {
                var r = other.WindowRect;
                // Half-open bounds, so a point on the right or bottom edge is outside.
                if (cx >= r.Left && cx < r.Right && cy >= r.Top && cy < r.Bottom)
                {
                    over = other;
                    break;
                }
            }
        }
        // Rings are repainted only when the hovered window changes.
        if (over == _stickHover) return;
        _stickHover?.SetDropRingVisible(false);
        _stickHover = over;
        over?.SetDropRingVisible(true);
    }

    /// On drop, merges the dragged window into the ringed one, if any.
    public bool TryDropOnTarget(StackWindow w)
    {
        StackWindow? target = _stickHover;
        // The hover is cleared before any checks, so a failed drop leaves no stale target.
        _stickHover = null;
        if (target == null) return false;
        target.SetDropRingVisible(false);
        // Either window may have closed during the drag; a drop involving an untracked window is
        // refused.
        if (target == w || !_windows.Contains(target) || !_windows.Contains(w)) return false;
        MergeInto(w, target);
        return true;
    }

    private void MergeInto(StackWindow source, StackWindow target)
    {
        Note anchor = target.Anchor;
        // The target's anchor gets a stack id if it has none, so both groups share one.
        anchor.StackID ??= Guid.NewGuid();
        // The source's notes are copied before its window closes.
        List<Note> moving = source.Notes.ToList();
        _windows.Remove(source);
        source.CloseWindow();
        // The moved notes are taken out and reinserted after the target's last card, keeping the
        // merged stack contiguous in the store.
        foreach (Note n in moving) _store.Notes.Remove(n);
        int last = _store.Notes.IndexOf(target.Notes[^1]);
        _store.Notes.InsertRange(last < 0 ? _store.Notes.Count : last + 1, moving);
        foreach (Note n in moving)
        {
            // Every moved card takes the anchor's binding, position, size and board placement, so
            // the stack behaves as one.
            n.StackID = anchor.StackID;
            n.BundleID = anchor.BundleID;
            n.BoundTitle = anchor.BoundTitle;
            n.IsBrowser = anchor.IsBrowser;
            n.AppScoped = anchor.AppScoped;
            n.Anchorless = anchor.Anchorless;
            n.FloatOnTop = anchor.FloatOnTop;
            n.Url = anchor.Url;
            n.OnAllDesktops = anchor.OnAllDesktops;
            n.OffsetX = anchor.OffsetX;
            n.OffsetY = anchor.OffsetY;
            n.Width = anchor.Width;
            n.Height = anchor.Height;
            n.BoardID = anchor.BoardID;
            n.BoardX = anchor.BoardX;
            n.BoardY = anchor.BoardY;
            // Collapsed is reset so no collapsed card hides inside an expanded stack.
            n.Collapsed = false;
            target.AddNote(n);
        }
        // Touched after every card is added, so each carries its final state.
        foreach (Note n in moving) n.Touch();
        target.ShowAndActivate();
        _store.RestartSaveTimer();
        NotesChanged?.Invoke();
        RefreshPills();
    }

    /// Pulls one card out of a stack into a window of its own.
    public void DetachCard(StackWindow w, Note note)
    {
        // A window needs at least two cards, one of them this note, for a card to be pulled out.
        if (w.Notes.Count < 2 || !w.Notes.Contains(note)) return;
        w.RemoveNote(note);
        note.StackID = null;
        note.Collapsed = false;
        // The loose card starts 28 units right and down from the stack, so it does not cover it.
        note.OffsetX += 28;
        note.OffsetY += 28;
        note.Touch();
        var loose = new StackWindow([note], this);
        // Placed and shown the same way AddWindowForNote does, then activated.
        Track(loose);
        if (note.Anchorless) ClampToScreen(loose);
        else if (IsAnchoredTo(note, _tracker.Current)) PlaceOnTarget(loose, _tracker.Current!);
        loose.ShowAndActivate();
        _store.RestartSaveTimer();
        NotesChanged?.Invoke();
    }

    public async Task<bool> CheckUnlockAsync()
    {
        // Views refresh only after a successful unlock.
        bool unlocked = await AppLock.RequestUnlockAsync();
        if (unlocked) RefreshPrivacy();
        return unlocked;
    }

    public void LockPrivate()
    {
        AppLock.Lock();
        RefreshPrivacy();
    }

    private void RefreshPrivacy()
    {
        // Stack windows, expanded windows and the image viewer all redraw, so locked content is
        // covered or revealed everywhere.
        foreach (StackWindow w in _windows) w.RefreshContent();
        foreach (WindowEntry entry in _expanded.ToList()) RefreshExpanded(entry);
        ImageViewer.Refresh();
        NotesChanged?.Invoke();
    }

    /// <summary>
    /// The note is not used; every view is refreshed.
    /// </summary>
    public void UpdatePrivacy(Note note) => RefreshPrivacy();

    public void OpenSettings() => OpenSettingsRequested?.Invoke();

    public void RefreshWindowChrome()
    {
        foreach (StackWindow w in _windows) w.RefreshPinSize();
        NotesChanged?.Invoke();
    }

    public void CheckUnlockChange()
    {
        // Polled every timer tick; only the unlocked-to-locked transition refreshes, which covers
        // a lock that happens without LockPrivate.
        bool unlocked = AppLock.Unlocked;
        if (_wasUnlocked && !unlocked) RefreshPrivacy();
        _wasUnlocked = unlocked;
    }

    /// Imports an exported file, asking for its passphrase as needed, and
    /// returns the message to show.
    public async Task<string> ImportNotesAsync(string path)
    {
        // Ids of both live and trashed notes are passed so the importer can tell which ones
        // already exist.
        HashSet<Guid> known = _store.Notes.Select(n => n.Id).Concat(_store.Trash.Select(n => n.Id)).ToHashSet();
        string? passphrase = null;
        // Each pass retries the import with the latest passphrase, until it succeeds, fails or the
        // user cancels.
        while (true)
        {
            NoteTransfer.ImportResult result = NoteTransfer.ImportNotes(path, passphrase, known, out List<Note> imported);
            switch (result)
            {
                case NoteTransfer.ImportResult.NeedsPassphrase:
                case NoteTransfer.ImportResult.WrongPassphrase:
                    // A wrong passphrase changes the dialog's title and text; the passphrase
                    // entered is then used for the next pass.
                    bool wrong = result == NoteTransfer.ImportResult.WrongPassphrase;
                    passphrase = await DialogPrompts.PasswordPrompt(
                        wrong ? Loc.Localize(StringTable.CachedString2056()) : Loc.Localize(StringTable.CachedString2055()),
                        wrong ? Loc.Localize(StringTable.CachedString2058()) : Loc.Localize(StringTable.CachedString2057()),
                        false);
                    // An empty or dismissed prompt ends the import with a cancellation message.
                    if (string.IsNullOrEmpty(passphrase)) return Loc.Localize(StringTable.CachedString2059());
                    continue;
                case NoteTransfer.ImportResult.MacOnly:
                    return Loc.Localize(StringTable.CachedString2060());
                case NoteTransfer.ImportResult.Failed:
                    return Loc.Localize(StringTable.CachedString2061());
                // Every other result is treated as success; the imported notes are added even when
                // the list is empty.
                default:
                    AddImported(imported);
                    // The message reports how many notes arrived and, when some are homeless, how
                    // many.
                    int homeless = imported.Count(n => n.Homeless);
                    return imported.Count == 0
                        ? Loc.Localize(StringTable.CachedString2064())
                        : homeless > 0
                            ? Loc.Plural(StringTable.CachedString2063(), imported.Count, homeless)
                            : Loc.Plural(StringTable.CachedString2062(), imported.Count);
            }
        }
    }

    public int ImportNotes(IEnumerable<string> files, string project)
    {
        // Import ids of both live and trashed notes; notes without one are dropped by OfType.
        HashSet<string> known = _store.Notes.Concat(_store.Trash).Select(n => n.ImportID).OfType<string>().ToHashSet();
        List<Note> imported = NoteImporter.ImportFiles(files, project, known);
        if (imported.Count == 0) return 0;
        // The importer's project name is added to the preferences if it is missing.
        string importedProject = NoteImporter.ImportedProject;
        if (!Prefs.Current.Projects.Contains(importedProject)) Prefs.Current.Projects.Add(importedProject);
        // The subfolder is taken from the first imported note only, and its folder list is created
        // on first use.
        string? subfolder = imported[0].Subfolder;
        if (subfolder != null)
        {
            if (!Prefs.Current.Subfolders.TryGetValue(importedProject, out List<string>? folders))
                folders = Prefs.Current.Subfolders[importedProject] = [];
            if (!folders.Contains(subfolder)) folders.Add(subfolder);
        }
        // Preferences are saved before the notes are added.
        Prefs.Current.Save();
        AddImported(imported);
        return imported.Count;
    }

    private void AddImported(List<Note> notes)
    {
        // Like RestoreWindows, but only for the new notes, grouped by stack.
        foreach (Note n in notes) _store.Notes.Add(n);
        foreach (var group in notes.GroupBy(n => n.StackID ?? n.Id))
        {
            if (group.All(n => n.NoWindow)) continue;
            var w = new StackWindow(group.ToList(), this);
            Track(w);
            if (w.Anchor.Anchorless) ClampToScreen(w);
        }
        // Saved immediately rather than through the save timer.
        _store.SaveAll();
        OnTargetChanged();
        NotesChanged?.Invoke();
    }

    /// Applies a sync pass: removed notes lose their windows and files,
    /// changed ones are redrawn, added ones join their stack or get a window.
    public void MergeSyncedNotes(List<Note> added, List<Note> changed, List<Note> removed)
    {
        // Removed notes leave their windows, the store and the trash; the trash is matched by id.
        foreach (Note n in removed)
        {
            StackWindow? w = WindowOf(n);
            if (w != null && !w.RemoveNote(n))
            {
                _windows.Remove(w);
                w.CloseWindow();
            }
            // _store.Notes.Remove matches the note instance, whereas the trash removal above
            // compares ids.
            _store.Notes.Remove(n);
            _store.Trash.RemoveAll(t => t.Id == n.Id);
            DeleteOrphanFiles(n);
        }
        // Changed notes are only redrawn; their data was already updated in place.
        foreach (Note n in changed) WindowOf(n)?.RefreshView();
        if (added.Count > 0)
        {
            foreach (Note n in added) _store.Notes.Add(n);
            foreach (var group in added.GroupBy(n => n.StackID ?? n.Id))
            {
                if (group.All(n => n.NoWindow)) continue;
                // The key differs from the first note's id only for a group with a real stack id;
                // such a group joins an open window of that stack instead of opening a new one.
                StackWindow? existing = _windows.FirstOrDefault(w =>
                    group.Key != group.First().Id && w.Anchor.StackID == group.Key);
                if (existing != null)
                {
                    foreach (Note n in group) existing.AddNote(n);
                    continue;
                }
                // Other groups get a new window; floating ones are clamped and shown, and anchored
                // ones wait for OnTargetChanged below.
                var fresh = new StackWindow(group.ToList(), this);
                Track(fresh);
                if (fresh.Anchor.Anchorless) ClampToScreen(fresh);
            }
        }
        _store.RestartSaveTimer();
        OnTargetChanged();
        NotesChanged?.Invoke();
    }

    /// Deletes the note's image and voice files that no other note uses.
    private void DeleteOrphanFiles(Note gone)
    {
        // Filenames used by every other live or trashed note; the removed note is excluded by id,
        // so its own entries do not keep its files.
        HashSet<string> inUse = _store.Notes.Concat(_store.Trash)
            .Where(n => n.Id != gone.Id).ToList()
            .SelectMany(n => n.Images.Select(i => i.Filename).Concat(n.VoiceMemos.Select(v => v.Filename)))
            .ToHashSet();
        foreach (NoteImage image in gone.Images)
        {
            // A file is deleted only when no other note references its filename.
            if (!inUse.Contains(image.Filename)) ProjectFiles.DeleteFile(ProjectFiles.ImagesDir, image.Filename);
        }
        foreach (VoiceMemo memo in gone.VoiceMemos)
        {
            if (!inUse.Contains(memo.Filename)) ProjectFiles.DeleteFile(ProjectFiles.VoiceDir, memo.Filename);
        }
    }

    public void BringFloatingWindowsToFront()
    {
        foreach (StackWindow w in _windows.Where(w => w.Anchor.Anchorless))
        {
            ClampToScreen(w);
            w.ReapplyZOrder();
        }
    }

    public void SendFloatingWindowsToBack()
    {
        // Floating notes marked to float on top are left in front.
        foreach (StackWindow w in _windows.Where(w => w.Anchor.Anchorless && !w.Anchor.FloatOnTop))
            w.SendToBottom();
    }

    /// Lays the floating windows out in rows from the top left of the screen.
    public void ArrangeWindowsGrid()
    {
        List<StackWindow> floating = _windows.Where(w => w.Anchor.Anchorless).ToList();
        if (floating.Count == 0) return;
        double scale = SystemScale;
        // Uses the primary screen width in device-independent units.
        double screenWidth = WindowInterop.GetSystemMetrics(SmCxScreen) / scale;
        // Margins are 24 units, with 16-unit gaps between windows and rows.
        double x = 24, y = 24, rowHeight = 0;
        foreach (StackWindow w in floating)
        {
            // Collapsed windows count as 40 by 40.
            double width = w.Anchor.Collapsed ? 40 : w.Anchor.Width;
            double height = w.Anchor.Collapsed ? 40 : w.Anchor.Height;
            // A window that would cross the right margin starts a new row, unless it is the first
            // in its row. Example: on a 1920 wide screen, 340 wide windows sit at 24, 380, 736,
            // 1092 and 1448; the next would end past 1896, so it goes to x 24, y 24 + 230 + 16 =
            // 270.
            if (x + width > screenWidth - 24 && x > 24)
            {
                x = 24;
                y += rowHeight + 16;
                rowHeight = 0;
            }
            w.Anchor.OffsetX = x;
            w.Anchor.OffsetY = y;
            ClampToScreen(w);
            // ClampToScreen may have moved the window, but the next slot is computed from the grid
            // position.
            x += width + 16;
            rowHeight = Math.Max(rowHeight, height);
        }
        _store.RestartSaveTimer();
    }

    /// Moves floating windows that sit on no display back onto the primary
    /// one, and returns how many were moved.
    public int ReturnWindowsToDisplays()
    {
        IReadOnlyList<DisplayArea> displays = DisplayArea.FindAll();
        int moved = 0;
        double scale = SystemScale;
        RectInt32 primary = DisplayArea.Primary.WorkArea;
        foreach (StackWindow w in _windows.Where(w => w.Anchor.Anchorless || w.Resticking))
        {
            var rect = w.WindowRect;
            int cx = (rect.Left + rect.Right) / 2;
            // The test point is the horizontal centre, 20 px below the window's top.
            int cy = rect.Top + 20;
            bool onScreen = false;
            for (int i = 0; i < displays.Count; i++)
            {
                RectInt32 area = displays[i].WorkArea;
                // A window counts as on screen if that point lies in any display's work area, with
                // half-open bounds.
                if (cx >= area.X && cx < area.X + area.Width && cy >= area.Y && cy < area.Y + area.Height)
                {
                    onScreen = true;
                    break;
                }
            }
            if (!onScreen)
            {
                // Lost windows are cascaded 24 units apart from the middle, one third down the
                // primary area. Example: a 1920×1080 area at scale 1 and width 340 gives (790,
                // 360), then (814, 384).
                w.Anchor.OffsetX = Math.Round((primary.X + primary.Width / 2) / scale) - w.Anchor.Width / 2 + 24 * moved;
                w.Anchor.OffsetY = Math.Round((primary.Y + primary.Height / 3) / scale) + 24 * moved;
                ClampToScreen(w);
                w.ReapplyZOrder();
                moved++;
            }
        }
        if (moved > 0) _store.RestartSaveTimer();
        return moved;
    }

    public IEnumerable<Note> GetRecentNotes(int count) =>
        _store.Notes.Where(n => !n.NoWindow)
            .OrderByDescending(n => n.UpdatedAt ?? DateTime.MinValue)
            .Take(count);

    public void MarkReminderFired(Note note)
    {
        note.ReminderFired = true;
        // A repeating reminder advances to its next time; the fired flag is set either way.
        if (ReminderNotifier.GetNextReminderTime(note) is { } next) note.ReminderAt = next;
        note.Touch();
        _store.RestartSaveTimer();
        StackWindow? w = WindowOf(note);
        // The flash runs only on a shown window; the card reloads whenever a window exists.
        if (w != null && w.IsShown) w.View.FlashFillColor();
        w?.View.LoadNote();
        NoteChanged?.Invoke(note, null);
    }

    public Note? FindNoteById(Guid id) => _store.Notes.FirstOrDefault(n => n.Id == id);

    /// <summary>
    /// The delay is added to UTC now, so ReminderAt is always stored in UTC.
    /// </summary>
    public void SetReminderIn(Note note, TimeSpan delay) => SetReminderAt(note, DateTime.UtcNow + delay);

    public void ClearReminder(Note note)
    {
        // Does nothing unless the reminder has fired.
        if (!note.ReminderFired) return;
        note.ReminderFired = false;
        // A one-off reminder's time has passed; left set, the 15 s check would fire it again.
        if (note.ReminderAt <= DateTime.UtcNow) note.ReminderAt = null;
        note.Touch();
        _store.RestartSaveTimer();
        WindowOf(note)?.View.LoadNote();
        NoteChanged?.Invoke(note, null);
    }

    public void SetReminderAt(Note note, DateTime at)
    {
        // Clearing the fired flag lets the new time fire.
        note.ReminderFired = false;
        note.ReminderAt = at;
        note.Touch();
        _store.RestartSaveTimer();
        WindowOf(note)?.View.LoadNote();
        NoteChanged?.Invoke(note, null);
    }

    public void DisposeWindows()
    {
        // Stack windows are closed and the list emptied.
        _pills.Reset();
        foreach (StackWindow w in _windows) w.CloseWindow();
        _windows.Clear();
    }

    /// <summary>
    /// Executable names compared without regard to case; CreateNoteAtTarget asks about scope only
    /// for targets in this set.
    /// </summary>
    private static readonly HashSet<string> DocumentApps = new(StringComparer.OrdinalIgnoreCase)
    {
        StringTable.CachedString214(), StringTable.CachedString216(), StringTable.CachedString218(),
        StringTable.CachedString888(), StringTable.CachedString224(), StringTable.CachedString232(),
        StringTable.CachedString234(), StringTable.CachedString905(), StringTable.CachedString1892(),
        StringTable.CachedString236(), StringTable.CachedString222(), StringTable.CachedString1893(),
        StringTable.CachedString938(), StringTable.CachedString897(), StringTable.CachedString1894(),
        StringTable.CachedString930(), StringTable.CachedString1895(), StringTable.CachedString1896(),
        StringTable.CachedString1897(), StringTable.CachedString1898(),
    };

    /// <summary>
    /// Used by GetLinkedNoteIds to skip links to notes that are gone.
    /// </summary>
    private bool Exists(Guid id) => FindNoteById(id) != null;

    /// <summary>
    /// Each tick moves all-desktop floating windows to the current desktop and checks for a lock;
    /// every third tick it also refreshes the pills.
    /// </summary>
    private void OnDesktopTick(DispatcherQueueTimer timer, object args)
    {
        FollowCurrentDesktop();
        CheckUnlockChange();
        if (++_pillTick % 3 == 0) RefreshPills();
    }

    /// <summary>
    /// Closing a window trashes only its active card; TrashNote closes the window when RemoveNote
    /// returns false.
    /// </summary>
    private void OnCloseRequested(StackWindow w) => TrashNote(w.Active);

    /// <summary>
    /// Runs as a toast action; LicenseNeeded is raised only when the clock check does not return
    /// Ok.
    /// </summary>
    private async void CheckLicenseNeeded()
    {
        if (await Licensing.CheckClockAsync() != Licensing.ClockCheckResult.Ok)
            LicenseNeeded?.Invoke();
    }

    private void RaiseLicenseNeeded() => LicenseNeeded?.Invoke();

    /// <summary>
    /// An anchored window that is shown and matches the current target; used to pick the stack for
    /// a new card.
    /// </summary>
    private bool IsVisibleOnTarget(StackWindow w) =>
        w.IsShown && !w.Anchor.Anchorless && IsAnchoredTo(w.Anchor, _tracker.Current);

    /// <summary>
    /// An expanded window's handle and card, kept so privacy and title can be refreshed while it is
    /// open.
    /// </summary>
    private sealed record WindowEntry(Window Window, NoteCard View, nint Hwnd);
}
