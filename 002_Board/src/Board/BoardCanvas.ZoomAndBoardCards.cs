/*
 * Handles zooming and panning the board canvas, its keyboard shortcuts, and building the cards
 * that stand for sub-boards and single notes. Zoom changes go through ZoomTo or FitToContent,
 * which both call ChangeView on _scroll and refresh _zoomLabel, while RefreshLayout re-derives the
 * content width and, in free layout, the wall, links and overlay. BuildBoardCard and
 * BuildTitleStrip build a Border per card, give it a tooltip, an automation name and a context
 * menu, then pass it to the same drag, attach and pointer-handler helpers. Board surfaces are
 * recorded in _boardSurfaces so HighlightBoard can later recolour them, and _cardBorders is
 * searched by FindCardAt for hit tests in overlay coordinates.
 */
#nullable enable
using System;
using System.Linq;
using System.Numerics;
using App.Resources;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Shell;
using TackNote;
using Windows.Foundation;
using Windows.System;
using Windows.UI;

namespace Board;

internal sealed partial class BoardCanvas
{
    // ---- space: pan, zoom, fit ----

    private void StepZoom(int direction)
    {
        double cur = _scroll.ZoomFactor;
        // The 0.01 tolerance skips the step that shows as the current zoom, since ZoomFactor is a
        // float and may not match a step exactly. Casting to double? makes "no further step" come
        // back as null rather than 0.
        var near = new ZoomThreshold { Threshold = cur };
        // A positive direction takes the first entry in ZoomSteps order that passes the
        // above-threshold test, and any other direction takes the last entry that passes the
        // below-threshold test.
        double? next = direction > 0 ? ZoomSteps.Cast<double?>().FirstOrDefault(near.IsAboveThreshold)
                                     : ZoomSteps.Cast<double?>().LastOrDefault(near.IsBelowThreshold);
        // When no step exists in that direction, the zoom stays as it is.
        if (next is double n) ZoomTo(n);
    }

    /// <summary>
    /// Keeps the content point at the viewport centre under the centre after zooming. For example,
    /// at zoom 2 with offset 400 and viewport width 800, cx is 400, and zooming to 1 gives offset
    /// 400 - 400 = 0.
    /// </summary>
    private void ZoomTo(double target)
    {
        double zoom = _scroll.ZoomFactor;
        double vw = _scroll.ViewportWidth, vh = _scroll.ViewportHeight;
        double cx = (_scroll.HorizontalOffset + vw / 2) / zoom; // point under the viewport centre
        double cy = (_scroll.VerticalOffset + vh / 2) / zoom;
        // Offsets are clamped at 0 because ChangeView cannot scroll before the content origin.
        _scroll.ChangeView(Math.Max(0, cx * target - vw / 2), Math.Max(0, cy * target - vh / 2),
            (float)target, disableAnimation: true);
        if (_zoomLabel != null) _zoomLabel.Text = Math.Round(target * 100) + "%";
    }

    private void FitToContent()
    {
        Rect bounds;
        // In free layout, the bounds are the box around every visible card plus a 40-unit margin
        // on each side, shifted by the content padding. Otherwise the whole content element is
        // used, with each side at least 1 to keep the division below finite.
        if (FreeLayout && _rects.Count > 0)
        {
            var rs = _rects.Where(IsCardVisible).Select(kv => kv.Value).ToList();
            // If every card is hidden, there is nothing to fit, so the view is left unchanged.
            if (rs.Count == 0) return;
            bounds = new Rect(rs.Min(r => r.X) + _content.Padding.Left - 40,
                              rs.Min(r => r.Y) + _content.Padding.Top - 40,
                              rs.Max(r => r.Right) - rs.Min(r => r.X) + 80,
                              rs.Max(r => r.Bottom) - rs.Min(r => r.Y) + 80);
        }
        else
            bounds = new Rect(0, 0, Math.Max(1, _content.ActualWidth), Math.Max(1, _content.ActualHeight));
        double vw = _scroll.ViewportWidth, vh = _scroll.ViewportHeight;
        // The viewport has no size before layout, and dividing by it would give a zoom of 0 or
        // infinity.
        if (vw <= 0 || vh <= 0) return;
        // Takes the smaller of the two ratios so both axes fit. For example, a 1000x600 viewport
        // and 2000x600 bounds give min(0.5, 1) = 0.5. Free layout may zoom in to 3x, but other
        // layouts never go past 1x, and no layout goes below 0.2x.
        double z = Math.Clamp(Math.Min(vw / bounds.Width, vh / bounds.Height), 0.2, FreeLayout ? 3 : 1);
        _scroll.ChangeView(Math.Max(0, bounds.X * z), Math.Max(0, bounds.Y * z),
            (float)z, disableAnimation: true);
        if (_zoomLabel != null) _zoomLabel.Text = Math.Round(z * 100) + "%";
    }

    private void RefreshLayout()
    {
        // Called after the zoom or viewport changes, so the label, the content width and the
        // free-layout wall stay in step with the scroller.
        if (_zoomLabel != null) _zoomLabel.Text = FormatZoomText();
        ApplyContentWidth();
        if (FreeLayout) { UpdateWallSize(); DrawLinks(); RedrawOverlay(); }
    }

    /// <summary>Cards reflow to fill the window exactly (100% zoom) rather than sitting in a
    /// fixed-width strip.</summary>
    private void ApplyContentWidth()
    {
        // Free layout sizes itself, so any width set earlier in flowing layout has to be cleared.
        if (FreeLayout)
        {
            _content.ClearValue(FrameworkElement.WidthProperty);
            return;
        }
        double zoom = _scroll.ZoomFactor;
        // At about 100% zoom, or before the viewport is measured, the width follows the layout.
        // Otherwise the width is set so that zoomed content spans the viewport: viewport 1000 at
        // zoom 0.5 gives width 2000, and the width never drops below 200.
        if (Math.Abs(zoom - 1) < 0.01 || _scroll.ViewportWidth <= 0) _content.ClearValue(FrameworkElement.WidthProperty);
        else _content.Width = Math.Max(200, _scroll.ViewportWidth / zoom);
    }

    // ---- keys ----

    private bool IsTextInputFocused()
    {
        // Focus is looked up through the window content's XamlRoot.
        object focused = FocusManager.GetFocusedElement(_window.Content.XamlRoot);
        return focused is TextBox or RichEditBox or PasswordBox or ComboBox;
    }

    /// <summary>Keyboard shortcuts for going back, zoom, editing and adding cards.
    /// Shortcuts are ignored while a text field has focus.</summary>
    private bool HandleKeyDown(VirtualKey key)
    {
        // Returning false leaves the key unhandled for other handlers. Shortcuts are off entirely
        // while the trash view is shown.
        if (_filter is TrashFilter || IsTextInputFocused()) return false;
        bool ctrl = IsKeyDown(VirtualKey.Control), alt = IsKeyDown(VirtualKey.Menu), shift = IsKeyDown(VirtualKey.Shift);
        switch (key)
        {
            // Escape and Alt+Up both leave the current board, and they only apply when a board is
            // open.
            case VirtualKey.Escape when _currentBoard is { } && !ctrl && !alt:
                GoBackBoard();
                return true;
            case VirtualKey.Up when alt && !ctrl && _currentBoard is { }:
                GoBackBoard();
                return true;
            case VirtualKey.Add or (VirtualKey)187 when ctrl:
                StepZoom(1);
                return true;
            case VirtualKey.Subtract or (VirtualKey)189 when ctrl:
                StepZoom(-1);
                return true;
            case VirtualKey.Number0 or VirtualKey.NumberPad0 when ctrl:
                // Ctrl+Alt+0 resets to exactly 100%, and plain Ctrl+0 fits the content.
                if (alt) ZoomTo(1); else FitToContent();
                return true;
            case VirtualKey.T when ctrl && alt:
                // The result of the arrange attempt is returned, so the key stays unhandled when
                // nothing was arranged.
                return TryArrangeFromSelection();
            case VirtualKey.Tab when !ctrl && !alt && !shift:
                // Tab and Enter add a neighbouring card only with no modifiers. The two keys
                // differ only in the flag passed.
                return AddAdjacentCard(false);
            case VirtualKey.Enter when !ctrl && !alt && !shift:
                return AddAdjacentCard(true);
        }
        return false;
    }

    /// <summary>
    /// Walks up the visual tree from the event source and reports true if any element before root
    /// is an input control. The root itself is never tested, and the walk stops at null when root
    /// is not an ancestor.
    /// </summary>
    private static bool IsInsideEditor(DependencyObject source, DependencyObject root)
    {
        for (var current = source; current != null && current != root;
             current = VisualTreeHelper.GetParent(current))
            if (current is TextBox or RichEditBox or ButtonBase or ComboBox or PasswordBox or Slider) return true;
        return false;
    }

    // ---- rendering ----

    private Color GetBoardBackground() => Prefs.Current.BoardBackground switch
    {
        "paper" => Color.FromArgb(255, 217, 209, 197),
        "alabaster" => Color.FromArgb(255, 250, 250, 248),
        "graphite" => Color.FromArgb(255, 34, 33, 32),
        _ => Color.FromArgb(255, 201, 168, 119),
    };

    private FrameworkElement BuildBoardCard(Note board)
    {
        // The handler carries the board and the current board ids for the event callbacks wired
        // below, and it also decides which notes count as members.
        var handler = new BoardCardHandler { View = this, board = board, boards = _manager.GetBoardIds() };
        var members = _manager.Notes.Where(handler.IsOnBoard).ToList();
        // The flag is only ever set to true here, never cleared.
        if (AppLock.Unlocked && members.Any(CachedDelegates.Instance.IsPrivateNote))
            _privateOnBoardCards = true;
        string title = GetDisplayTitle(handler.board);
        var (width, height) = CardSize;

        var surface = new Border { CornerRadius = new CornerRadius(6), Background = new SolidColorBrush(GetBoardBackground()) };
        // Registered by board id so HighlightBoard can later swap this surface's background.
        _boardSurfaces[handler.board.Id] = surface;
        var layout = UiHelpers.CreateRowGrid(new[] { UiHelpers.Auto, UiHelpers.Star });

        var header = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        header.Children.Add(new FontIcon
        {
            Glyph = StringTable.CachedString289(), FontFamily = UiHelpers.IconFont, FontSize = 11,
            Foreground = new SolidColorBrush(Microsoft.UI.Colors.White),
        });
        header.Children.Add(new TextBlock
        {
            Text = title, FontSize = 12, FontWeight = FontWeights.Bold,
            Foreground = new SolidColorBrush(Microsoft.UI.Colors.White),
            TextTrimming = TextTrimming.CharacterEllipsis, MaxWidth = Math.Max(40, width - 90),
        });
        header.Children.Add(new TextBlock
        {
            Text = members.Count.ToString(), FontSize = 11,
            Foreground = new SolidColorBrush(Color.FromArgb(179, 255, 255, 255)),
            VerticalAlignment = VerticalAlignment.Center,
        });
        UiHelpers.AddToGrid(layout, new Border
        {
            Child = header, Background = new SolidColorBrush(Color.FromArgb(179, 31, 31, 31)),
            CornerRadius = new CornerRadius(9), Padding = new Thickness(9, 3, 10, 4),
            Margin = new Thickness(8, 8, 8, 0), HorizontalAlignment = HorizontalAlignment.Left,
        }, 0, 0, 1, 1);

        // The preview row is only built when the card is taller than 82, since the header and
        // margins take about 52.
        if (height - 52 > 30)
        {
            if (members.Count == 0)
            {
                UiHelpers.AddToGrid(layout, new TextBlock
                {
                    Text = Loc.Localize(StringTable.CachedString290()), FontSize = 11, Opacity = 0.65,
                    Foreground = inkBrush, Margin = new Thickness(12, 10, 10, 0), TextWrapping = TextWrapping.Wrap,
                }, 1, 0, 1, 1);
            }
            else
            {
                var preview = new Grid { Margin = new Thickness(10), ColumnSpacing = 8, RowSpacing = 8 };
                for (int c = 0; c < 3; c++) preview.ColumnDefinitions.Add(new ColumnDefinition { Width = UiHelpers.Star });
                for (int r = 0; r < 2; r++) preview.RowDefinitions.Add(new RowDefinition { Height = UiHelpers.Star });
                // Shows at most six chips in a 3x2 grid, placing chip i at row i / 3 and column i
                // % 3.
                var shown = members.Take(6).ToList();
                for (int i = 0; i < shown.Count; i++)
                {
                    // When members are hidden, the last slot becomes a count chip covering itself
                    // and the unshown ones. For example, 10 members show five chips plus a count
                    // of 10 - 6 + 1 = 5. With exactly six members, no count chip appears.
                    int overflow = i == shown.Count - 1 && members.Count > shown.Count ? members.Count - shown.Count + 1 : 0;
                    UiHelpers.AddToGrid(preview, BuildNoteChip(shown[i], overflow), i / 3, i % 3, 1, 1);
                }
                UiHelpers.AddToGrid(layout, preview, 1, 0, 1, 1);
            }
        }
        surface.Child = layout;

        var card = new Border
        {
            Width = width, Height = height, CornerRadius = new CornerRadius(10), Padding = new Thickness(6),
            Background = new SolidColorBrush(Color.FromArgb(235, 46, 46, 46)), Child = surface,
            Translation = new Vector3(0, 0, 16), Shadow = new ThemeShadow(),
        };
        ToolTipService.SetToolTip(card, Loc.Localize(StringTable.CachedString291(), new object[] { title }));
        AutomationProperties.SetName(card, title);
        card.DoubleTapped += handler.OnDoubleTapped;

        var menu = new MenuFlyout();
        menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString292()), handler.OpenCard, null, true));
        menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString293()), handler.RenameBoard, null, true));
        menu.Items.Add(new MenuFlyoutSeparator());
        menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString294()), handler.DeleteBoard, null, true));
        card.ContextFlyout = menu;

        card.AllowDrop = true;
        card.DragOver += handler.OnDragOver;
        card.DragLeave += handler.OnDragLeave;
        card.Drop += handler.OnCardDrop;

        // Every card, board or note, passes through the same drag, attach and pointer-handler
        // helpers.
        EnableCardDrag(card, handler.board, card);
        AttachCard(card, handler.board);
        AttachCardHandlers(card, handler.board);
        return card;
    }

    private FrameworkElement BuildNoteChip(Note note, int overflow)
    {
        // Board chips have a dark background, so they use white text, while note chips use
        // translucent black over the note's own colour.
        Color ink = note.IsBoard ? Microsoft.UI.Colors.White : Color.FromArgb(199, 0, 0, 0);
        string text;
        // A positive overflow turns the chip into a bold, centred count, and the note's content is
        // not shown.
        if (overflow <= 0)
        {
            if (!AppLock.IsNoteLocked(note))
            {
                string prefix = note.IsBoard ? StringTable.CachedString295() : StringTable.CachedString117();
                // A blank title falls back to the first non-blank line of the note text, and then
                // to a fixed string if the text has none. Locked notes show only a placeholder.
                string name = note.Title.Trim().Length <= 0
                    ? note.Text.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? StringTable.CachedString117()
                    : note.Title.Trim();
                text = prefix + name;
            }
            else
                text = Loc.Localize(StringTable.CachedString296());
        }
        else
            text = StringTable.CachedString297() + overflow;

        return new Border
        {
            CornerRadius = new CornerRadius(3), Padding = new Thickness(4, 3, 4, 3),
            Background = new SolidColorBrush(note.IsBoard ? Color.FromArgb(255, 56, 56, 56) : UiHelpers.ParseColor(note.ColorHex)),
            Translation = new Vector3(0, 0, 4), Shadow = new ThemeShadow(),
            Child = new TextBlock
            {
                Text = text, FontSize = overflow > 0 ? 13 : 9.5,
                FontWeight = overflow > 0 ? FontWeights.Bold : FontWeights.Medium,
                Foreground = new SolidColorBrush(ink), TextWrapping = TextWrapping.Wrap,
                TextTrimming = TextTrimming.CharacterEllipsis,
                HorizontalAlignment = overflow > 0 ? HorizontalAlignment.Center : HorizontalAlignment.Left,
                VerticalAlignment = overflow > 0 ? VerticalAlignment.Center : VerticalAlignment.Top,
            },
        };
    }

    private void HighlightBoard(Guid id, bool active)
    {
        // Ids with no surface built yet are ignored. Deactivating restores the current preference
        // colour rather than a stored one.
        if (_boardSurfaces.TryGetValue(id, out var b))
            b.Background = new SolidColorBrush(active ? UiHelpers.WithOpacity(Accent, 0.35) : GetBoardBackground());
    }

    private FrameworkElement BuildTitleStrip(Note note)
    {
        var handler = new NoteOpenHandler { View = this, note = note };
        var (width, height) = CardSize;
        // Uses the same title rule as note chips, but without a prefix and with a localized
        // fallback.
        string title;
        if (!AppLock.IsNoteLocked(handler.note))
            title = handler.note.Title.Trim().Length <= 0
                ? handler.note.Text.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? Loc.Localize(StringTable.CachedString298())
                : handler.note.Title.Trim();
        else
            title = Loc.Localize(StringTable.CachedString296());

        var card = new Border
        {
            Width = width, Height = height, CornerRadius = new CornerRadius(9),
            Background = new SolidColorBrush(UiHelpers.ParseColor(handler.note.ColorHex)),
            Translation = new Vector3(0, 0, 12), Shadow = new ThemeShadow(),
            Child = new TextBlock
            {
                Text = title, FontSize = 13, FontWeight = FontWeights.SemiBold,
                Foreground = new SolidColorBrush(Color.FromArgb(209, 0, 0, 0)),
                TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(12, 0, 12, 0),
            },
        };
        ToolTipService.SetToolTip(card, title);
        AutomationProperties.SetName(card, title);
        card.DoubleTapped += handler.OnNoteDoubleTapped;
        card.ContextFlyout = BuildCardMenu(handler.note);
        EnableCardDrag(card, handler.note, card);
        AttachCard(card, handler.note);
        AttachCardHandlers(card, handler.note);
        return card;
    }

    /// <summary>
    /// Registered with handledEventsToo so the link-drag handler still sees pointer events after
    /// another handler on the card has marked them handled. Capture loss is also handled so a drag
    /// interrupted without a release still reaches the handler.
    /// </summary>
    private void AttachCardHandlers(Border card, Note note)
    {
        var drag = new CardLinkDragHandler { card = card, View = this, note = note };
        drag.card.AddHandler(UIElement.PointerPressedEvent, new PointerEventHandler(drag.OnPointerPressed), handledEventsToo: true);
        drag.card.AddHandler(UIElement.PointerMovedEvent,   new PointerEventHandler(drag.OnPointerMoved),   handledEventsToo: true);
        drag.card.AddHandler(UIElement.PointerReleasedEvent,new PointerEventHandler(drag.OnPointerReleased),handledEventsToo: true);
        drag.card.PointerCaptureLost += drag.OnPointerCaptureLost;
    }

    /// <summary>
    /// Maps the card's own rectangle into _overlay coordinates so it can be compared with points
    /// measured on the overlay.
    /// </summary>
    private Rect GetOverlayBounds(FrameworkElement card) =>
        card.TransformToVisual(_overlay).TransformBounds(new Rect(0, 0, card.ActualWidth, card.ActualHeight));

    /// <summary>The card under a point (overlay coords), skipping the given card and any card that is
    /// hidden or not in the visual tree.</summary>
    private Guid? FindCardAt(Point at, Guid except)
    {
        foreach (var (id, card) in _cardBorders)
        {
            if (id == except || card.Visibility != Visibility.Visible || card.XamlRoot == null) continue;
            // Where cards overlap, the one that comes first in _cardBorders enumeration order
            // wins.
            if (GetOverlayBounds(card).Contains(at)) return id;
        }
        return null;
    }
}
