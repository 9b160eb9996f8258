/*
 * Builds and renders the free-layout board: a canvas wall holding grid dots, a link layer, card
 * elements and a top layer. Cards keep their saved board spots, and the rest are flowed greedily
 * into grid cells. ArrangeCards does the main work: it fills _rects, then sizes the wall, draws
 * the dots (which read that size), redraws links from _rects and refreshes the overlay. DrawLinks
 * also rebuilds _lines, which FindLineNear searches, so line hit tests match what was last drawn.
 * ResetBoard drops all of this shared state, and the link menu and card titles read from the note
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TackNote;
using Shell;
using App.Resources;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Windows.Foundation;
using Windows.UI;

namespace Board;

internal sealed partial class BoardCanvas
{
    // ---------------------------------------------------------
    // Lines (rendering)
    // ---------------------------------------------------------
    private void DrawPendingLink(Border fromCard, Point p2)
    {
        // The overlay holds only this preview, so each pointer move replaces the previous line and
        // ring rather than stacking them.
        _overlay.Children.Clear();
        // The line starts where the straight path toward the pointer leaves the source card's
        // bounds, not at the card's centre.
        var p1 = ConnectorGeometry.ProjectToRectEdge(GetOverlayBounds(fromCard), p2);
        _overlay.Children.Add(new Line
        {
            X1 = p1.X, Y1 = p1.Y, X2 = p2.X, Y2 = p2.Y,
            Stroke = new SolidColorBrush(UiHelpers.WithOpacity(Accent, 0.9)), StrokeThickness = 2,
            StrokeDashArray = new DoubleCollection { 5, 4 },
        });
        // A ring is drawn only during an alt-link gesture, when the pointer is over some card
        // other than the source (the source id is passed to FindCardAt to exclude it) and that
        // card has a border element.
        if (_altFrom is Guid a && FindCardAt(p2, a) is Guid hovered && _cardBorders.TryGetValue(hovered, out var b))
        {
            // Inflating by 2 puts the ring just outside the card's edge, so it frames the card
            // without covering it.
            var r = ConnectorGeometry.InflateRect(GetOverlayBounds(b), 2);
            var ring = new global::Microsoft.UI.Xaml.Shapes.Rectangle
            {
                Width = r.Width, Height = r.Height, RadiusX = 8, RadiusY = 8,
                Stroke = new SolidColorBrush(Accent), StrokeThickness = 2.5,
            };
            Canvas.SetLeft(ring, r.X);
            Canvas.SetTop(ring, r.Y);
            _overlay.Children.Add(ring);
        }
    }

    /// <summary>
    /// Drops every cached layout, hover and drag reference, so nothing points at elements from the
    /// previous wall.
    /// </summary>
    private void ResetBoard()
    {
        _wall = null;
        _freeCards.Clear();
        _rects.Clear();
        _lines = new();
        _boardSurfaces.Clear();
        _handleCard = _hoverCard = null;
        _hoverLine = null;
        _move = null;
        _wireDrag = null;
        _overlay.Children.Clear();
        // Horizontal scrolling is allowed only in free layout; otherwise the content stays within
        // the viewport width.
        _scroll.HorizontalScrollBarVisibility = FreeLayout ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled;
        _scroll.HorizontalScrollMode = FreeLayout ? ScrollMode.Auto : ScrollMode.Disabled;
        ApplyContentWidth();
    }

    private void ShowWall(List<Note> visible)
    {
        // The transparent background, unlike a null one, lets empty areas of the wall receive
        // pointer presses, double taps and right taps.
        _wall = new Canvas
        {
            Background = new SolidColorBrush(Colors.Transparent),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
        };
        // Forced left-to-right so card coordinates are measured from the left edge even when the
        // surrounding UI flows right-to-left.
        _wall.FlowDirection = FlowDirection.LeftToRight;
        _lineLayer = new Canvas { IsHitTestVisible = false };
        _topLayer = new Canvas();
        // The child order sets the stacking: dots, then lines, then cards at z-index 1, then the
        // top layer at 5.
        _gridDots = new Microsoft.UI.Xaml.Shapes.Path { IsHitTestVisible = false };
        _wall.Children.Add(_gridDots);
        _wall.Children.Add(_lineLayer);
        foreach (var n in visible)
        {
            var card = CreateCardElement(n);
            // Any transform from card creation is cleared, because position on the wall comes only
            // from Canvas.Left and Canvas.Top.
            card.RenderTransform = null;
            _freeCards[n.Id] = card;
            Canvas.SetZIndex(card, 1);
            _wall.Children.Add(card);
        }
        Canvas.SetZIndex(_topLayer, 5);
        _wall.Children.Add(_topLayer);
        _content.Children.Add(_wall);
        // Registered with handledEventsToo set to true, so moves and releases still arrive after a
        // card has handled them, which keeps drags working over cards.
        _wall.AddHandler(UIElement.PointerMovedEvent, new PointerEventHandler(OnPointerMoved), true);
        _wall.AddHandler(UIElement.PointerReleasedEvent, new PointerEventHandler(OnPointerReleased), true);
        _wall.PointerPressed += OnCanvasPressed;
        var wallHandler = new WallPointerHandler { View = this, wall = _wall };
        _wall.PointerExited += wallHandler.OnWallPointerLeft;
        _wall.DoubleTapped += wallHandler.OnWallDoubleTapped;
        _wall.RightTapped += wallHandler.OnWallRightTapped;
        ArrangeCards();
    }

    /// <summary>Logical size of the visible viewport, never below one card plus margins.</summary>
    private double ViewWidth => Math.Max(CardSize.Item1 + 2 * Gap, (_scroll.ViewportWidth > 0 ? _scroll.ViewportWidth : 1000) / Zoom - _content.Padding.Left - _content.Padding.Right);
    /// <summary>
    /// Falls back to 700 when the viewport has no height yet. For example, a 1400-pixel viewport at
    /// zoom 2 with 20 of padding top and bottom gives 700 - 40 = 660, floored at one card height
    /// plus two gaps.
    /// </summary>
    private double ViewHeight => Math.Max(CardSize.Item2 + 2 * Gap, (_scroll.ViewportHeight > 0 ? _scroll.ViewportHeight : 700) / Zoom - _content.Padding.Top - _content.Padding.Bottom);

    /// Positions every card: cards with a saved board spot keep it; the rest flow into
    /// the grid in order and their new spots are saved. Cards in collapsed branches are hidden.
    private void ArrangeCards()
    {
        if (_wall == null) return;
        var (cardW, cardH) = CardSize;
        // For example, a 760-wide view with Gap 20 and cards 220 wide gives (760 - 20) / 240 =
        // 3.08, so 3 cards per row, and never fewer than 1.
        var perRow = Math.Max(1, (int)((ViewWidth - Gap) / (cardW + Gap)));
        var hidden = CollectDescendantCards();
        var occupied = new List<Windows.Foundation.Rect>();
        var flowing = new List<Guid>();
        _rects.Clear();
        foreach (var id in _order)
        {
            // Ids in _order that have no card element are skipped and get no rect.
            if (!_freeCards.TryGetValue(id, out var card)) continue;
            var isHidden = hidden.Contains(id);
            card.Visibility = isHidden ? Visibility.Collapsed : Visibility.Visible;
            if (isHidden) continue;
            // A note with both BoardX and BoardY is fixed at that spot. A note missing either one
            // joins the flow.
            var note = _manager.FindNoteById(id);
            if (note?.BoardX is double bx && note.BoardY is double by)
            {
                var free = new Windows.Foundation.Rect(bx, by, cardW, cardH);
                _rects[id] = free;
                occupied.Add(free);      // free cards count against auto-flow (no flow overlapping them)
                continue;
            }
            flowing.Add(id);
        }
        // Greedy placement: each flowing card takes the next grid cell that overlaps no card placed so far.
        var moved = new Dictionary<Guid, Point>();
        // The cell counter is shared across all flowing cards, so each search starts after the
        // previous card's cell and the grid fills in _order order.
        var n = 0;
        foreach (var id in flowing)
        {
            Windows.Foundation.Rect r;
            do
            {
                // Cell n sits in column n % perRow and row n / perRow. With 3 per row, n = 4 is
                // column 1, row 1.
                r = new Windows.Foundation.Rect(Gap + (n % perRow) * (cardW + Gap), Gap + (n / perRow) * (cardH + Gap), cardW, cardH);
                n++;
            } while (occupied.Any(taken => ConnectorGeometry.Intersects(r, taken)));
            occupied.Add(r);
            _rects[id] = r;
            moved[id] = new Point(r.X, r.Y);
        }
        // Only newly flowed cards are written back, so cards that already had saved positions are
        // not stored again.
        if (moved.Count > 0) _manager.ApplyBoardPositions(moved, false, false);
        foreach (var (id, r) in _rects)
        {
            Canvas.SetLeft(_freeCards[id], r.X);
            Canvas.SetTop(_freeCards[id], r.Y);
        }
        // The wall is sized before the grid dots are drawn, because DrawGridDots loops up to the
        // wall's width and height.
        UpdateWallSize();
        DrawGridDots();
        DrawLinks();
        RedrawOverlay();
    }

    /// Size the wall to its cards plus a gap, never below the viewport.
    private void UpdateWallSize()
    {
        if (_wall is not { } w) return;
        // An empty board needs 0, so the wall falls back to the viewport size.
        var needW = _rects.Count == 0 ? 0 : _rects.Values.Max(r => r.Right);
        var needH = _rects.Count == 0 ? 0 : _rects.Values.Max(r => r.Bottom);
        // For example, a rightmost card edge at 980 with Gap 20 gives 1000, or the view width if
        // that is larger.
        w.Width = Math.Max(needW + Gap, ViewWidth);
        w.Height = Math.Max(needH + Gap, ViewHeight);
    }

    /// Snap one point to the board grid (no-op with snapping off).
    private Point SnapToGrid(Point p)
    {
        // With snapping on and a step of 20, x = 33 becomes 40 and 29 becomes 20. Math.Round
        // rounds halves to even, so 30 (1.5 steps) becomes 40 and 50 (2.5 steps) also becomes 40.
        if (!Prefs.Current.BoardSnap) return p;
        return new Point(
            Math.Round(p.X / GridStep) * GridStep,
            Math.Round(p.Y / GridStep) * GridStep);
    }

    /// <summary>
    /// True only when the background preference equals one specific stored value. It decides
    /// whether the dot and link colours are light-on-dark.
    /// </summary>
    private bool BoardIsDark => Prefs.Current.BoardBackground == StringTable.CachedString288();

    /// Dots at every grid intersection while snapping is on.
    private void DrawGridDots()
    {
        if (_gridDots == null || _wall == null) return;
        // Turning snapping off clears any dots drawn earlier instead of leaving them in place.
        if (!Prefs.Current.BoardSnap) { _gridDots.Data = null; return; }
        var geo = new GeometryGroup();
        // The bounds are inclusive, so the edges get dots too. Each dot is a 2x2 square centred on
        // its intersection.
        for (var y = 0d; y <= _wall.Height; y += GridStep)
            for (var x = 0d; x <= _wall.Width; x += GridStep)
                geo.Children.Add(new RectangleGeometry { Rect = new Windows.Foundation.Rect(x - 1, y - 1, 2, 2) });
        _gridDots.Data = geo;
        // Faint white dots are used on a dark board and faint black dots otherwise.
        _gridDots.Fill = new SolidColorBrush(BoardIsDark ? Color.FromArgb(0x21, 0xFF, 0xFF, 0xFF) : Color.FromArgb(0x21, 0x00, 0x00, 0x00));
    }

    /// In free layout, puts all cards back into grid order and saves those spots.
    private void ArrangeFreeCards()
    {
        // Only free layout has saved spots to reset.
        if (!FreeLayout) return;
        var (cardW, cardH) = CardSize;
        var perRow = Math.Max(1, (int)((ViewWidth - Gap) / (cardW + Gap)));
        var spots = new Dictionary<Guid, Point>();
        var i = 0;
        // Unlike ArrangeCards, the index runs over hidden cards as well, so each card's cell
        // depends only on its place in _order.
        foreach (var id in _order.Where(_freeCards.ContainsKey))
        {
            spots[id] = new Point(Gap + (i % perRow) * (cardW + Gap), Gap + (i / perRow) * (cardH + Gap));
            i++;
        }
        _manager.ApplyBoardPositions(spots, false, true);
        // ArrangeCards then lays out cards from the positions the notes now carry and redraws
        // everything.
        ArrangeCards();
    }

    /// Rebuild the link layer: lines, arrowheads and labels. Links of selected or hovered
    /// cards are drawn in the accent colour and a tick bolder; the others dim.
    private void DrawLinks()
    {
        // Links exist only on a free-layout wall, and the link layer is built together with the
        // wall.
        if (_wall == null || !FreeLayout) return;
        _lineLayer.Children.Clear();
        _lines = new();
        // The nominal width is 2.2 divided by zoom, clamped to [1, 3.5]. Zoom 1 gives 2.2, zoom
        // 0.5 gives 4.4 clamped to 3.5, and zoom 4 gives 0.55 raised to 1.
        var sw = Math.Min(3.5, Math.Max(1, 2.2 / Zoom));
        var isDark = BoardIsDark;
        var quiet = isDark ? Color.FromArgb(0xD9, 0xC7, 0xD1, 0xE0) : Color.FromArgb(0xD9, 0x4D, 0x59, 0x6B);
        var ghost = Color.FromArgb(0x59, quiet.R, quiet.G, quiet.B); // dim when a card is in focus
        var emph = new HashSet<Guid>(_selection);
        if (_hoverCard is { } hc) emph.Add(hc);
        var hot = emph.Count > 0;
        var labelSpots = new List<(string, Point)>();
        // After a card's links are drawn it goes into this set, so a later card listing it as a
        // partner skips the pair.
        var done = new HashSet<Guid>(); // each pair is drawn once
        foreach (var (fromId, fromEdge) in _rects)
        {
            var fromNote = _manager.FindNoteById(fromId);
            if (fromNote is null) continue;
            foreach (var toId in _manager.GetLinkedNoteIds(fromId))
            {
                // Partners that are unplaced or hidden have no rect and get no line.
                if (done.Contains(toId) || !_rects.TryGetValue(toId, out var toEdge)) continue;
                var toNote = _manager.FindNoteById(toId);
                // A link is hidden entirely when either end is locked.
                if (toNote is null || AppLock.IsNoteLocked(fromNote) || AppLock.IsNoteLocked(toNote)) continue;
                var pts = ConnectorGeometry.BuildConnectorPath(fromEdge, toEdge, _manager.GetLinkStyle(fromId, toId));
                // Recorded in _lines even though it is drawn as a path with hit testing off,
                // because FindLineNear hit-tests against this list.
                _lines.Add((fromId, toId, pts));
                var active = hot && (emph.Contains(fromId) || emph.Contains(toId));
                // With nothing selected or hovered, all links use the quiet colour. Otherwise,
                // links touching a focused card use the accent colour and the rest use the ghost
                // colour.
                var stroke = !hot ? quiet : active ? Accent : ghost;
                var width = hot && (emph.Contains(fromId) || emph.Contains(toId)) ? sw + 1 : sw;
                var lineBrush = new SolidColorBrush(stroke);
                _lineLayer.Children.Add(CreateLinePath(pts, lineBrush, width));
                // The arrowhead size is 13 divided by zoom, clamped to [9, 18].
                var arrowSize = Math.Min(18, Math.Max(9, 13 / Zoom));
                var n = pts.Count;
                // An arrow from fromId to toId goes at the path's last point. Its direction comes
                // from the point two vertices back, or from the first point when the path has only
                // two.
                if (n > 1 && _manager.HasArrow(fromId, toId))
                    _lineLayer.Children.Add(CreateArrowHead(pts[n - 1], pts[Math.Max(0, n - 3)], arrowSize, lineBrush));
                // The reverse arrow goes at the first point, aimed using the third vertex or the
                // last one if the path is shorter.
                if (n > 1 && _manager.HasArrow(toId, fromId))
                    _lineLayer.Children.Add(CreateArrowHead(pts[0], pts[Math.Min(n - 1, 2)], arrowSize, lineBrush));
                var label = _manager.GetLinkLabel(fromId, toId);
                if (label.Length > 0) labelSpots.Add((label, ConnectorGeometry.PointAlongPath(pts, 0.5)));
            }
            done.Add(fromId);
        }
        // Pills are added after every line, so they sit above all lines and arrowheads in the
        // layer.
        foreach (var (label, spot) in labelSpots)
        {
            // Label pill centred on its spot.
            var pill = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0xF2, 0xFF, 0xFF, 0xFF)),
                CornerRadius = new CornerRadius(11), BorderBrush = new SolidColorBrush(Color.FromArgb(0x99, quiet.R, quiet.G, quiet.B)),
                BorderThickness = new Thickness(1), Padding = new Thickness(8, 2, 8, 3),
                Child = new TextBlock { Text = label, FontSize = 12, FontWeight = Microsoft.UI.Text.FontWeights.Medium, Foreground = new SolidColorBrush(Color.FromArgb(0xD9, 0, 0, 0)) },
            };
            // Measuring with unbounded space gives the pill's natural size before layout, so it
            // can be centred on the label spot.
            pill.Measure(new Windows.Foundation.Size(double.PositiveInfinity, double.PositiveInfinity));
            Canvas.SetLeft(pill, spot.X - pill.DesiredSize.Width / 2);
            Canvas.SetTop(pill, spot.Y - pill.DesiredSize.Height / 2);
            _lineLayer.Children.Add(pill);
        }
    }

    /// A connection as an open polyline, with round joins and caps.
    private static Microsoft.UI.Xaml.Shapes.Path CreateLinePath(List<Point> pts, Microsoft.UI.Xaml.Media.Brush stroke, double width, bool dashed = false)
    {
        // Expects at least one point, since pts[0] is read directly. A single point gives an empty
        // polyline.
        var figure = new PathFigure { StartPoint = pts[0], IsClosed = false, IsFilled = false };
        var seg = new PolyLineSegment();
        foreach (var p in pts.Skip(1)) seg.Points.Add(p);
        figure.Segments.Add(seg);
        var geo = new Microsoft.UI.Xaml.Media.PathGeometry();
        geo.Figures.Add(figure);
        var path = new Microsoft.UI.Xaml.Shapes.Path
        {
            Data = geo, Stroke = stroke, StrokeThickness = width,
            StrokeLineJoin = PenLineJoin.Round,
            StrokeStartLineCap = PenLineCap.Round, StrokeEndLineCap = PenLineCap.Round,
            IsHitTestVisible = false,
        };
        // StrokeDashArray values are multiples of the stroke thickness, so the dashes scale with
        // the line width.
        if (dashed) path.StrokeDashArray = new DoubleCollection { 3, 2 };
        return path;
    }

    /// An arrowhead at `to`, pointing away from `from`.
    private static Polygon CreateArrowHead(Point to, Point from, double size, Microsoft.UI.Xaml.Media.Brush brush)
    {
        // Hit testing is off, as it is on the line paths. Clicks on links are resolved by geometry
        // in FindLineNear.
        var poly = new Microsoft.UI.Xaml.Shapes.Polygon { Fill = brush, IsHitTestVisible = false };
        foreach (var p in ConnectorGeometry.ArrowHeadPoints(to, from, size)) poly.Points.Add(p);
        return poly;
    }

    /// Screen-independent hit tolerance — the same target at every zoom level.
    private double CutTolerance => 12 / Zoom;

    /// <summary>
    /// Returns the closest recorded link whose distance is within CutTolerance, or null if there is
    /// none. For example, at zoom 2 the reach is 6 board units. On a tie, the strict &lt; keeps the
    /// link drawn first.
    /// </summary>
    private (Guid From, Guid To, List<Point> Path)? FindLineNear(Point p)
    {
        (Guid From, Guid To, List<Point> Path)? best = null;
        var bestD = double.MaxValue;
        foreach (var l in _lines)
        {
            var d = ConnectorGeometry.DistanceToPath(l.Item3, p);
            if (d <= CutTolerance && d < bestD) { bestD = d; best = l; }
        }
        return best;
    }

    /// A point on the link's path: its middle for an unlabelled link, a quarter along otherwise.
    private Point GetLabelPosition(Guid a, Guid b, List<Point> path) => ConnectorGeometry.PointAlongPath(path, _manager.GetLinkLabel(a, b).Length == 0 ? 0.5 : 0.25);

    private MenuFlyout BuildLinkMenu(Guid from, Guid to)
    {
        // Locked or missing notes get placeholder titles here, so the menu never shows their
        // contents.
        var fromTitle = GetCardTitle(from);
        var toTitle = GetCardTitle(to);
        var arrFrom = _manager.HasArrow(from, to);
        var arrTo = _manager.HasArrow(to, from);
        var line = new LineActions { View = this, FromId = from, ToId = to };
        var flyout = new MenuFlyout();
        // The first item's caption depends on whether the link already has a label. Both captions
        // run the same EditLabel action.
        flyout.Items.Add(UiHelpers.CreateMenuItem(_manager.GetLinkLabel(from, to).Length == 0 ? Loc.Localize(StringTable.CachedString300()) : Loc.Localize(StringTable.CachedString299()), line.EditLabel, null, true));
        flyout.Items.Add(new MenuFlyoutSeparator());
        // A link with no stored style counts as the first of the three styles, so one style radio
        // is always checked.
        var current = _manager.GetLinkStyle(from, to) ?? StringTable.CachedString301();
        foreach (var (id, label) in new[] { (StringTable.CachedString301(), Loc.Localize(StringTable.CachedString302())), (StringTable.CachedString258(), Loc.Localize(StringTable.CachedString303())), (StringTable.CachedString259(), Loc.Localize(StringTable.CachedString304())) })
            flyout.Items.Add(UiHelpers.CreateRadioMenuItem(label, StringTable.CachedString305(), current == id, new LineStyleSetter { style = id, Line = line }.ApplyStyle));
        flyout.Items.Add(new MenuFlyoutSeparator());
        // Both arrow flags map onto four mutually exclusive radios (one way, the other way, both
        // or none), and exactly one of them starts checked.
        flyout.Items.Add(UiHelpers.CreateRadioMenuItem(Loc.Localize(StringTable.CachedString306(), new object[] { toTitle }), StringTable.CachedString307(), arrFrom && !arrTo, line.SetArrowStart));
        flyout.Items.Add(UiHelpers.CreateRadioMenuItem(Loc.Localize(StringTable.CachedString306(), new object[] { fromTitle }), StringTable.CachedString307(), arrTo && !arrFrom, line.SetArrowEnd));
        flyout.Items.Add(UiHelpers.CreateRadioMenuItem(Loc.Localize(StringTable.CachedString308()), StringTable.CachedString307(), arrFrom && arrTo, line.SetArrowBoth));
        flyout.Items.Add(UiHelpers.CreateRadioMenuItem(Loc.Localize(StringTable.CachedString309()), StringTable.CachedString307(), !arrFrom && !arrTo, line.SetArrowNone));
        flyout.Items.Add(new MenuFlyoutSeparator());
        // The remove action captures the two ids, not the LineActions object.
        flyout.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString310()), () => _manager.RemoveLink(from, to, true), StringTable.CachedString311(), true));
        return flyout;
    }

    /// Display title of a card: its title, else its first non-empty line cut to 40 characters.
    private string GetCardTitle(Guid id)
    {
        var n = _manager.FindNoteById(id);
        // A missing note and a locked note get different localized placeholders.
        if (n is null) return Loc.Localize(StringTable.CachedString312());
        if (AppLock.IsNoteLocked(n)) return Loc.Localize(StringTable.CachedString313());
        if (n.Title.Trim().Length > 0) return n.Title.Trim();
        // Lines are split on '\n', and Trim also removes a trailing '\r', so Windows line endings
        // give the same result.
        var first = n.Text.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.Length > 0) ?? StringTable.CachedString117();
        if (first.Length <= 0) return Loc.Localize(StringTable.CachedString298());
        // Only the first line with text is used, so a 55-character first line keeps its first 40
        // characters.
        return first.Substring(0, Math.Min(40, first.Length));
    }
}
