/*
 * Draws the board's interactive overlay and handles pointer input for linking cards. It covers
 * collapsed-branch badges, a preview while a wire is dragged, a highlight with a delete marker and
 * endpoint grips on the hovered line, and connection handles on the card near the pointer. Pointer
 * moves update the hover fields (_hoverCard, _handleCard, _hoverLine) or the active _wireDrag, and
 * redraw only when something changed. A press on a side handle starts _wireDrag. On release the
 * drag becomes a re-targeted arrow end, a link to the card under the pointer, a new card, or
 * nothing. Overlay sizes are divided by Zoom so they keep the same size on screen at any zoom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Resources;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Shell;
using TackNote;
using Windows.Foundation;

namespace Board;

internal sealed partial class BoardCanvas
{
	/// <summary>
	/// At any zoom these render as 5.5 and 11 screen pixels. The hit area reaches twice as far as
	/// the visible dot, which makes it easier to grab.
	/// </summary>
	private double HandleRadius => 5.5 / Zoom;
	private double HandleReach => 11 / Zoom;

	private void RedrawOverlay()
	{
		if (_wall == null) return;
		// The layer is rebuilt from scratch on every call, so each element added below lasts only
		// until the next redraw.
		_topLayer!.Children.Clear();
		var wireStroke = 1.5 / Zoom;
		var accent = new SolidColorBrush(Accent);

		foreach (var (id, r, n) in EnumerateCardBadges())
		{
			var badge = new Border
			{
				Width = r.Width,
				Height = r.Height,
				CornerRadius = new CornerRadius(r.Height / 2),
				Background = accent,
				Child = new TextBlock
				{
					Text = $"{StringTable.CachedString297()}{n}",
					FontSize = 11 / Zoom,
					FontWeight = FontWeights.Bold,
					Foreground = new SolidColorBrush(Colors.White),
					HorizontalAlignment = HorizontalAlignment.Center,
					VerticalAlignment = VerticalAlignment.Center,
				},
			};
			AutomationProperties.SetName(badge, $"{StringTable.CachedString297()}{n}");
			// The press is marked handled so it does not bubble up to the canvas handlers. A tap
			// on the badge then only expands the folded branch.
			badge.PointerPressed += (s, e) => e.Handled = true;
			badge.Tapped += (s, e) => _manager.SetBranchCollapsed(id, false);
			PlaceOnTopLayer(badge, r.X, r.Y);
		}

		if (_wireDrag is { } attach)
		{
			var endAt = attach.Pointer;
			// The preview snaps to a card other than the source and the card at the moving end.
			// The end point is projected onto that card's edge, and the card gets a highlight
			// ring.
			if (HitTestCard(attach.Pointer, attach.From) is { } st && st != attach.Moving && _rects.TryGetValue(st, out var sr))
			{
				endAt = ConnectorGeometry.ProjectToRectEdge(sr, attach.Anchor);
				var ringBounds = ConnectorGeometry.InflateRect(sr, 3);
				var ring = new Microsoft.UI.Xaml.Shapes.Rectangle
				{
					Width = ringBounds.Width,
					Height = ringBounds.Height,
					RadiusX = 10,
					RadiusY = 10,
					Stroke = accent,
					StrokeThickness = 2.5 / Zoom,
					IsHitTestVisible = false,
				};
				PlaceOnTopLayer(ring, ringBounds.X, ringBounds.Y);
			}
			var preview = new Microsoft.UI.Xaml.Shapes.Line { X1 = attach.Anchor.X, Y1 = attach.Anchor.Y, X2 = endAt.X, Y2 = endAt.Y, Stroke = accent, StrokeThickness = 2 / Zoom, StrokeDashArray = new DoubleCollection { 3, 2 }, IsHitTestVisible = false };
			_topLayer!.Children.Add(preview);
			// An arrowhead is drawn only when a new wire is being created. Dragging an existing
			// endpoint shows just the dashed line.
			if (attach.Moving == null) _topLayer.Children.Add(CreateArrowHead(endAt, attach.Anchor, 12 / Zoom, accent));
			// While a wire is being dragged, the line highlight and the side handles are not
			// drawn.
			return;
		}

		// If no line matches, FirstOrDefault returns the default tuple, whose path is null, so the
		// block is skipped.
		if (_hoverLine is { } h && _lines.FirstOrDefault(l => l.Item1 == h.Item1 && l.Item2 == h.Item2) is var (from, to, path) && path != null)
		{
			var red = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 224, 58, 47));
			// Thickness is 2.2/Zoom clamped to the range 1.2 to 3.5. For example, Zoom 0.5 gives
			// 4.4, which is clamped to 3.5.
			_topLayer!.Children.Add(CreateLinePath(path, red, Math.Min(3.5, Math.Max(1.2, 2.2 / Zoom)), false));
			var mid = GetLabelPosition(from, to, path);
			var rr = Math.Min(Gap, Math.Max(9, 11 / Zoom));
			// This circle only marks where a click removes the line. It is not hit-testable;
			// OnCanvasPressed does the removal when the press lands within Gap/Zoom of the label
			// position.
			var delLine = new Border
			{
				Width = rr * 2, Height = rr * 2, CornerRadius = new CornerRadius(rr),
				IsHitTestVisible = false,
				Background = new SolidColorBrush(Windows.UI.Color.FromArgb(242, 255, 255, 255)),
				BorderBrush = red,
				BorderThickness = new Thickness(Math.Max(1, 1.2 / Zoom)),
				Child = new FontIcon { Glyph = StringTable.CachedString314(), FontFamily = UiHelpers.IconFont, FontSize = Math.Min(GridStep, Math.Max(11, 13 / Zoom)), Foreground = red },
			};
			PlaceOnTopLayer(delLine, mid.X - rr, mid.Y - rr);
			foreach (var (moving, fixedEnd, gripAt, anchor) in GetLineHandles((from, to, path)))
			{
				var gripRadius = HandleRadius * 0.85;
				var grip = new Microsoft.UI.Xaml.Shapes.Ellipse { Width = gripRadius * 2, Height = gripRadius * 2, Fill = accent, Stroke = new SolidColorBrush(Colors.White), StrokeThickness = wireStroke };
				// Each grip gets its own drag state that captures the endpoint it moves and the
				// fixed end.
				var lineDrag = new LineDragState { captured = (moving, fixedEnd, gripAt, anchor), Owner = new LineHitFilter { View = this, Endpoints = (from, to) } };
				grip.PointerPressed += lineDrag.OnPointerPressed;
				PlaceOnTopLayer(grip, gripAt.X - gripRadius, gripAt.Y - gripRadius);
			}
		}

		// Side handles are hidden while a card is being moved.
		if (_move == null && _handleCard is { } hc && _rects.TryGetValue(hc, out var hcr))
		{
			foreach (var p in ConnectorGeometry.GetSideMidpoints(hcr))
			{
				var outer = HandleRadius;
				var circle = new Microsoft.UI.Xaml.Shapes.Ellipse { Width = outer * 2, Height = outer * 2, Fill = new SolidColorBrush(Colors.White), Stroke = accent, StrokeThickness = wireStroke };
				var reach = HandleReach;
				var hit = new Grid { Width = reach * 2, Height = reach * 2, Background = new SolidColorBrush(Colors.Transparent) };
				hit.Children.Add(circle);
				circle.HorizontalAlignment = HorizontalAlignment.Center;
				circle.VerticalAlignment = VerticalAlignment.Center;
				// The pointer is captured on _wall, so later moves and the release reach the
				// wall's handlers even after the pointer leaves this small handle.
				hit.PointerPressed += (s, e) =>
				{
					var pos = e.GetCurrentPoint(_wall).Position;
					_wireDrag = new DragState(hc, p, null, pos);
					_wall!.CapturePointer(e.Pointer);
					e.Handled = true;
				};
				PlaceOnTopLayer(hit, p.X - reach, p.Y - reach);
			}
		}
	}

	private void PlaceOnTopLayer(FrameworkElement element, double x, double y)
	{
		Canvas.SetLeft(element, x);
		Canvas.SetTop(element, y);
		_topLayer!.Children.Add(element);
	}

	private Guid? HitTestCard(Point point, Guid exclude)
	{
		var pad = 18 / Zoom;
		// Entries are scanned from last to first, so the last-stored card whose padded bounds
		// contain the point wins.
		foreach (var (id, r) in _rects.Reverse())
		{
			if (id == exclude) continue;
			if (ConnectorGeometry.InflateRect(r, pad).Contains(point)) return id;
		}
		return null;
	}

	private void OnPointerMoved(object? sender, PointerRoutedEventArgs e)
	{
		if (_wall == null) return;
		var pt = e.GetCurrentPoint(_wall).Position;
		if (_wireDrag is { } drag)
		{
			// The drag is immutable, so a copy with the new pointer position replaces it.
			_wireDrag = drag with { Pointer = pt };
			RedrawOverlay();
			return;
		}
		if (_move != null) return;

		Guid? card = null, handleCard = null;
		var grip = 14 / Zoom;
		// No early exit is taken, so when cards overlap, the last matching entry in _rects wins
		// for both fields.
		foreach (var (id, r) in _rects)
		{
			if (r.Contains(pt)) card = id;
			if (ConnectorGeometry.InflateRect(r, grip).Contains(pt)) handleCard = id;
		}
		// A line counts as hovered only when the pointer is not over a card body.
		var line = card == null && FindLineNear(pt) is { } found ? (found.Item1, found.Item2) : ((Guid, Guid)?)null;
		if (card != _hoverCard || handleCard != _handleCard || line.HasValue != _hoverLine.HasValue || (line.HasValue && line.Value != _hoverLine!.Value))
		{
			var changedCard = card != _hoverCard;
			_hoverCard = card;
			_handleCard = handleCard;
			_hoverLine = line;
			// Links are redrawn only when the hovered card changes; handle or line changes need
			// only the overlay.
			if (changedCard) DrawLinks();
			RedrawOverlay();
		}
	}

	private void OnCanvasPressed(object? sender, PointerRoutedEventArgs e)
	{
		// Only presses directly on the wall surface are handled here. Presses on cards or overlay
		// elements are ignored.
		if (_wall == null || !ReferenceEquals(e.OriginalSource, _wall)) return;
		var pt = e.GetCurrentPoint(_wall).Position;
		if (!e.GetCurrentPoint(_wall).Properties.IsLeftButtonPressed) return;
		if (FindLineNear(pt) is { } hit)
		{
			e.Handled = true;
			if (ConnectorGeometry.Distance(GetLabelPosition(hit.Item1, hit.Item2, hit.Item3), pt) <= Gap / Zoom)
			{
				_hoverLine = null;
				_manager.RemoveLink(hit.Item1, hit.Item2, true);
			}
			return;
		}
		if (_selection.Count > 0)
		{ _selection.Clear(); RefreshSelection(); }
		_scroll.Focus(FocusState.Programmatic);
	}

	private void OnPointerReleased(object? sender, PointerRoutedEventArgs e)
	{
		if (_wall == null || _wireDrag is not { } d) return;
		var pt = e.GetCurrentPoint(_wall).Position;
		_wireDrag = null;
		_wall.ReleasePointerCapture(e.Pointer);
		// A release within 6 screen pixels of the press counts as a click. The drag is dropped
		// with no change.
		if (ConnectorGeometry.Distance(pt, d.Down) <= 6 / Zoom) { RedrawOverlay(); return; }
		if (d.Moving is { } src)
		{
			// A card counts as the new end only if it is neither the fixed end nor the card
			// already at the moving end. Otherwise the arrow stays as it was.
			if (HitTestCard(pt, d.From) is { } tgt && tgt != src) { _hoverLine = null; _manager.MoveArrowEnd(d.From, src, tgt); return; }
			RedrawOverlay();
			return;
		}
		// Releasing a new wire inside its own source card cancels it.
		if (_rects.TryGetValue(d.From, out var r) && r.Contains(pt)) { RedrawOverlay(); return; }
		CreateCardFromWire(d.From, pt);
	}

	private void CreateCardFromWire(Guid from, Point point)
	{
		// The line style is read once, so the connect or insert uses the value from the moment of
		// release.
		var styleSnapshot = Prefs.Current.BoardLineStyle;
		if (HitTestCard(point, from) is { } target)
		{
			RunWithHold(new ConnectCommand { canvas = this, from = from, target = target, style = styleSnapshot }.Execute);
			return;
		}
		if (FreeLayout && _currentBoard is { } board)
		{
			var w = CardSize.Item1;
			// The new card is centred horizontally under the pointer and placed one GridStep above
			// it, clamped at 0. For example, with the pointer at (300, 200) and a card width of
			// 160, the card starts at x 220.
			InsertCard(board, from, SnapToGrid(new(Math.Max(0, point.X - w / 2), Math.Max(0, point.Y - GridStep))), styleSnapshot);
			return;
		}
		RedrawOverlay();
	}

	private void InsertCard(Guid board, Guid? parent, Point at, string style)
	{
		RunWithHold(new NewNoteAction { canvas = this, board = board, parent = parent, location = at, style = style }.Run);
		_scroll.Focus(FocusState.Programmatic);
	}

	private bool AddAdjacentCard(bool beside)
	{
		// This only works in free layout with a current board and exactly one selected card that
		// has a placed rect.
		if (!FreeLayout || _currentBoard is not { } b || _selection.Count != 1) return false;
		var sel = _selection.First();
		if (!_rects.TryGetValue(sel, out var sr)) return false;
		// In beside mode the new card is linked to the selection's parent (a linked card with an
		// arrow into it), so it becomes a sibling; otherwise the selection is its parent.
		var parent = beside ? _manager.GetLinkedNoteIds(sel).Cast<Guid?>().FirstOrDefault(p => _manager.HasArrow(p!.Value, sel)) : sel;
		var (w, h) = CardSize;
		// With a 160×80 card at (100, 100), the first slot is (320, 100) to the right, or (100,
		// 204) below in beside mode. An occupied slot moves down by h + 24 until it overlaps no
		// other card.
		var slot = new Rect(beside ? sr.X : sr.Right + 60, beside ? sr.Bottom + 24 : sr.Y, w, h);
		var taken = _rects.Where(kv => kv.Key != sel).Select(kv => kv.Value).ToList();
		while (taken.Any(r => ConnectorGeometry.Intersects(r, slot))) slot = new Rect(slot.X, slot.Y + h + 24, w, h);
		InsertCard(b, parent, SnapToGrid(new Point(slot.X, slot.Y)), Prefs.Current.BoardLineStyle);
		var zoom = Zoom;
		// This scrolls so the new slot is centred in the viewport. Content coordinates are shifted
		// by the padding minus Gap, scaled by zoom, and clamped at 0.
		_scroll.ChangeView(Math.Max(0, (slot.X + _content.Padding.Left - Gap) * zoom - _scroll.ViewportWidth / 2 + w * zoom / 2),
			Math.Max(0, (slot.Y + _content.Padding.Top - Gap) * zoom - _scroll.ViewportHeight / 2 + h * zoom / 2), null);
		return true;
	}

	private HashSet<Guid> CollectDescendantCards()
	{
		var hidden = new HashSet<Guid>();
		if (!FreeLayout) return hidden;
		// The folded cards are those whose note has BranchCollapsed; below each is what its arrows reach.
		var all = _freeCards.Keys.Where(id => _manager.FindNoteById(id)?.BranchCollapsed ?? false).ToList();
		var below = all.ToDictionary(id => id, id => _manager.GetArrowReachable(id));
		foreach (var id in all) hidden.UnionWith(below[id]);
		// A collapsed card hidden only by collapsed cards it can itself reach is shown again. If A
		// and B are both collapsed and point at each other, both stay visible; if A reaches B but
		// not the reverse, B stays hidden.
		foreach (var id in all.Where(hidden.Contains).ToList())
			if (all.Where(a => below[a].Contains(id)).All(above => below[id].Contains(above))) hidden.Remove(id);
		return hidden;
	}

	private IEnumerable<(Guid, Rect, int)> EnumerateCardBadges()
	{
		if (!FreeLayout) yield break;
		var hidden = CollectDescendantCards();
		foreach (var (id, r) in _rects)
		{
			if (hidden.Contains(id)) continue;
			// The badge number counts the hidden cards reachable by arrows from this visible card.
			var count = _manager.GetArrowReachable(id).Count(hidden.Contains);
			if (count == 0) continue;
			// The badge is a 22×16 pill inset 5 from the card's top-right corner.
			yield return (id, new Rect(r.Right - 27, r.Y + 5, 22, 16), count);
		}
	}

	private bool TryArrangeFromSelection()
	{
		// Arranging needs free layout and exactly one selected card, which becomes the root passed
		// to ArrangeTree.
		if (!FreeLayout || _selection.Count != 1) return false;
		ArrangeTree(_selection.First(), false);
		return true;
	}
}
