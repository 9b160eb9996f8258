/*
 * Gives the board canvas its drag starts for link lines, its reading of card ids dropped as text,
 * its prompts for link labels and for creating or renaming boards, and its geometry for
 * collapsed-branch badges and line-end handles. The two small handler classes write a new
 * DragState into the view's _wireDrag, capture the pointer on _wall and redraw the overlay. Every
 * prompt method treats a null result from DialogPrompts.TextPrompt as a cancel and changes
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Resources;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using TackNote;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;

namespace Board;

internal sealed partial class BoardCanvas
{
    private sealed partial class LineDragState
    {
        internal void OnPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Starts a wire drag from the values held in captured and the press point in _wall
            // coordinates. Capturing the pointer keeps move and release events on _wall while the
            // pointer is outside it.
            e.Handled = true;
            Owner.View._wireDrag = new DragState(captured.Item2, captured.Item4, captured.Item1, e.GetCurrentPoint(Owner.View._wall).Position);
            Owner.View._wall.CapturePointer(e.Pointer);
            Owner.View.RedrawOverlay();
        }
    }

    private sealed class WirePressHandler
    {
        public Grid hit;
        public Point anchor;
        public LineHitFilter Owner;

        internal void OnPointerMoved(object sender, PointerRoutedEventArgs e)
        {
            // A move with the left button up is only hover and starts nothing, so the drag begins
            // only once the pointer moves while pressed.
            if (!e.GetCurrentPoint(hit).Properties.IsLeftButtonPressed)
            {
                return;
            }
            e.Handled = true;
            // The drag starts at the hovered card and the stored anchor, with no target yet
            // (null).
            Owner.View._wireDrag = new DragState(Owner.hoverCardId, anchor, null, e.GetCurrentPoint(Owner.View._wall).Position);
            Owner.View._wall.CapturePointer(e.Pointer);
            Owner.View.RedrawOverlay();
        }
    }

    // Reads card ids from a text payload that carries the board's id prefix.
    private async Task<List<Guid>> ReadDroppedIdsAsync(DataPackageView data)
    {
        if (!data.Contains(StandardDataFormats.Text))
        {
            return new List<Guid>();
        }
        var text = await data.GetTextAsync();
        // Text without the board prefix, such as plain text from other apps, yields an empty list
        // instead of being parsed.
        if (!text.StartsWith(StringTable.qn()))
        {
            return new List<Guid>();
        }
        // Removes the prefix, splits the remainder on commas, parses each piece and drops every id
        // that the empty-Guid filter rejects. For example, the prefix followed by two
        // comma-separated ids gives a list of two.
        return text.Substring(StringTable.qn().Length)
            .Split(',')
            .Select(CachedDelegates.Instance.ParseGuid)
            .Where(CachedDelegates.Instance.IsNotEmptyGuid)
            .ToList();
    }

    private async Task EditLinkLabelAsync(Guid fromId, Guid toId)
    {
        // The prompt is prefilled with the current label. A cancel returns null and keeps it, but
        // an empty string is still saved.
        var label = await DialogPrompts.TextPrompt(Loc.Localize(StringTable.qt()), Loc.Localize(StringTable.qU()), _manager.GetLinkLabel(fromId, toId), Loc.Localize(StringTable.qu()));
        if (label == null) return;
        _manager.SetLinkLabel(fromId, toId, label, true);
    }

    // Count badges drawn at the corner of folded branches in free layout.
    private IEnumerable<(Guid, Rect, int)> GetCollapsedBadges()
    {
        if (!FreeLayout)
        {
            yield break;
        }
        foreach (var (id, rect) in _rects)
        {
            var note = _manager.FindNoteById(id);
            // Skips ids with no note, notes whose branch is open, and collapsed notes with no
            // linked notes.
            if (note == null || !note.BranchCollapsed)
            {
                continue;
            }
            var count = _manager.GetLinkedNoteIds(id).Count;
            if (count == 0)
            {
                continue;
            }
            // Dividing by Zoom keeps the badge the same size on screen. It overhangs the
            // bottom-right corner: at Zoom 2 it is 17 wide, so 40% of it (6.8) sticks out past the
            // right edge, and half its height sits below the bottom.
            var width = 34d / Zoom;
            var height = GridStep / Zoom;
            yield return (id, new Rect(rect.Right - width * 0.6, rect.Bottom - height * 0.5, width, height), count);
        }
    }

    private async Task CreateBoardFromIdsAsync(List<Guid> ids)
    {
        var creator = new BoardFromIdsCreator { Board = this, ids = ids };
        creator.name = await DialogPrompts.TextPrompt(Loc.Localize(StringTable.qV()), Loc.Localize(StringTable.qv()), Loc.Localize(StringTable.qT()), Loc.Localize(StringTable.qJ()));
        if (creator.name == null) return;
        // The selection is cleared only after a name is given, so a cancel leaves it unchanged.
        _selection.Clear();
        RunWithHold(creator.CreateBoardWithIds);
    }

    private async Task CreateBoardAsync()
    {
        var creator = new BoardCreator { Board = this };
        creator.name = await DialogPrompts.TextPrompt(Loc.Localize(StringTable.qV()), Loc.Localize(StringTable.qW()), Loc.Localize(StringTable.qT()), Loc.Localize(StringTable.qJ()));
        if (creator.name == null) return;
        RunWithHold(creator.CreateBoard);
    }

    private async Task RenameBoardAsync(Guid id)
    {
        var current = _manager.FindNoteById(id)?.Title ?? StringTable.CachedString117();
        var title = await DialogPrompts.TextPrompt(Loc.Localize(StringTable.qw()), StringTable.CachedString117(), current, Loc.Localize(StringTable.qX()));
        // A cancel, or a title that is blank or only whitespace, leaves the board name as it was.
        // Otherwise the title is saved trimmed.
        if (string.IsNullOrWhiteSpace(title)) return;
        _manager.RenameBoard(id, title.Trim());
    }

    // Handles placed near both ends of a long enough line.
    private static IEnumerable<(Guid, Guid, Point, Point)> GetLineHandles((Guid, Guid, List<Point>) line)
    {
        var length = ConnectorGeometry.PathLength(line.Item3);
        if (length <= 60d)
        {
            yield break;
        }
        // Puts each handle 24 units in from its end, capped at 30% of the path. Length 200 gives
        // 0.12, so 24 units in. Length 70 gives 24/70 ≈ 0.34, capped to 0.3, so 21 units in.
        var markerFraction = Math.Min(0.3, 24d / length);
        // Each tuple pairs the handle near one end with the point at the opposite end. The second
        // tuple swaps the two ids, so each handle is tied to the end it sits at.
        yield return (line.Item1, line.Item2, ConnectorGeometry.PointAlongPath(line.Item3, markerFraction), line.Item3[line.Item3.Count - 1]);
        yield return (line.Item2, line.Item1, ConnectorGeometry.PointAlongPath(line.Item3, 1d - markerFraction), line.Item3[0]);
    }
}
