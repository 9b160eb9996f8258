/*
 * Shows a stack of notes in one frameless WinUI window: a single NoteCard edits the active note,
 * and a row of tab buttons above it is rebuilt whenever the stack, the active index or the width
 * changes. The anchor note's Width, Height and Collapsed values drive the native window size
 * through SetWindowPos, multiplied by the DPI scale; collapsing swaps the card for a round pin.
 * Hand-written pointer handling moves the window and asks the host about drop targets, while a
 * native subclass procedure sets the minimum track size and saves the geometry after a system move
 * or resize. The caption close only raises CloseRequested; only CloseWindow really closes the
 * window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using App.Resources;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Shell;
using TackNote;
using Windows.UI;

namespace Board;

/// <summary>
/// One stack of notes, shown as one frameless window. The stack's notes are
/// tab flaps along the top; the anchor (the first note) owns the window's
/// geometry and whether it is collapsed to a pin.
/// </summary>
internal sealed class StackWindow
{
    private readonly Window _window;
    private readonly AppWindow _app;
    private readonly OverlappedPresenter _presenter;
    /// <summary>
    /// Kept in a field so the delegate handed to SetWindowSubclass stays referenced as long as this
    /// object does; a delegate reachable only from native code could be garbage-collected.
    /// </summary>
    private readonly WindowInterop.SubclassProc _subclass;
    private readonly INoteActions _host;
    private readonly Grid _root;
    /// <summary>
    /// The tab row. BuildFlaps clears and refills its children rather than updating them.
    /// </summary>
    private readonly StackPanel _flaps = new()
    {
        Orientation = Orientation.Horizontal,
        Spacing = 2,
        Padding = new Thickness(6, 4, 6, 0),
    };
    private readonly Border _pin;
    /// <summary>
    /// Drawn over all three rows by SetDropRingVisible. Hit-testing is off so it never takes
    /// pointer input from the card below it.
    /// </summary>
    private readonly Border _dropRing = new()
    {
        BorderThickness = new Thickness(3),
        CornerRadius = new CornerRadius(6),
        IsHitTestVisible = false,
        BorderBrush = new SolidColorBrush(Color.FromArgb(255, 0, 120, 212)),
        Visibility = Visibility.Collapsed,
    };
    /// <summary>
    /// Row 0 of the root grid. Shown only while SetResticking has it on.
    /// </summary>
    private readonly Border _restickBar;
    private readonly TextBlock _restickText = new()
    {
        FontSize = 12,
        VerticalAlignment = VerticalAlignment.Center,
        TextWrapping = TextWrapping.Wrap,
    };
    private readonly Button _stickHere = new()
    {
        Content = Loc.Localize(StringTable.CachedString1097()),
        FontSize = 12,
        Padding = new Thickness(10, 3, 10, 4),
        MinHeight = 0,
        Margin = new Thickness(8, 0, 0, 0),
    };
    /// <summary>
    /// Replaced by a new NoteCard, not reloaded, whenever the active note changes (see SelectNote).
    /// </summary>
    private NoteCard _view;
    /// <summary>
    /// Run by the Stick here button. When it is null, the button is hidden.
    /// </summary>
    private Action? _stickAction;
    /// <summary>
    /// Can briefly fall outside the list bounds. Active and SelectNote clamp it before use.
    /// </summary>
    private int _active;
    /// <summary>
    /// Set only by CloseWindow, so the Closing handler lets that one close through instead of
    /// cancelling it.
    /// </summary>
    private bool _closing;
    /// <summary>
    /// A one-shot flag. ShowAndActivate sets it, and the next non-deactivating Activated event
    /// clears it and focuses the editor.
    /// </summary>
    private bool _focusOnActivate;
    /// <summary>
    /// Null means no tour widening is pending. `??=` keeps the first original width across repeated
    /// widenings.
    /// </summary>
    private double? _widthBeforeTour;

    /// <summary>
    /// Standard Win32 window messages, handled in WindowProc.
    /// </summary>
    private const uint WM_GETMINMAXINFO = 0x0024;
    private const uint WM_EXITSIZEMOVE = 0x0232;

    /// <summary>
    /// Standard SetWindowPos flags, combined as needed per call.
    /// </summary>
    private const uint SwpNoSize = 0x0001;
    private const uint SwpNoMove = 0x0002;
    private const uint SwpNoZOrder = 0x0004;
    private const uint SwpNoActivate = 0x0010;

    public List<Note> Notes { get; }
    /// <summary>
    /// The window's size, position and collapsed state are read from and written to this note
    /// alone.
    /// </summary>
    public Note Anchor => Notes[0];
    public Note Active => Notes[Math.Clamp(_active, 0, Notes.Count - 1)];

    public nint Hwnd { get; }
    public bool IsShown { get; private set; }

    public NoteCard View => _view;

    /// <summary>
    /// While true, UpdateTopmost forces the window topmost.
    /// </summary>
    public bool Resticking { get; private set; }

    /// <summary>
    /// True only from the moment a drag passes the threshold until release or loss of capture.
    /// </summary>
    public bool UserDragging { get; private set; }

    /// <summary>The user dropped this note somewhere new. Persist it.</summary>
    public event Action<StackWindow>? UserMoved;
    /// <summary>The user closed this stack's window.</summary>
    public event Action<StackWindow>? CloseRequested;

    [DllImport("dwmapi.dll")]
    private static extern int DwmSetWindowAttribute(nint hwnd, int attribute, ref int value, int size);

    /// <summary>The pin's diameter, as set in the preferences.</summary>
    private static double PinSize => Prefs.Current.PinSize;

    /// <summary>
    /// Builds the window, presenter and subclass first, because the handlers and layout below need
    /// Hwnd and _presenter. The content is then built, and appearance, z-order and privacy are
    /// applied.
    /// </summary>
    public StackWindow(List<Note> stack, INoteActions host)
    {
        Notes = stack;
        _host = host;

        _window = new Window { Title = StringTable.CachedString356() };
        _app = _window.AppWindow;
        _presenter = OverlappedPresenter.Create();
        _presenter.SetBorderAndTitleBar(hasBorder: true, hasTitleBar: false);
        _presenter.IsMaximizable = false;
        _presenter.IsMinimizable = false;
        _presenter.IsResizable = true;
        _app.SetPresenter(_presenter);
        _app.IsShownInSwitchers = false;
        _app.SetIcon(Path.Combine(AppContext.BaseDirectory, StringTable.CachedString318()));

        // The native handle is used for every SetWindowPos, DWM and capture-protection call in
        // this class.
        Hwnd = WinRT.Interop.WindowNative.GetWindowHandle(_window);

        _subclass = WindowProc;
        // Routes this window's messages through WindowProc, registered with subclass id 1.
        WindowInterop.SetWindowSubclass(Hwnd, _subclass, 1, UIntPtr.Zero);

        // _view is read when the event fires, so this keeps working after SelectNote swaps in a
        // new card.
        _window.Activated += (_, a) => _view.SetWindowActive(a.WindowActivationState != WindowActivationState.Deactivated);
        // Focus the editor on the first real activation after ShowAndActivate.
        _window.Activated += (_, a) =>
        {
            if (a.WindowActivationState == WindowActivationState.Deactivated || !_focusOnActivate) return;
            _focusOnActivate = false;
            _view.FocusEditor();
        };

        // Cancelling here keeps the window alive. The owner decides what closing means through
        // CloseRequested.
        _app.Closing += (_, a) =>
        {
            if (_closing) return;           // the real close, from CloseWindow
            a.Cancel = true;                // x is close, not destroy
            CloseRequested?.Invoke(this);
        };

        _pin = new Border
        {
            Width = PinSize,
            Height = PinSize,
            CornerRadius = new CornerRadius(PinSize / 2),
            Child = new FontIcon
            {
                Glyph = "\ue718",
                FontFamily = UiHelpers.IconFont,
                FontSize = 16,
                Foreground = new SolidColorBrush(UiHelpers.InkColor),
            },
            Visibility = Visibility.Collapsed,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
        };
        // On the pin, a press and release with no movement past the drag threshold expands the
        // stack; moving further drags the pin instead.
        Drag(_pin, Expand);
        ToolTipService.SetToolTip(_pin, Loc.Localize("pinHint"));

        // Not in `_flaps` and not gated on having tabs: it must be able to
        // show while the stack is down to its last note.
        var stickHereRow = UiHelpers.CreateColumnGrid(new[] { UiHelpers.Star, UiHelpers.Auto });
        UiHelpers.AddToGrid(stickHereRow, _restickText, 0, 0, 1, 1);
        UiHelpers.AddToGrid(stickHereRow, _stickHere, 0, 1, 1, 1);
        _restickBar = new Border
        {
            Child = stickHereRow,
            Padding = new Thickness(10, 6, 8, 6),
            Background = new SolidColorBrush(Color.FromArgb(255, 43, 108, 217)),
            Visibility = Visibility.Collapsed,
        };
        _restickText.Foreground = new SolidColorBrush(Colors.White);
        _stickHere.Click += (_, _) => _stickAction?.Invoke();

        // Rows: 0 restick bar, 1 tabs, 2 the card. The pin and drop ring span all three rows, so
        // they sit over everything.
        _root = UiHelpers.CreateRowGrid(new[] { UiHelpers.Auto, UiHelpers.Auto, UiHelpers.Star });
        _root.RequestedTheme = ElementTheme.Light;
        UiHelpers.AddToGrid(_root, _restickBar, 0, 0, 1, 1);
        UiHelpers.AddToGrid(_root, _flaps, 1, 0, 1, 1);

        // The flaps share the window's width out, so a real width change re-lays them.
        _root.SizeChanged += (_, e) =>
        {
            // The 1-pixel threshold skips sub-pixel jitter. A single-note stack has no tabs to
            // re-lay.
            if (Math.Abs(e.NewSize.Width - e.PreviousSize.Width) > 1 && Notes.Count > 1) BuildFlaps();
        };

        _view = BuildView();
        UiHelpers.AddToGrid(_root, _view, 2, 0, 1, 1);
        UiHelpers.AddToGrid(_root, _pin, 0, 0, 1, 3);
        UiHelpers.AddToGrid(_root, _dropRing, 0, 0, 1, 3);
        // The grips are found again later by type in SetCollapsed and hidden while collapsed.
        ResizeGrip.AttachGrips(_root, Hwnd, 3);

        _window.Content = _root;

        UpdateTopmost();
        // The root has no ActualWidth yet at this point, so this first build shares out
        // Anchor.Width instead.
        BuildFlaps();
        ApplyAppearance();
        UpdateNativePrivacy();

        // moveWindow is false because the window has not been placed yet; PlaceWindow already
        // sizes a collapsed anchor to the pin.
        if (Anchor.Collapsed) SetCollapsed(true, moveWindow: false);
    }

    private NoteCard BuildView()
    {
        // The card always edits the current Active note. Its drag zones get stripOnly, so controls
        // inside them keep their own clicks.
        var view = new NoteCard(Active, _host, false);
        foreach (var z in view.DragZones) Drag(z, null, stripOnly: true);
        // Lets a change such as the note's opacity re-pick the backdrop.
        view.AppearanceChanged += ApplyAppearance;
        return view;
    }

    // ---------------------------------------------------------------- material

    /// <summary>Picks the window's backdrop (acrylic glass, a transparent one
    /// for a see-through note, or none) and its corner rounding.</summary>
    public void ApplyAppearance()
    {
        var palette = ColorPalette.Current;
        // A collapsed anchor never gets glass or a transparent backdrop; the pin always uses the
        // plain path.
        bool glass = palette.IsGlassy && !Anchor.Collapsed;
        // 0.999 rather than 1 treats opacities that are only fractionally below 1 as opaque.
        bool flat = !glass && Active.Opacity < 0.999 && !Anchor.Collapsed;

        if (glass)
        {
            _root.RequestedTheme = palette.GlassLight ? ElementTheme.Light : ElementTheme.Dark;
            // The backdrop is replaced only when its type differs, so repeated calls don't
            // recreate it.
            if (_window.SystemBackdrop is not DesktopAcrylicBackdrop)
                _window.SystemBackdrop = new DesktopAcrylicBackdrop();
        }
        else
        {
            _root.RequestedTheme = ElementTheme.Light;
            if (flat)
            {
                if (_window.SystemBackdrop is not TransparentBackdrop)
                    _window.SystemBackdrop = new TransparentBackdrop();
            }
            else if (_window.SystemBackdrop != null)
            {
                _window.SystemBackdrop = null;
            }
        }

        // The window is frameless, so set the corner ourselves.
        int corner = palette.Radius <= 0 ? 1 : palette.Radius <= 8 ? 3 : 2;   // Square / Small / Round
        _ = DwmSetWindowAttribute(Hwnd, 33 /*DWMWA_WINDOW_CORNER_PREFERENCE*/, ref corner, 4);
    }

    public void RefreshPinSize()
    {
        // Mutates the existing pin so its place in the grid is kept.
        _pin.Width = _pin.Height = PinSize;
        _pin.CornerRadius = new CornerRadius(PinSize / 2);
        RefreshView();
        ApplyAppearance();

        // The collapsed window is the pin's size, so it has to be re-shaped.
        if (Anchor.Collapsed)
        {
            var r = WindowRect;
            // Example: a PinSize of 36 at scale 1.5 gives a 54-pixel square, with the top-left
            // corner kept.
            int d = (int)Math.Round(PinSize * Scale);
            WindowInterop.SetWindowPos(Hwnd, IntPtr.Zero, r.Left, r.Top, d, d, SwpNoZOrder | SwpNoActivate);
        }
    }

    // --------------------------------------------------------------- the stack

    public void SelectNote(int index)
    {
        // The old card is removed and a new one built for the newly active note in row 2.
        _active = Math.Clamp(index, 0, Notes.Count - 1);
        _root.Children.Remove(_view);
        _view = BuildView();
        UiHelpers.AddToGrid(_root, _view, 2, 0, 1, 1);
        // A new card would otherwise be visible over a collapsed pin.
        _view.Visibility = Anchor.Collapsed ? Visibility.Collapsed : Visibility.Visible;

        BuildFlaps();
        UpdateNativePrivacy();
    }

    /// <summary>Add a note as a new tab and switch to it.</summary>
    public void AddNote(Note n)
    {
        // The new tab becomes the active one.
        Notes.Add(n);
        SelectNote(Notes.Count - 1);
    }

    /// <summary>Take one note out of this stack. Returns false when the stack
    /// is now empty and its whole window should go.</summary>
    public bool RemoveNote(Note n)
    {
        // If the note is not in this stack, nothing changes; the result is true unless the stack
        // was already empty.
        int at = Notes.IndexOf(n);
        if (at < 0) return Notes.Count > 0;

        var wasAnchor = Anchor;
        Notes.RemoveAt(at);

        if (Notes.Count == 0) return false;

        // Example for the selection below: with 4 notes and _active 2, removing index 0 selects 1,
        // which is the same note; removing index 3 while it is active selects the new last tab, 2.
        if (at == 0)
        {
            // The anchor left: its geometry and its collapsedness stay with
            // the window, so inherit them back onto the new anchor.
            Notes[0].Collapsed = wasAnchor.Collapsed;
            Notes[0].Width     = wasAnchor.Width;
            Notes[0].Height    = wasAnchor.Height;
            Notes[0].OffsetX   = wasAnchor.OffsetX;
            Notes[0].OffsetY   = wasAnchor.OffsetY;
        }

        if (Notes.Count == 1)
            // A stack of one is no stack: dissolve it rather than keeping a
            // group id nothing else shares.
            Notes[0].StackID = null;

        // A tab removed before the active one shifts it down by one; clamping keeps _active in
        // range once a tab at or before the end has gone.
        SelectNote(Math.Min(at < _active ? _active - 1 : _active, Notes.Count - 1));
        return true;
    }

    /// <summary>
    /// A locked note shows a fixed localized label instead of its title, on tabs and in the
    /// overflow menu. An untitled note gets a localized format filled with its 1-based position.
    /// </summary>
    private static string TitleOf(Note n, int index)
    {
        if (!AppLock.IsNoteLocked(n))
        {
            if (!string.IsNullOrWhiteSpace(n.Title)) return n.Title.Trim();
            return Loc.Localize(StringTable.CachedString1099(), new object[] { index + 1 });
        }
        return Loc.Localize(StringTable.CachedString313());
    }

    /// <summary>
    /// Rebuilds every tab from scratch, so the labels, colours, opacity and overflow always match
    /// the current Notes and _active.
    /// </summary>
    private void BuildFlaps()
    {
        _flaps.Children.Clear();
        // No tab row for a single note or a collapsed anchor.
        _flaps.Visibility = Notes.Count > 1 && !Anchor.Collapsed ? Visibility.Visible : Visibility.Collapsed;
        // The strip behind the tabs is the active note's colour, scaled by 0.92.
        _flaps.Background = new SolidColorBrush(
            UiHelpers.ScaleColor(UiHelpers.ParseColor(Active.ColorHex), 0.92));

        if (Notes.Count < 2) return;

        // There is one window's worth of width to share out, and every tab
        // shrinks (down to a floor) before any of them runs off the edge.
        double width = Math.Max(0, (_root.ActualWidth > 0 ? _root.ActualWidth : Anchor.Width) - 12);
        int n = Notes.Count;
        // A row that cannot fit even the floor renders the tabs around the
        // active one and an overflow flap listing them all.
        const double floor = 40, gap = 2;
        // Example: a width of 388 with 4 notes gives (388 - 6) / 4 = 95.5 per tab. With 12 notes
        // it gives 30.5, which is clamped up to the 40 floor.
        double tabWidth = Math.Clamp((width - (n - 1) * gap) / n, floor, 110);

        var visible = Enumerable.Range(0, n).ToList();
        // Example: 12 tabs need 12 × 40 + 11 × 2 = 502, which exceeds 388, so the row overflows.
        if (n * floor + (n - 1) * gap > width)
        {
            // Example: (388 - 30) / 42 = 8.5, which truncates to room 8. The Max keeps at least
            // one tab.
            int room = Math.Max(1, (int)((width - 30) / (floor + gap)));   // 30 reserves the overflow flap
            // Centres the window of tabs on the active one without running past either end.
            // Example: with _active 10 and n 12, first is clamp(6, 0, 4) = 4, so tabs 4 to 11
            // show.
            int first = Math.Clamp(_active - room / 2, 0, Math.Max(0, n - room));
            visible = Enumerable.Range(first, Math.Min(room, n - first)).ToList();
            tabWidth = floor;
        }

        foreach (int i in visible)
        {
            int index = i;     // per-iteration capture for the closures below
            var note = Notes[i];
            string name = TitleOf(note, i);
            // A title is shown only on tabs at least 64 wide; narrower tabs show their 1-based
            // number.
            string label = tabWidth >= 64 ? name : $"{i + 1}";

            var flap = new Button
            {
                Content = new TextBlock { Text = label, FontSize = 11, TextTrimming = TextTrimming.CharacterEllipsis },
                Width = tabWidth,
                Padding = new Thickness(6, 2, 6, 3),
                MinHeight = 0,
                MinWidth = 0,
                CornerRadius = new CornerRadius(6, 6, 0, 0),

                // A flap keeps its own note's colour: that is how you tell
                // the tabs apart without reading the title.
                Background = UiHelpers.CreateBrushFromHex(note.ColorHex),
                BorderThickness = new Thickness(0),
                Opacity = i == _active ? 1.0 : 0.6,
            };
            ToolTipService.SetToolTip(flap, Loc.Localize("tabHint", name));
            AutomationProperties.SetName(flap, name);
            // index is the loop's copy, so each flap selects its own tab.
            flap.Click += (_, _) => SelectNote(index);

            // Not constrained to the root bounds, so the menu can extend past a small note window.
            var contextMenu = new MenuFlyout { ShouldConstrainToRootBounds = false };
            contextMenu.Items.Add(UiHelpers.CreateMenuItem(
                Loc.Localize(StringTable.CachedString1101()), () => _host.DetachCard(this, note), null, true));
            flap.ContextFlyout = contextMenu;
            _flaps.Children.Add(flap);
        }

        // Added only when some tabs were left out; it fills the 30 reserved above.
        if (visible.Count < n)
        {
            var overflow = new Button
            {
                Content = new TextBlock { Text = "»", FontSize = 12 },
                Width = 30,
                Padding = new Thickness(0, 1, 0, 3),
                MinHeight = 0,
                MinWidth = 0,
                BorderThickness = new Thickness(0),
                Background = new SolidColorBrush(Colors.Transparent),
            };
            ToolTipService.SetToolTip(overflow, Loc.Plural("stackMore", n - visible.Count));
            AutomationProperties.SetName(overflow, Loc.Localize("stackAll"));

            var menu = new MenuFlyout { ShouldConstrainToRootBounds = false };
            // Lists every note, including the ones already visible, with the active one in
            // semibold.
            for (int i = 0; i < n; i++)
            {
                int index = i;
                var item = UiHelpers.CreateMenuItem(
                    $"{i + 1}{StringTable.CachedString1105()}{TitleOf(Notes[i], i)}", () => SelectNote(index), null, true);
                if (i == _active) item.FontWeight = FontWeights.SemiBold;
                menu.Items.Add(item);
            }
            overflow.Flyout = menu;
            _flaps.Children.Add(overflow);
        }
    }

    // ------------------------------------------------------------- the window

    public void ShowInactive()
    {
        // Idempotent: a second call does nothing while the window is shown.
        if (IsShown) return;
        _app.Show(false);
        IsShown = true;
    }

    public void ShowAndActivate()
    {
        // Set before showing, so the Activated handler that focuses the editor sees it.
        _focusOnActivate = true;
        _app.Show(true);
        _window.Activate();
        WindowInterop.ForceForeground(Hwnd);
        IsShown = true;
    }

    public void Hide()
    {
        if (!IsShown) return;
        _app.Hide();
        IsShown = false;
    }

    public double Scale => WindowInterop.GetDpiScale(Hwnd);

    /// <summary>
    /// left and top are in physical pixels; the anchor's size, or the pin's, is in DIPs and
    /// multiplied by scale. The topmost state is reasserted in the same call.
    /// </summary>
    public void PlaceWindow(int left, int top, double scale)
    {
        bool collapsed = Anchor.Collapsed;
        int width = (int)Math.Round((collapsed ? PinSize : Anchor.Width) * scale);
        int height = (int)Math.Round((collapsed ? PinSize : Anchor.Height) * scale);
        nint insertAfter = _presenter.IsAlwaysOnTop ? WindowInterop.HWND_TOPMOST : WindowInterop.HWND_NOTOPMOST;
        WindowInterop.SetWindowPos(Hwnd, insertAfter, left, top, width, height, SwpNoActivate);
    }

    /// <summary>Widen the anchor to <paramref name="width"/> for the tour,
    /// remembering the width to go back to. Only ever widens.</summary>
    public bool WidenForTour(double width)
    {
        // Never shrinks the window, and never resizes a collapsed pin.
        if (Anchor.Width >= width || Anchor.Collapsed) return false;
        _widthBeforeTour ??= Anchor.Width;
        Anchor.Width = width;
        var r = WindowRect;
        PlaceWindow(r.Left, r.Top, Scale);
        return true;
    }

    /// <summary>Undo <see cref="WidenForTour"/>. Harmless when it never applied.</summary>
    public void RestoreWidthAfterTour()
    {
        // Does nothing unless WidenForTour changed the width.
        if (_widthBeforeTour is not double w) return;
        _widthBeforeTour = null;
        Anchor.Width = w;
        var r = WindowRect;
        PlaceWindow(r.Left, r.Top, Scale);
    }

    /// <summary>
    /// Read fresh from the OS on each access, in physical pixels.
    /// </summary>
    public WindowInterop.NativeRect WindowRect
    {
        get
        {
            WindowInterop.GetWindowRect(Hwnd, out var rect);
            return rect;
        }
    }

    public void UpdateTopmost()
    {
        // The window stays in normal z-order only when the anchor is anchorless, not set to float
        // on top, and no restick is running.
        _presenter.IsAlwaysOnTop = Resticking || !Anchor.Anchorless || Anchor.FloatOnTop;
    }

    public void SendToBottom()
    {
        WindowInterop.SetWindowPos(Hwnd, new IntPtr(1) /*HWND_BOTTOM*/, 0, 0, 0, 0, SwpNoSize | SwpNoMove | SwpNoActivate);
    }

    public void ReapplyZOrder()
    {
        // A zero handle is HWND_TOP, which raises a non-topmost window within the normal band.
        WindowInterop.SetWindowPos(Hwnd, _presenter.IsAlwaysOnTop ? WindowInterop.HWND_TOPMOST : IntPtr.Zero,
            0, 0, 0, 0, SwpNoSize | SwpNoMove | SwpNoActivate);
    }

    /// <summary>
    /// Reloads the card's content and the tabs. Use RefreshContent when only the privacy cover and
    /// the tab labels change.
    /// </summary>
    public void RefreshView()
    {
        _view.LoadNote();
        BuildFlaps();
        _pin.Background = UiHelpers.CreateBrushFromHex(Anchor.ColorHex);
        UpdateNativePrivacy();
    }

    public void RefreshContent()
    {
        _view.UpdatePrivacyCover();
        BuildFlaps();
        UpdateNativePrivacy();
    }

    /// <summary>Keeps the window out of screen captures while any of its notes is private.</summary>
    public void UpdateNativePrivacy()
    {
        // Any single private note is enough to exclude the whole window.
        CaptureProtection.SetCaptureExcluded(Hwnd, Notes.Any(n => n.IsPrivate));
    }

    public void CloseWindow()
    {
        // Must be set before Close, or the Closing handler would cancel it.
        _closing = true;
        _window.Close();
    }

    public void Collapse()
    {
        // Both Collapse and Expand do nothing when already in the requested state. Only Expand
        // reports the change to the host.
        if (Anchor.Collapsed) return;
        Anchor.Collapsed = true;
        SetCollapsed(true, moveWindow: true);
    }

    public void Expand()
    {
        if (!Anchor.Collapsed) return;
        Anchor.Collapsed = false;
        SetCollapsed(false, moveWindow: true);
        _host.ApplyChange(Anchor, _view);
    }

    /// <summary>
    /// Sets the UI state first, then the native frame. The window's size changes only when
    /// moveWindow is true.
    /// </summary>
    private void SetCollapsed(bool collapsed, bool moveWindow)
    {
        _pin.Background = UiHelpers.CreateBrushFromHex(Anchor.ColorHex);
        _pin.Visibility = collapsed ? Visibility.Visible : Visibility.Collapsed;
        _view.Visibility = collapsed ? Visibility.Collapsed : Visibility.Visible;
        _flaps.Visibility = !collapsed && Notes.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        foreach (var grip in _root.Children.OfType<ResizeGrip>())
            grip.Visibility = collapsed ? Visibility.Collapsed : Visibility.Visible;

        // A collapsed pin has no border and cannot be resized.
        _presenter.SetBorderAndTitleBar(!collapsed, false);
        _presenter.IsResizable = !collapsed;
        if (!moveWindow) return;

        // Resize to the pin, or back to the anchor's size.
        var r = WindowRect;
        double scale = Scale;
        int width = (int)Math.Round((collapsed ? PinSize : Anchor.Width) * scale);
        int height = (int)Math.Round((collapsed ? PinSize : Anchor.Height) * scale);
        // Keeps the top-left corner fixed and resizes around it.
        WindowInterop.SetWindowPos(Hwnd, IntPtr.Zero, r.Left, r.Top, width, height, SwpNoZOrder | SwpNoActivate);
    }

    /// <summary>
    /// Called with no text, it shows a default label. A null stickAction hides the Stick here
    /// button.
    /// </summary>
    public void SetResticking(bool on, string? text = null, Action? stickAction = null)
    {
        Resticking = on;
        _restickBar.Visibility = on ? Visibility.Visible : Visibility.Collapsed;
        _restickText.Text = text ?? StringTable.CachedString117();
        _stickAction = stickAction;
        _stickHere.Visibility = stickAction == null ? Visibility.Collapsed : Visibility.Visible;
        UpdateTopmost();
    }

    public void SetDropRingVisible(bool visible)
    {
        _dropRing.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
    }

    // ------------------------------------------------------------------- drag

    /// <summary>Moves the window by hand: the press records the cursor and the
    /// window's rect, a move past the system drag threshold starts dragging,
    /// and a release without a drag is a click.</summary>
    private void Drag(UIElement element, Action? onClick, bool stripOnly = false)
    {
        // Each element that calls Drag gets its own state, captured by the handlers below.
        WindowInterop.NativePoint? pressedAt = null;
        WindowInterop.NativeRect startRect = default;
        bool dragging = false;

        element.PointerPressed += (sender, args) =>
        {
            // On a strip, controls take their own clicks.
            if (stripOnly && Interactive(args.OriginalSource as DependencyObject, (DependencyObject)sender))
                return;

            if (!args.GetCurrentPoint(element).Properties.IsLeftButtonPressed) return;
            // If pointer capture fails, the press is ignored, so no drag or click follows.
            if (!element.CapturePointer(args.Pointer)) return;
            args.Handled = true;
            // Uses screen coordinates, because the element moves with the window during the drag.
            WindowInterop.GetCursorPos(out var cursor);
            pressedAt = cursor;
            startRect = WindowRect;
            dragging = false;
        };

        element.PointerMoved += (_, args) =>
        {
            if (pressedAt is not { } pressed) return;
            args.Handled = true;

            WindowInterop.GetCursorPos(out var now);
            int dx = now.X - pressed.X, dy = now.Y - pressed.Y;

            if (!dragging)
            {
                // The threshold is at least 4 pixels. Example: with a system drag width of 4, a
                // 3-pixel move is ignored and a 5-pixel move starts dragging.
                int slop = Math.Max(4, WindowInterop.GetSystemMetrics(68 /*SM_CXDRAG*/));
                if (Math.Abs(dx) < slop && Math.Abs(dy) < slop) return;
                dragging = true;
                UserDragging = true;
            }

            // Offsets from the rect recorded at the press rather than moving step by step, so the
            // window cannot drift away from the cursor.
            WindowInterop.SetWindowPos(Hwnd, IntPtr.Zero, startRect.Left + dx, startRect.Top + dy, 0, 0,
                SwpNoSize | SwpNoZOrder | SwpNoActivate);
            // Lets the host update drop highlighting while the window moves.
            _host.UpdateDropTarget(this);
        };

        // Clears pressedAt first, so a second call from capture loss returns at once.
        void Finish(bool release)
        {
            if (!pressedAt.HasValue) return;
            pressedAt = null;

            if (dragging)
            {
                dragging = false;
                UserDragging = false;
                // If the host takes the drop, nothing is saved here. Otherwise the new position is
                // saved.
                if (!_host.TryDropOnTarget(this))
                {
                    PersistGeometry();
                    return;
                }
            }
            else if (release)
            {
                onClick?.Invoke();
            }
        }

        element.PointerReleased += (_, args) =>
        {
            if (!pressedAt.HasValue) return;
            args.Handled = true;
            Finish(release: true);
            // Releasing capture raises PointerCaptureLost, but Finish already ran, so that second
            // call does nothing.
            element.ReleasePointerCapture(args.Pointer);
        };
        // A cancelled press completes nothing: only a release clicks.
        element.PointerCaptureLost += (_, _) => Finish(release: false);
    }

    /// <summary>
    /// Returns true if any control lies between the element that was hit and the zone, which means
    /// the press belongs to that control.
    /// </summary>
    private static bool Interactive(DependencyObject? hit, DependencyObject zone)
    {
        // Walk up to the zone only.
        for (DependencyObject? d = hit; d != null && d != zone; d = VisualTreeHelper.GetParent(d))
            if (d is Control) return true;
        return false;
    }

    /// <summary>
    /// Converts the physical rect to DIPs. Example: 450 pixels at scale 1.5 stores 300. A collapsed
    /// anchor keeps its size, since the window is only pin-sized.
    /// </summary>
    private void PersistGeometry()
    {
        if (!Anchor.Collapsed)
        {
            double scale = Scale;
            var r = WindowRect;
            Anchor.Width = Math.Round((r.Right - r.Left) / scale);
            Anchor.Height = Math.Round((r.Bottom - r.Top) / scale);
        }
        UserMoved?.Invoke(this);
    }

    private nint WindowProc(nint hwnd, uint msg, nint wParam, nint lParam, nuint id, nuint data)
    {
        if (msg == WM_EXITSIZEMOVE)
        {
            // Queued at low priority rather than saving inside the message handler itself.
            _window.DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () => PersistGeometry());
        }
        else if (msg == WM_GETMINMAXINFO)
        {
            // Lets the default handling fill the structure first, then overrides only the minimum
            // track size.
            nint result = WindowInterop.DefSubclassProc(hwnd, msg, wParam, lParam);
            var info = Marshal.PtrToStructure<MinMaxInfo>(lParam);
            double scale = Scale;
            // Example: at scale 1.5 an expanded window gets at least 300 pixels of width, and a
            // height of the larger of 120 and the tab row plus the card's minimum useful height.
            int minWidth = (int)((Anchor.Collapsed ? PinSize : 200) * scale);
            double flapsHeight = _flaps.Visibility == Visibility.Visible ? _flaps.ActualHeight : 0;
            int minHeight = (int)((Anchor.Collapsed ? PinSize : Math.Max(120, flapsHeight + _view.MinUsefulHeight)) * scale);
            info.MinTrackSize = new WindowInterop.NativePoint { X = minWidth, Y = minHeight };
            // Writes the change back into the OS-owned buffer pointed to by lParam.
            Marshal.StructureToPtr(info, lParam, false);
            return result;
        }
        return WindowInterop.DefSubclassProc(hwnd, msg, wParam, lParam);
    }

    /// <summary>
    /// Mirrors the Win32 MINMAXINFO layout: five points in this order. The order must not change,
    /// because the structure is marshalled directly from lParam.
    /// </summary>
    private struct MinMaxInfo
    {
        public WindowInterop.NativePoint Reserved;
        public WindowInterop.NativePoint MaxSize;
        public WindowInterop.NativePoint MaxPosition;
        public WindowInterop.NativePoint MinTrackSize;
        public WindowInterop.NativePoint MaxTrackSize;
    }
}
