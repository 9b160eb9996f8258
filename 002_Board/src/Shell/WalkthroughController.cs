/*
 * Runs a guided tour in which a click-through dimming overlay is placed over every display and a
 * small always-on-top card window shows the copy and buttons for the current step. The controller
 * keeps an index into the step list. Update renders that step by spotlighting one screen rectangle
 * and filling the card. The card's buttons call back into OnPrimary, Back, Skip and OnSecondary,
 * which move the index and call Update again. Some steps wait on the user instead: a timer held in
 * _watch polls for a new note or an open board and advances when it sees one. Finish cancels that
 * timer, closes every window, restores the demo note and board, and records completion in
 * preferences.
 */
using System.Linq;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Windows.Foundation;
using Windows.Graphics;
using Windows.UI;
using WinRT.Interop;
using App.Resources;
using Board;
using TackNote;
using TackNote.Desktop;
using Path = Microsoft.UI.Xaml.Shapes.Path;
using WindowRect = Board.WindowInterop.WindowRect;

namespace Shell;

/// <summary>
/// The interactive tour. A dimming overlay on every display cuts a spotlight around the
/// control a step is about, and a small coach card beside it carries the step's copy.
/// </summary>
sealed class WalkthroughController
{
    /// <summary>
    /// The tour's steps. Steps is built from this declaration, so reordering or adding members
    /// changes both the flow and the total shown on the card; with these 14 members the card reads
    /// from 1 to 14.
    /// </summary>
    private enum WalkthroughStep
    {
        Welcome,
        Stick,
        FirstTack,
        Controls,
        OpenBoard,
        BoardTour,
        BoardProjects,
        BoardSearch,
        BoardCards,
        MoreThings,
        Reminders,
        FindLost,
        ReStick,
        Done,
    }

    /// <summary>The whole flow, in declaration order.</summary>
    private static readonly WalkthroughStep[] Steps = System.Enum.GetValues<WalkthroughStep>();

    /// <summary>
    /// Index for the extended window style, read and rewritten with
    /// GetWindowLongPtr/SetWindowLongPtr by both the overlay and the card.
    /// </summary>
    private const int GWL_EXSTYLE = -20;
    /// <summary>
    /// Win32 extended styles: layered plus transparent lets mouse input fall through to the windows
    /// underneath. No-activate keeps the window from taking the foreground when clicked. Tool
    /// window keeps it off the taskbar.
    /// </summary>
    private const long WS_EX_LAYERED = 0x80000;
    private const long WS_EX_TRANSPARENT = 0x20;
    private const long WS_EX_NOACTIVATE = 0x08000000;
    private const long WS_EX_TOOLWINDOW = 0x80;
    private const uint SWP_KEEP_PLACE = 0x0001 | 0x0002 | 0x0010;   // no size, no move, no activate

    /// <summary>
    /// Note store used to create, find, float and close the demo tack and to count notes while
    /// waiting for the user.
    /// </summary>
    private readonly NoteManager _manager;
    private readonly Action _showBoard;
    /// <summary>
    /// Returns the board if one exists; callers treat null as "no board yet".
    /// </summary>
    private readonly Func<BoardCanvas?> _board;
    private readonly TrayWindow _tray;
    private readonly Action _showLicense;
    private readonly bool _freshInstall;
    private readonly CoachCard _coach;
    /// <summary>
    /// The display under the cursor when the tour was built. It stays fixed for the whole tour and
    /// is used for card placement and for where a fallback demo note is created.
    /// </summary>
    private readonly DisplayArea _display;
    /// <summary>
    /// One overlay per display, so the dim covers every monitor, not only the one holding the card.
    /// </summary>
    private readonly List<SpotlightOverlay> _dims = [];
    /// <summary>
    /// At most one pending timer, either a repeating poll or a one-shot delay. Update stops it
    /// first, so a step's timer cannot fire after the user has moved on.
    /// </summary>
    private DispatcherQueueTimer? _watch;
    /// <summary>
    /// Position in Steps; the card shows it plus one.
    /// </summary>
    private int _index;
    /// <summary>
    /// Carried across steps: FirstTack resets it to 0, Back sets it to the last control, and Update
    /// clamps it to the targets that exist.
    /// </summary>
    private int _control;                   // which anatomy control the "controls" step is pointing at
    private Note? _demo;                    // the note the walkthrough tacks for the user
    private Note? _userFirst;               // the first note the user tacked during the tour
    private bool _closed;                   // set once Finish runs

    /// <summary>
    /// Also true before Start has run; only Finish turns it false.
    /// </summary>
    public bool IsOpen => !_closed;

    public WalkthroughController(NoteManager manager, Action showBoard, Func<BoardCanvas?> board,
        TrayWindow tray, Action showLicense, bool freshInstall)
    {
        _manager = manager;
        _showBoard = showBoard;
        _board = board;
        _tray = tray;
        _showLicense = showLicense;
        _freshInstall = freshInstall;

        // The cursor position picks the display the tour works on, falling back to the primary
        // display when the point is on none.
        WindowInterop.GetCursorPos(out var cursor);
        _display = DisplayArea.GetFromPoint(new PointInt32(cursor.X, cursor.Y), DisplayAreaFallback.Primary);
        var displays = DisplayArea.FindAll();
        // One overlay for each display area reported by the system.
        for (var i = 0; i < displays.Count; i++) _dims.Add(new SpotlightOverlay(displays[i]));
        // The card's four buttons are wired straight to this controller's handlers.
        _coach = new CoachCard(OnPrimary, Back, Skip, OnSecondary);
        // Only the first overlay's pulse timer re-asserts topmost, so it happens once per 15 pulse
        // ticks (about every half second) rather than once per display.
        if (_dims.Count > 0) _dims[0].KeepOnTop = KeepOnTop;
    }

    /// <summary>
    /// Restarts at the first step; it does nothing after Finish, because the overlay and card
    /// windows are already closed.
    /// </summary>
    public void Start()
    {
        if (_closed) return;
        _index = 0;
        Update();
    }

    private WalkthroughStep Current => Steps[_index];

    private void Update()
    {
        StopWatching();
        // Counter values for the card, 1-based: at Stick, the second member, the card reads 2 of
        // 14.
        var pos = _index + 1;
        var of = Steps.Length;
        switch (Current)
        {
            // No spotlight, so the card is centred. The extra sentence and the secondary link
            // appear only on a fresh install, and there is no Back on the first step.
            case WalkthroughStep.Welcome:
                Spotlight(null);
                _coach.SetContent(Loc.Localize(StringTable.CachedString1571()),
                    Loc.Localize(StringTable.CachedString1572()) + (_freshInstall ? StringTable.CachedString557() + Loc.Localize(StringTable.CachedString1573()) : StringTable.CachedString117()),
                    Loc.Localize(StringTable.CachedString1574()), pos, of, back: false, skip: true,
                    secondary: _freshInstall ? Loc.Localize(StringTable.CachedString1575()) : null);
                break;
            case WalkthroughStep.Stick:
                {
                    // The tray icon's bounds may be unavailable. The body then uses a longer
                    // variant, and a null spot centres the card.
                    var rect = _tray.GetTrayIconBounds();
                    Spotlight(rect);
                    var hotkey = Prefs.Current.TackHotkey;
                    _coach.SetContent(Loc.Localize(StringTable.CachedString1576()),
                        rect.HasValue
                            ? Loc.Localize(StringTable.CachedString1580(), hotkey) + StringTable.CachedString602() + Loc.Localize(StringTable.CachedString1579())
                            : Loc.Localize(StringTable.CachedString1577(), hotkey) + StringTable.CachedString602() + Loc.Localize(StringTable.CachedString1578()) + StringTable.CachedString602() + Loc.Localize(StringTable.CachedString1579()),
                        Loc.Localize(StringTable.CachedString1581()), pos, of, back: true, skip: true);
                    // Don't advance until the user has actually put a tack down.
                    WatchForTack();
                    break;
                }
            case WalkthroughStep.FirstTack:
                {
                    // Prefers the tack the user made themselves over the demo. A hidden window
                    // gives a null rectangle, which clears the spot.
                    var note = _userFirst ?? _demo;
                    Spotlight(note is not null ? WindowRectOf(note) : null);
                    _coach.SetContent(Loc.Localize(StringTable.CachedString1582()),
                        Loc.Localize(StringTable.CachedString1583()),
                        Loc.Localize(StringTable.CachedString1584()), pos, of, back: false, skip: true);
                    break;
                }
            case WalkthroughStep.Controls:
                {
                    // DemoNote creates a demo tack if none exists or the old one was deleted, and
                    // re-floats it if its window is hidden.
                    var note = DemoNote();
                    var window = note is null ? null : _manager.FindWindowForNote(note);
                    // When WidenForTour reports that it changed the width, the step re-runs after
                    // 300 ms through a one-shot timer kept in _watch, so the targets are measured
                    // on the widened window.
                    if (window is not null && window.WidenForTour(480))
                    {
                        _watch = _coach.ScheduleAction(300, Update);            // the window hasn't caught up yet — try again in a beat
                        break;
                    }
                    // With no window there are no targets, and the step is skipped by advancing.
                    var controls = window?.View.TourTargets() ?? new List<(string, FrameworkElement)>();
                    if (controls.Count == 0) { Advance(); break; }
                    // Keeps _control in range when the target count differs from when it was set;
                    // for example 5 with only 3 targets becomes 2.
                    _control = Math.Clamp(_control, 0, controls.Count - 1);
                    var (name, element) = controls[_control];
                    Spotlight(UiHelpers.GetScreenBounds(element, window!.Hwnd));
                    var (title, body) = AnatomyCopy(name);
                    // On the last control the body gains an extra sentence and the primary
                    // button's label changes.
                    var last = _control == controls.Count - 1;
                    if (last) body += StringTable.CachedString602() + Loc.Localize(StringTable.CachedString1585());
                    // The label replaces the step counter with the control's position among the
                    // targets, using _control + 1 and the target count.
                    _coach.SetContent(title, body, last ? Loc.Localize(StringTable.CachedString1586()) : Loc.Localize(StringTable.CachedString1584()), pos, of, back: true, skip: true,
                        label: Loc.Localize(StringTable.CachedString1587(), _control + 1, controls.Count));
                    break;
                }
            case WalkthroughStep.OpenBoard:
                // Undoes the widening applied during the controls step. The primary button here
                // only opens the board; the poll started below is what advances.
                RestoreDemoWidth();
                Spotlight(_tray.GetTrayIconBounds());
                _coach.SetContent(Loc.Localize(StringTable.CachedString1588()),
                    Loc.Localize(StringTable.CachedString1589(), Prefs.Current.BoardHotkey),
                    Loc.Localize(StringTable.CachedString1590()), pos, of, back: true, skip: true);
                WatchForBoard();
                break;
            // Each board step opens the board and points at the part named by its id through
            // StepBoardPart.
            case WalkthroughStep.BoardTour: StepBoardPart(StringTable.CachedString408(), Loc.Localize(StringTable.CachedString1591()), Loc.Localize(StringTable.CachedString1592()), pos, of); break;
            case WalkthroughStep.BoardProjects: StepBoardPart(StringTable.CachedString409(), Loc.Localize(StringTable.CachedString1593()), Loc.Localize(StringTable.CachedString1594()), pos, of); break;
            case WalkthroughStep.BoardSearch: StepBoardPart(StringTable.CachedString410(), Loc.Localize(StringTable.CachedString1595()), Loc.Localize(StringTable.CachedString1596()), pos, of); break;
            case WalkthroughStep.BoardCards: StepBoardPart(StringTable.CachedString286(), Loc.Localize(StringTable.CachedString1597()), Loc.Localize(StringTable.CachedString1598()), pos, of); break;
            case WalkthroughStep.MoreThings:
                Spotlight(null);
                _coach.SetContent(Loc.Localize(StringTable.CachedString1599()), Loc.Localize(StringTable.CachedString1600()), Loc.Localize(StringTable.CachedString1574()), pos, of, back: true, skip: true);
                break;
            // Copy is set before SpotControl, so the card measures the new text when Spotlight
            // places it.
            case WalkthroughStep.Reminders:
                _coach.SetContent(Loc.Localize(StringTable.CachedString1601()), Loc.Localize(StringTable.CachedString1602()), Loc.Localize(StringTable.CachedString1584()), pos, of, back: true, skip: true);
                SpotControl(StringTable.CachedString1014());
                break;
            case WalkthroughStep.FindLost:
                StepBoardPart(StringTable.CachedString411(), Loc.Localize(StringTable.CachedString1603()), Loc.Localize(StringTable.CachedString1604()), pos, of);
                break;
            case WalkthroughStep.ReStick:
                _coach.SetContent(Loc.Localize(StringTable.CachedString1605()), Loc.Localize(StringTable.CachedString1606()), Loc.Localize(StringTable.CachedString1584()), pos, of, back: true, skip: true);
                SpotControl(StringTable.CachedString411());
                break;
            // Final step: no Back and no Skip, and the primary button calls Finish.
            case WalkthroughStep.Done:
                Spotlight(null);
                _coach.SetContent(Loc.Localize(StringTable.CachedString1607()),
                    Loc.Localize(StringTable.CachedString1608()) + StringTable.CachedString602() + Loc.Localize(StringTable.CachedString1609()),
                    Loc.Localize(StringTable.CachedString416()), pos, of, back: false, skip: false);
                break;
        }
    }

    /// <summary>Title and body for one anatomy control of a tack, keyed by the control's id.</summary>
    private static (string Title, string Body) AnatomyCopy(string id)
    {
        // Ids come from TourTargets on the demo tack's view. Any id not listed falls through to a
        // generic title with the shared fallback body.
        if (id == StringTable.CachedString1007()) return (Loc.Localize(StringTable.CachedString1610()), Loc.Localize(StringTable.CachedString1611()));
        if (id == StringTable.CachedString1008()) return (Loc.Localize(StringTable.CachedString1612()), Loc.Localize(StringTable.CachedString1613()));
        if (id == StringTable.CachedString1009()) return (Loc.Localize(StringTable.CachedString1614()), Loc.Localize(StringTable.CachedString1615()));
        if (id == StringTable.CachedString1010()) return (Loc.Localize(StringTable.CachedString1271()), Loc.Localize(StringTable.CachedString1616()));
        if (id == StringTable.CachedString1011()) return (Loc.Localize(StringTable.CachedString1617()), Loc.Localize(StringTable.CachedString1618()));
        if (id == StringTable.CachedString1012()) return (Loc.Localize(StringTable.CachedString1619()), Loc.Localize(StringTable.CachedString1620()));
        if (id == StringTable.CachedString1013()) return (Loc.Localize(StringTable.CachedString1621()), Loc.Localize(StringTable.CachedString1622()));
        if (id == StringTable.CachedString1014()) return (Loc.Localize(StringTable.CachedString1623()), Loc.Localize(StringTable.CachedString1624()));
        if (id == StringTable.CachedString1015()) return (Loc.Localize(StringTable.CachedString1625()), Loc.Localize(StringTable.CachedString1626()));
        if (id == StringTable.CachedString1016()) return (Loc.Localize(StringTable.CachedString1328()), Loc.Localize(StringTable.CachedString1627()));
        if (id == StringTable.CachedString1017()) return (Loc.Localize(StringTable.CachedString313()), Loc.Localize(StringTable.CachedString1628()));
        if (id == StringTable.CachedString326()) return (Loc.Localize(StringTable.CachedString1038()), Loc.Localize(StringTable.CachedString1629()));
        if (id == StringTable.CachedString411()) return (Loc.Localize(StringTable.CachedString980()), Loc.Localize(StringTable.CachedString1630()));
        if (id == StringTable.CachedString1018()) return (Loc.Localize(StringTable.CachedString415()), Loc.Localize(StringTable.CachedString1631()));
        return (Loc.Localize(StringTable.CachedString1632()), StringTable.CachedString117());
    }

    /// <summary>
    /// Per-step meaning of the primary button; steps not listed simply advance.
    /// </summary>
    private void OnPrimary()
    {
        switch (Current)
        {
            case WalkthroughStep.Stick:
                // Stick advances by placing the demo tack rather than waiting for the user to tack
                // one.
                PlaceDemo();
                return;
            case WalkthroughStep.FirstTack:
                _control = 0;
                Advance();
                return;
            case WalkthroughStep.Controls:
                {
                    // The target count is looked up again from the demo window, so pressing next
                    // on the last control, or with no window (count 0), leaves the step.
                    var window = _demo is null ? null : _manager.FindWindowForNote(_demo);
                    var count = window is null ? 0 : window.View.TourTargets().Count;
                    if (_control + 1 < count)
                    {
                        _control++;
                        Update();
                        return;
                    }
                    Advance();
                    return;
                }
            case WalkthroughStep.OpenBoard:
                // Only opens the board. CheckBoardOpen's poll sees it open and advances.
                _showBoard();
                return;
            case WalkthroughStep.Done:
                Finish(completed: true);
                return;
            default:
                Advance();
                return;
        }
    }

    private void OnSecondary()
    {
        // The secondary link is only shown on Welcome, and only there does it do anything.
        if (Current == WalkthroughStep.Welcome) _showLicense();
    }

    /// <summary>
    /// Moving past the last step finishes the tour as completed.
    /// </summary>
    private void Advance()
    {
        _index++;
        if (_index >= Steps.Length)
        {
            Finish(completed: true);
            return;
        }
        Update();
    }

    /// <summary>"Back": steps back through the anatomy controls first, then to the step before.
    /// The stick step is skipped on the way back.</summary>
    private void Back()
    {
        if (Current == WalkthroughStep.Controls && _control > 0)
        {
            _control--;
            Update();
            return;
        }
        // Example: Back from Controls with _control 0 lands on FirstTack. Back from FirstTack
        // would land on Stick and then skip on to Welcome, although FirstTack shows no Back
        // button.
        _index = Math.Max(0, _index - 1);
        if (Current == WalkthroughStep.Stick) _index = Math.Max(0, _index - 1);
        if (Current == WalkthroughStep.Controls)
        {
            // Landing on the controls step from later: start at its last control.
            var window = _demo is null ? null : _manager.FindWindowForNote(_demo);
            // The window is widened as Update would widen it before the targets are counted.
            // Without a window the count defaults to 1, so _control becomes 0.
            window?.WidenForTour(480);
            _control = Math.Max(0, (window?.View.TourTargets().Count ?? 1) - 1);
        }
        Update();
    }

    /// <summary>
    /// Skipping saves the same completion flag as finishing.
    /// </summary>
    private void Skip() => Finish(completed: true);

    /// <summary>Tacks the demo note at the tack target, or in the middle of the display when nothing was tacked.</summary>
    private void PlaceDemo()
    {
        // The note count before and after shows whether tacking at the target created a note.
        // Prompts are suppressed only for that call, and the finally block turns them back on even
        // if creation throws.
        var before = _manager.Notes.Count;
        NoteManager.SuppressPrompts = true;
        try
        {
            _manager.CreateNoteAtTarget();
        }
        finally
        {
            NoteManager.SuppressPrompts = false;
        }
        // If no note appeared, a demo is created at the centre of the tour display's work area.
        if (_manager.Notes.Count > before)
            _demo = NewestNote();
        else
            _demo = _manager.CreateNoteAt(_display.WorkArea.X + _display.WorkArea.Width / 2, _display.WorkArea.Y + _display.WorkArea.Height / 2);
        // Cancels the tack poll started by Stick, so the demo note is not recorded as the user's
        // first tack.
        StopWatching();
        Advance();
    }

    /// <summary>The demo tack, shown again if its window is hidden, or a new one when it's gone.</summary>
    private Note? DemoNote()
    {
        // Contains catches a demo the user has deleted. Such a demo is replaced by a new one
        // placed a third of the way down the work area.
        if (_demo is not null && _manager.Notes.Contains(_demo))
        {
            var window = _manager.FindWindowForNote(_demo);
            if (window is not null && !window.IsShown) _manager.MakeFloating(_demo);
            return _demo;
        }
        var work = _display.WorkArea;
        _demo = _manager.CreateNoteAt(work.X + work.Width / 2, work.Y + work.Height / 3);
        return _demo;
    }

    private void RestoreDemoWidth()
    {
        if (_demo is not null) _manager.FindWindowForNote(_demo)?.RestoreWidthAfterTour();
    }

    /// <summary>
    /// Picks the note with the latest CreatedAt; null when there are no notes.
    /// </summary>
    private Note? NewestNote() => _manager.Notes.OrderByDescending(n => n.CreatedAt).FirstOrDefault();

    private WindowRect? WindowRectOf(Note note)
    {
        // Null for a missing or hidden window, which Spotlight treats as "no spot".
        var window = _manager.FindWindowForNote(note);
        if (window is null || !window.IsShown) return null;
        return WindowInterop.GetWindowRect(window.Hwnd);
    }

    /// <summary>Spotlights one control of the demo tack, or the whole tack when it has no such control.</summary>
    private void SpotControl(string id)
    {
        var note = DemoNote();
        var window = note is null ? null : _manager.FindWindowForNote(note);
        if (window is null)
        {
            Spotlight(null);
            return;
        }
        // The tack is brought to the foreground so the spotlighted control is actually visible on
        // screen.
        WindowInterop.ForceForeground(window.Hwnd);
        // FirstOrDefault on a tuple list yields a default tuple when nothing matches, and its null
        // element selects the whole-window rectangle instead.
        var element = window.View.TourTargets().FirstOrDefault(c => c.Item1 == id).Item2;
        Spotlight(element is null ? WindowInterop.GetWindowRect(window.Hwnd) : UiHelpers.GetScreenBounds(element, window.Hwnd));
    }

    /// <summary>Board-part step: open the board, show the step's copy, and point at the part a
    /// moment later, falling back to the tour label when the board doesn't draw that part.</summary>
    private void StepBoardPart(string part, string title, string body, int pos, int of)
    {
        // The board is opened first; _board may still return null right after, in which case every
        // spotlight in this step is cleared.
        _showBoard();
        var board = _board();
        // Lets the board size itself within the tour display's work area; Finish later calls
        // RestoreRectBeforeTour.
        board?.FitWindowAroundTour(_display.WorkArea);
        _coach.SetContent(title, body, Loc.Localize(StringTable.CachedString1584()), pos, of, back: true, skip: true);
        // The timer is kept as the watch, so leaving the step or finishing the tour cancels it. The
        // 250 ms delay gives the board time to lay out. When the board has no rectangle for the
        // part, the tour-label target is used instead, and with no board the spot is cleared.
        _watch = _coach.ScheduleAction(250, () => Spotlight(board?.GetTourTargetRect(part) ?? board?.GetTourTargetRect(StringTable.CachedString408())));
    }

    /// <summary>Advances as soon as a new note appears, remembering it as the user's first tack.</summary>
    private void WatchForTack()
    {
        // Any increase over this count counts as a tack, however the note was created. The poll
        // runs every 400 ms until it is stopped.
        var baseline = _manager.Notes.Count;
        _watch = _coach.StartTimer(400, () =>
        {
            if (_manager.Notes.Count <= baseline) return;
            _userFirst = NewestNote();
            StopWatching();
            Advance();
        });
    }

    private void WatchForBoard()
    {
        // Polls every 300 ms until the board reports itself open.
        _watch = _coach.StartTimer(300, CheckBoardOpen);
    }

    private void CheckBoardOpen()
    {
        var board = _board();
        if (board is null || !board.IsOpen) return;
        StopWatching();
        Advance();
    }

    /// <summary>
    /// Does nothing when no timer is pending, and clears the field so the next step starts fresh.
    /// </summary>
    private void StopWatching() { _watch?.Stop(); _watch = null; }

    /// <summary>
    /// A null spot removes the hole from every overlay and centres the card. Topmost is re-asserted
    /// afterwards because placing the card shows its window again.
    /// </summary>
    private void Spotlight(WindowRect? spot)
    {
        foreach (var dim in _dims) dim.SetHighlight(spot);
        _coach.Place(spot, _display);
        KeepOnTop();
    }

    /// <summary>
    /// After Finish this does nothing, so a late pulse tick cannot raise closed windows.
    /// </summary>
    private void KeepOnTop()
    {
        if (_closed) return;
        foreach (var dim in _dims) dim.ReapplyTopmost();
        _coach.KeepTopmost();
    }

    /// <summary>
    /// Runs once. Timers stop before any window closes, so no callback reaches a closed overlay or
    /// card. Every caller in this class passes completed: true.
    /// </summary>
    private void Finish(bool completed)
    {
        if (_closed) return;
        _closed = true;
        StopWatching();
        RestoreDemoWidth();
        foreach (var dim in _dims) dim.Close();
        _coach.Close();
        _board()?.RestoreRectBeforeTour();
        // The demo tack is closed unless it is also the user's own first tack, which stays on
        // screen.
        if (_demo is not null && !ReferenceEquals(_demo, _userFirst)) _manager.CloseNoteWindow(_demo);
        if (completed)
        {
            Prefs.Current.WalkthroughDone = true;
            Prefs.Current.Save();
        }
    }

    /// <summary>A click-through window over one display that dims everything but a pulsing ring around the spot.</summary>
    private sealed class SpotlightOverlay
    {
        private readonly Window _window;
        private readonly nint _hwnd;
        private readonly RectInt32 _bounds;
        /// <summary>
        /// Black at alpha 140 of 255, about 55% dim. It is filled with a geometry that has the
        /// spotlight cut out.
        /// </summary>
        private readonly Path _shade = new() { Fill = new SolidColorBrush(Color.FromArgb(140, 0, 0, 0)) };
        /// <summary>
        /// Orange ring drawn around the hole, collapsed while there is no spot on this display.
        /// </summary>
        private readonly Rectangle _ring = new()
        {
            Stroke = new SolidColorBrush(Color.FromArgb(255, 242, 140, 40)),
            StrokeThickness = 4,
            RadiusX = 12,
            RadiusY = 12,
            Visibility = Visibility.Collapsed,
        };
        private readonly Canvas _canvas = new();
        private readonly DispatcherQueueTimer _pulse;
        /// <summary>
        /// Spot in physical screen pixels; Redraw converts it to this window's DIPs.
        /// </summary>
        private WindowRect? _hole;
        private double _phase;
        private int _ticks;

        public Action? KeepOnTop;

        public SpotlightOverlay(DisplayArea display)
        {
            // Outer bounds cover the whole display, taskbar included.
            _bounds = display.OuterBounds;
            _window = new Window { Title = StringTable.CachedString1997() };
            _hwnd = WindowNative.GetWindowHandle(_window);
            var presenter = OverlappedPresenter.Create();
            presenter.SetBorderAndTitleBar(false, false);
            presenter.IsAlwaysOnTop = true;
            presenter.IsResizable = false;
            _window.AppWindow.SetPresenter(presenter);
            _window.AppWindow.IsShownInSwitchers = false;
            // The transparent backdrop leaves only the shade and ring painted.
            _window.SystemBackdrop = new TransparentBackdrop();
            _canvas.IsHitTestVisible = false;
            _canvas.Children.Add(_shade);
            _canvas.Children.Add(_ring);
            _window.Content = _canvas;
            var exStyle = WindowInterop.GetWindowLongPtr(_hwnd, GWL_EXSTYLE).ToInt64();
            WindowInterop.SetWindowLongPtr(_hwnd, GWL_EXSTYLE, new IntPtr(exStyle | WS_EX_LAYERED | WS_EX_TRANSPARENT | WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW));
            _window.AppWindow.MoveAndResize(_bounds);
            _window.AppWindow.Show(false);
            // Redraws when the canvas gets its size, since the XAML scale may not be known at
            // construction.
            _canvas.SizeChanged += (_, _) => Redraw();
            _pulse = _window.DispatcherQueue.CreateTimer();
            // 33 ms gives roughly 30 pulse ticks per second.
            _pulse.Interval = TimeSpan.FromMilliseconds(33);
            _pulse.Tick += OnPulse;
            _pulse.Start();
            Redraw();
        }

        public void ReapplyTopmost()
        {
            WindowInterop.SetWindowPos(_hwnd, WindowInterop.HWND_TOPMOST, 0, 0, 0, 0, SWP_KEEP_PLACE);
        }

        public void SetHighlight(WindowRect? spot)
        {
            _hole = spot;
            Redraw();
        }

        private void Redraw()
        {
            // Converts physical pixels to DIPs. For example, a 2560 px wide display at scale 1.5
            // is 1706.67 DIPs wide.
            var scale = _window.Content?.XamlRoot?.RasterizationScale ?? WindowInterop.GetDpiScale(_hwnd);
            var width = _bounds.Width / scale;
            var height = _bounds.Height / scale;
            // With even-odd fill, the second rectangle inside the full-screen one becomes a hole
            // in the shade.
            var shape = new GeometryGroup { FillRule = FillRule.EvenOdd };
            shape.Children.Add(new RectangleGeometry { Rect = new Rect(0, 0, width, height) });
            _ring.Visibility = Visibility.Collapsed;
            // Only a spot that overlaps this display cuts a hole here. The other overlays stay
            // fully dimmed.
            if (_hole is { } hole
                && hole.Right > _bounds.X && hole.Left < _bounds.X + _bounds.Width
                && hole.Bottom > _bounds.Y && hole.Top < _bounds.Y + _bounds.Height)
            {
                // 10 DIPs of padding on each side. At scale 2, a hole at screen x 1000 on a
                // display starting at 0 gives x 490, and a 200 px wide hole gives w 120.
                var x = (hole.Left - _bounds.X) / scale - 10;
                var y = (hole.Top - _bounds.Y) / scale - 10;
                var w = (hole.Right - hole.Left) / scale + 20;
                var h = (hole.Bottom - hole.Top) / scale + 20;
                shape.Children.Add(new RectangleGeometry { Rect = new Rect(x, y, w, h) });
                Canvas.SetLeft(_ring, x);
                Canvas.SetTop(_ring, y);
                _ring.Width = w;
                _ring.Height = h;
                _ring.Visibility = Visibility.Visible;
            }
            _shade.Data = shape;
        }

        public void Close()
        {
            // Stops the pulse before closing so the tick no longer touches the ring or calls
            // KeepOnTop.
            _pulse.Stop();
            _window.Close();
        }

        private void OnPulse(DispatcherQueueTimer sender, object args)
        {
            _phase += 0.12;
            // Opacity swings between 0.55 and 1.0. At 0.12 rad per tick, a full cycle is about 52
            // ticks, roughly 1.7 s.
            _ring.Opacity = 0.55 + 0.45 * (0.5 + 0.5 * Math.Sin(_phase));
            // Every 15th tick asks the controller to push all tour windows back to topmost.
            if (++_ticks % 15 == 0) KeepOnTop?.Invoke();
        }
    }

    /// <summary>The step card: title, body, step count, and the back, next, skip and secondary buttons.</summary>
    private sealed class CoachCard
    {
        /// <summary>
        /// Card width in DIPs; Place multiplies it by the DPI scale for the window size.
        /// </summary>
        private const double Width = 400;

        private readonly Window _window;
        private readonly nint _hwnd;
        private readonly TextBlock _title = new() { FontSize = 18, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock _body = new() { FontSize = 14, TextWrapping = TextWrapping.Wrap, LineHeight = 21 };
        private readonly TextBlock _count = new() { FontSize = 11, Opacity = 0.55, VerticalAlignment = VerticalAlignment.Center };
        private readonly Button _primary = new() { MinWidth = 110 };
        private readonly Button _back = new() { Content = Loc.Localize(StringTable.CachedString1771()) };
        private readonly HyperlinkButton _skip = new() { Content = Loc.Localize(StringTable.CachedString1998()), Padding = new Thickness(4, 2, 4, 2) };
        private readonly HyperlinkButton _secondary = new() { Padding = new Thickness(0, 2, 0, 2) };
        private readonly Grid _root;

        public CoachCard(Action onPrimary, Action onBack, Action onSkip, Action onSecondary)
        {
            _window = new Window { Title = StringTable.CachedString1997() };
            _hwnd = WindowNative.GetWindowHandle(_window);
            var presenter = OverlappedPresenter.Create();
            // Border kept, title bar removed.
            presenter.SetBorderAndTitleBar(true, false);
            presenter.IsAlwaysOnTop = true;
            presenter.IsResizable = false;
            presenter.IsMaximizable = false;
            presenter.IsMinimizable = false;
            _window.AppWindow.SetPresenter(presenter);
            _window.AppWindow.IsShownInSwitchers = false;
            var exStyle = WindowInterop.GetWindowLongPtr(_hwnd, GWL_EXSTYLE).ToInt64();
            // No-activate keeps clicks on the card from stealing the foreground from the user's
            // app. Tool window keeps it off the taskbar.
            WindowInterop.SetWindowLongPtr(_hwnd, GWL_EXSTYLE, new IntPtr(exStyle | WS_EX_NOACTIVATE | WS_EX_TOOLWINDOW));

            _primary.Style = (Style)Application.Current.Resources[StringTable.CachedString344()];
            _primary.Click += (_, _) => onPrimary();
            _back.Click += (_, _) => onBack();
            _skip.Click += (_, _) => onSkip();
            _secondary.Click += (_, _) => onSecondary();

            // Header columns: icon, step counter filling the middle, and the skip link at the end.
            var header = UiHelpers.CreateColumnGrid(new[] { UiHelpers.Auto, UiHelpers.Star, UiHelpers.Auto });
            header.ColumnSpacing = 8;
            var icon = new FontIcon
            {
                Glyph = StringTable.CachedString350(),
                FontFamily = UiHelpers.IconFont,
                FontSize = 16,
                Foreground = new SolidColorBrush(Color.FromArgb(255, 194, 90, 20)),
            };
            UiHelpers.AddToGrid(header, icon, 0, 0, 1, 1);
            UiHelpers.AddToGrid(header, _count, 0, 1, 1, 1);
            UiHelpers.AddToGrid(header, _skip, 0, 2, 1, 1);

            // The star column pushes Back and the primary button to the trailing edge.
            var buttons = UiHelpers.CreateColumnGrid(new[] { UiHelpers.Star, UiHelpers.Auto, UiHelpers.Auto });
            buttons.ColumnSpacing = 8;
            UiHelpers.AddToGrid(buttons, _back, 0, 1, 1, 1);
            UiHelpers.AddToGrid(buttons, _primary, 0, 2, 1, 1);

            // Rows: header, title, body, secondary link, buttons.
            _root = UiHelpers.CreateRowGrid(new[] { UiHelpers.Auto, UiHelpers.Auto, UiHelpers.Auto, UiHelpers.Auto, UiHelpers.Auto });
            _root.Padding = new Thickness(20, 16, 20, 18);
            _root.RowSpacing = 10;
            _root.Width = Width;
            _root.VerticalAlignment = VerticalAlignment.Top;
            _root.Background = (Brush)Application.Current.Resources[StringTable.CachedString417()];
            UiHelpers.AddToGrid(_root, header, 0, 0, 1, 1);
            UiHelpers.AddToGrid(_root, _title, 1, 0, 1, 1);
            UiHelpers.AddToGrid(_root, _body, 2, 0, 1, 1);
            UiHelpers.AddToGrid(_root, _secondary, 3, 0, 1, 1);
            UiHelpers.AddToGrid(_root, buttons, 4, 0, 1, 1);
            // Takes the flow direction from localization so the layout mirrors for right-to-left
            // languages.
            _root.FlowDirection = Loc.Flow;
            _window.Content = _root;
        }

        /// <summary>
        /// A non-null label replaces the "step of count" text. A null secondary hides the link
        /// entirely.
        /// </summary>
        public void SetContent(string title, string body, string primary, int step, int count, bool back = true, bool skip = true, string? secondary = null, string? label = null)
        {
            _title.Text = title;
            _body.Text = body;
            _primary.Content = primary;
            _count.Text = label ?? Loc.Localize(StringTable.CachedString1812(), step, count);
            _back.Visibility = back ? Visibility.Visible : Visibility.Collapsed;
            _skip.Visibility = skip ? Visibility.Visible : Visibility.Collapsed;
            _secondary.Content = secondary;
            _secondary.Visibility = secondary is null ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>Places the card below the spot, else above it, else beside it; centered on the work area when there is no spot.</summary>
        public void Place(WindowRect? spot, DisplayArea display)
        {
            // Sizes are in physical pixels. At scale 1.25 the card is 500 px wide and the gap is
            // 30 px.
            var scale = WindowInterop.GetDpiScale(_hwnd);
            // Measured at the fixed width with unlimited height to get the wrapped text height; 2
            // DIPs are added as slack.
            _root.Measure(new Size(Width, double.PositiveInfinity));
            var w = (int)Math.Ceiling(Width * scale);
            var h = (int)Math.Ceiling((_root.DesiredSize.Height + 2) * scale);
            var work = display.WorkArea;
            var gap = (int)(24 * scale);
            int x, y;
            if (spot is { } s)
            {
                x = (s.Left + s.Right) / 2 - w / 2;
                // Example in a work area from 0 to 1040 with h 300 and gap 24: a spot with Bottom
                // 900 fails below (1224 > 1040). With Top 600 it fits above at y 276.
                if (s.Bottom + gap + h <= work.Y + work.Height)
                {
                    y = s.Bottom + gap;
                }
                else if (s.Top - gap - h >= work.Y)
                {
                    y = s.Top - gap - h;
                }
                else
                {
                    // Neither above nor below fits: the card is centred vertically on the spot and
                    // goes to its right, or to its left when the right side would overflow.
                    y = (s.Top + s.Bottom) / 2 - h / 2;
                    x = s.Right + gap + w <= work.X + work.Width ? s.Right + gap : s.Left - gap - w;
                }
            }
            else
            {
                x = work.X + (work.Width - w) / 2;
                y = work.Y + (work.Height - h) / 2;
            }
            // Keeps a 14 px margin. Math.Max keeps the upper bound at least the lower one, since
            // Math.Clamp throws when min exceeds max for a card larger than the work area.
            x = Math.Clamp(x, work.X + 14, Math.Max(work.X + 14, work.X + work.Width - w - 14));
            y = Math.Clamp(y, work.Y + 14, Math.Max(work.Y + 14, work.Y + work.Height - h - 14));
            _window.AppWindow.MoveAndResize(new RectInt32(x, y, w, h));
            _window.AppWindow.Show(false);
            // Showing the window can change the z-order, so topmost is asserted again without
            // moving or activating.
            WindowInterop.SetWindowPos(_hwnd, WindowInterop.HWND_TOPMOST, 0, 0, 0, 0, SWP_KEEP_PLACE);

            // Once layout has run, resize to the card's real height, keeping it above the spot when it sits above it.
            void Reflow()
            {
                // Runs at low priority after layout, when the text has its real wrapped height. A
                // change of 2 px or less is ignored.
                _root.Measure(new Size(Width, double.PositiveInfinity));
                var height = (int)Math.Ceiling((_root.DesiredSize.Height + 4) * scale);
                if (Math.Abs(height - h) <= 2) return;
                var top = y;
                // A card placed above the spot is re-anchored by its bottom edge, so growing
                // taller does not cover the spot.
                if (spot is { } target && y < target.Top) top = target.Top - gap - height;
                top = Math.Clamp(top, work.Y + 14, Math.Max(work.Y + 14, work.Y + work.Height - height - 14));
                _window.AppWindow.MoveAndResize(new RectInt32(x, top, w, height));
            }
            _window.DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, Reflow);
        }

        /// <summary>Runs <paramref name="action"/> once after <paramref name="milliseconds"/>.</summary>
        public DispatcherQueueTimer ScheduleAction(int milliseconds, Action action)
        {
            var timer = _window.DispatcherQueue.CreateTimer();
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            // A one-shot timer, returned so the caller can cancel it.
            timer.IsRepeating = false;
            timer.Tick += (_, _) => action();
            timer.Start();
            return timer;
        }

        /// <summary>Runs <paramref name="action"/> every <paramref name="milliseconds"/> until the returned timer is stopped.</summary>
        public DispatcherQueueTimer StartTimer(int milliseconds, Action action)
        {
            // DispatcherQueueTimer repeats by default, so this keeps firing until the caller stops
            // it.
            var timer = _window.DispatcherQueue.CreateTimer();
            timer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            timer.Tick += (_, _) => action();
            timer.Start();
            return timer;
        }

        public void KeepTopmost()
        {
            WindowInterop.SetWindowPos(_hwnd, WindowInterop.HWND_TOPMOST, 0, 0, 0, 0, SWP_KEEP_PLACE);
        }

        public void Close()
        {
            _window.Close();
        }
    }
}
