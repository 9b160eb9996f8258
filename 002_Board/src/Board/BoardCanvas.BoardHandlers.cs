/*
 * Small handler and filter objects for BoardCanvas. Each one captures a few values, such as the
 * canvas, a list of ids, a board id or a filter, so that one of its methods can be passed as an
 * event handler, a LINQ predicate or a menu action. Their methods turn user actions into calls on
 * the canvas's _manager, preferences and redraw methods. These actions include deleting a
 * subfolder, applying a sidebar filter, moving notes between boards and folders, drag and drop,
 * Alt-drag linking, link menus and toggling options. Several of them read or write state shared on
 * BoardCanvas: _filter, _currentBoard, _altFrom and _altCanDrag, and the _overlay children. The
 * caller assigns the public fields before any method runs.
 */
namespace Board;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.System;
using TackNote;
using App.Resources;

using L = TackNote.Loc;
using P = TackNote.Prefs;

internal sealed partial class BoardCanvas
{
    private sealed partial class SubfolderActions
    {
        /// <summary>
        /// Gathers the notes in this project's subfolder. If there are any, it asks whether to move
        /// them up to the project or delete them, and a cancelled prompt returns before anything
        /// changes. If there are none, it removes the subfolder without asking. Both paths then
        /// save the store, widen a filter scoped to this subfolder, and rebuild the board.
        /// </summary>
        internal async void DeleteSubfolderAsync()
        {
            var notes = Board._manager.Notes.Where(new SubfolderFilter { SubfolderName = sub, ProjectFilter = new ProjectFilter { ProjectName = project } }.MatchesSubfolder).ToList();
            if (notes.Count > 0)
            {
                // The options are in order: index 0 moves the notes to the project and index 1
                // deletes them, which is why Item1 is compared with 1 below.
                var r = await DialogPrompts.ChoicePrompt(L.Localize(StringTable.DeleteSubfolderTitle(), sub), L.Plural(StringTable.SubfolderNotesCount(), notes.Count), new[] { L.Localize(StringTable.MoveNotesToProject(), project), L.Localize(StringTable.DeleteSubfolderNotes()) }, false);
                if (r == null) return;
                var pull = r.Value.Item1 == 1;
                // GetValueOrDefault with ?. skips the removal when the project has no subfolder
                // list, so no exception is thrown for it.
                P.Current.Subfolders.GetValueOrDefault(project)?.Remove(sub);
                P.Current.Save();
                // Deleting goes through the undo path; the other branch keeps the notes but clears
                // Subfolder and touches each one, which places them directly under the project.
                if (pull) Board._manager.DeleteNotesWithUndo(notes);
                else foreach (var n in notes) { n.Subfolder = null; n.Touch(); }
            }
            else
            {
                P.Current.Subfolders.GetValueOrDefault(project)?.Remove(sub);
                P.Current.Save();
            }
            // Runs for both branches, so the Subfolder = null edits made above are saved too.
            Board._manager.Store.SaveAll();
            // A sidebar scope still pointing at the removed subfolder becomes the whole project
            // (Sub null), so the rebuilt board does not filter on a name that no longer exists.
            if (Board._filter is ProjectScope ss && ss.Project == project && ss.Sub == sub) Board._filter = new ProjectScope(project, null);
            Board.RebuildBoard();
        }
    }

    /// <summary>
    /// Predicate: a note passes only when its Id is absent from before.
    /// </summary>
    private sealed class ExcludeFilter
    {
        public HashSet<Guid> before;

        internal bool IsIncluded(Note note) => !before.Contains(note.Id);
    }

    private sealed class SectionAddHandler
    {
        public Func<Task> onAdd;

        /// <summary>
        /// Adapts an async Func&lt;Task&gt; to a click event; since the method is async void, the
        /// event source does not wait for onAdd to finish.
        /// </summary>
        internal async void OnAddClicked(object sender, RoutedEventArgs e)
        {
            await onAdd();
        }
    }

    private sealed class FilterHandlers
    {
        public SidebarFilter filter;
        public BoardCanvas Board;
        public ProjectScope Folder;

        /// <summary>
        /// Picking a different filter also closes any open board and resets the search text;
        /// re-picking the same filter keeps both. Either way the board is rebuilt and scrolled to
        /// the top-left without animation.
        /// </summary>
        internal void ApplyFilter(object sender, RoutedEventArgs e)
        {
            if (filter != Board._filter)
            {
                Board._currentBoard = null;
                Board._search.Text = StringTable.CachedString117();
            }
            Board._filter = filter;
            Board.RebuildBoard();
            Board._scroll.ChangeView(0d, 0d, null, true);
        }

        internal void MoveIdsToFolder(List<Guid> ids)
        {
            // Ids that FindNoteById cannot resolve are removed by OfType<Note>(), so a stale id
            // does not stop the others from moving.
            Board.MoveNotesToFolder(ids.Select(Board._manager.FindNoteById).OfType<Note>().ToList(), Folder.Project, Folder.Sub);
        }

        internal void MoveIdsToRoot(List<Guid> ids)
        {
            // Null project and null subfolder move the notes out of every folder.
            Board.MoveNotesToFolder(ids.Select(Board._manager.FindNoteById).OfType<Note>().ToList(), null, null);
        }
    }

    /// <summary>
    /// Predicates built on GetContainingBoard, each using the same boards set.
    /// </summary>
    private sealed class BoardMembershipFilter
    {
        public BoardCanvas Board;
        public HashSet<Guid> boards;
        public Guid BoardId;

        internal bool IsOnBoard(Note note) => Board._manager.GetContainingBoard(note, boards) == BoardId;

        /// <summary>
        /// Returns the Id of the first entry in the board chain of the note's containing board, or
        /// null when that chain is empty.
        /// </summary>
        internal Guid? FirstBoardId(Note note) => Board._manager.GetBoardChain(Board._manager.GetContainingBoard(note, boards)).FirstOrDefault()?.Id;

        internal bool HasNoBoard(Note note) => !Board._manager.GetContainingBoard(note, boards).HasValue;
    }

    private sealed class VisibleNoteFilter
    {
        public HashSet<Guid> holders;
        public HashSet<Guid> inView;
        public BoardMembershipFilter Matcher;

        /// <summary>
        /// True only for a note that is on no board and whose Id is in holders or in inView.
        /// </summary>
        internal bool IsUnboardedVisible(Note note)
        {
            return !Matcher.Board._manager.GetContainingBoard(note, Matcher.boards).HasValue && (holders.Contains(note.Id) || inView.Contains(note.Id));
        }
    }

    private sealed class ComboPickHandler
    {
        public ComboBox box;
        public Action<string> onPick;
        public string[] values;

        internal void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared; the guard stops that from
            // indexing values, which must line up with the combo items.
            if (box.SelectedIndex >= 0) onPick(values[box.SelectedIndex]);
        }
    }

    private sealed class BoardCreator
    {
        public BoardCanvas Board;
        public string name;

        internal void CreateBoard()
        {
            // A blank or whitespace-only name becomes the localized untitled text; otherwise the
            // trimmed name is used, for example "  Plan " becomes "Plan". The new board's parent
            // is the open board, or null at the top level.
            var note = Board._manager.CreateBoard(name.Trim().Length == 0 ? L.Localize(StringTable.UntitledNote()) : name.Trim(), Board._currentBoard, Array.Empty<Guid>());
            if (note == null) return;
            // Project and subfolder come from the filter only when no board is open; a note placed
            // on a board keeps the defaults CreateBoard gave it.
            if (!Board._currentBoard.HasValue && Board._filter is ProjectScope scope)
            {
                note.Project = scope.Project;
                note.Subfolder = scope.Sub;
                note.Touch();
                // Saves again because the project fields were changed after CreateBoard returned.
                Board._manager.Store.SaveAll();
            }
        }
    }

    private sealed class BoardFromIdsCreator
    {
        public BoardCanvas Board;
        public string name;
        public List<Guid> ids;

        internal void CreateBoardWithIds()
        {
            // Uses the same naming rule as BoardCreator, but seeds the board with ids, ignores the
            // result and applies no project scope.
            Board._manager.CreateBoard(name.Trim().Length == 0 ? L.Localize(StringTable.UntitledNote()) : name.Trim(), Board._currentBoard, ids);
        }
    }

    private sealed class MoveToBoardHandler
    {
        public Guid? board;
        public BoardCanvas View;
        public List<Guid> ids;

        /// <summary>
        /// Without a target board every id counts as "other"; with one, only the target's own id is
        /// excluded.
        /// </summary>
        internal bool IsOtherBoard(Guid id) => !board.HasValue || id != board.Value;

        internal void MoveIds() => View._manager.AssignBoard(ids, board);
    }

    private sealed class DeleteNoteHandler
    {
        public BoardCanvas View;
        public Guid Id;

        internal void Delete() => View._manager.DeleteBoard(Id);
    }

    private sealed class NoteSelectionHandler
    {
        public BoardCanvas View;
        public List<Guid> ids;
        public HashSet<Guid> boards;
        public Guid Id;

        internal void CreateBoardFromSelection() => View.CreateBoardFromIdsAsync(ids);

        /// <summary>
        /// Candidate destinations: board notes that are not part of the selection and sit directly
        /// in the open board. At the top level both sides are null and compare equal, so boards
        /// with no container qualify.
        /// </summary>
        internal bool IsCurrentBoardTarget(Note note)
        {
            return note.IsBoard && !ids.Contains(note.Id) && View._manager.GetContainingBoard(note, boards) == View._currentBoard;
        }

        internal void ArrangeSideways() => View.ArrangeTree(Id, false);

        internal void ArrangeDownward() => View.ArrangeTree(Id, true);
    }

    private sealed class MoveIntoBoardHandler
    {
        public Note Target;
        public NoteSelectionHandler Selection;

        internal void MoveIntoBoard() => Selection.View.MoveCardsToBoard(Selection.ids, Target.Id);
    }

    private sealed class MoveToTargetHandler
    {
        public Guid? Target;
        public NoteSelectionHandler Selection;

        internal void MoveToTarget() => Selection.View.MoveCardsToBoard(Selection.ids, Target);
    }

    private sealed class FoldToggleHandler
    {
        public bool folded;
        public NoteSelectionHandler Selection;

        /// <summary>
        /// Passes the opposite of folded, so a folded branch is expanded and an unfolded one is
        /// collapsed.
        /// </summary>
        internal void SetFolded() => Selection.View._manager.SetBranchCollapsed(Selection.Id, !folded);
    }

    private sealed class BoardDropHandler
    {
        public BoardCanvas View;
        public Guid? board;

        internal void OpenBoard(object sender, RoutedEventArgs e) => View.SetCurrentBoard(board);

        internal async void OnDrop(object sender, DragEventArgs e)
        {
            var ids = await View.ReadDroppedIdsAsync(e.DataView);
            // An empty id list is ignored, so a drop with no readable ids moves nothing.
            if (ids.Count > 0) View.MoveCardsToBoard(ids, board);
        }

        internal void DropIds(List<Guid> ids) => View.MoveCardsToBoard(ids, board);
    }

    private sealed class BoardOptionsHandler
    {
        public CheckBox titles;
        public BoardCanvas View;

        internal void OnTitlesToggled(object sender, RoutedEventArgs e)
        {
            // An indeterminate checkbox (IsChecked null) is stored as false. The preference is
            // saved before the rebuild, so the rebuild reads the new value.
            P.Current.BoardTitles = titles.IsChecked.GetValueOrDefault();
            P.Current.Save();
            View.RebuildBoard();
        }

        internal void OnArrangeClicked(object sender, RoutedEventArgs e) => View.ArrangeFreeCards();

        internal void OnZoomOutClicked(object sender, RoutedEventArgs e) => View.StepZoom(-1);

        /// <summary>
        /// 1.0 resets to the unscaled zoom; the neighbouring buttons step by one in either
        /// direction.
        /// </summary>
        internal void OnZoomResetClicked(object sender, RoutedEventArgs e) => View.ZoomTo(1.0);

        internal void OnZoomInClicked(object sender, RoutedEventArgs e) => View.StepZoom(1);

        internal void OnCenterClicked(object sender, RoutedEventArgs e) => View.FitToContent();
    }

    private sealed class SnapOptionHandler
    {
        public CheckBox snap;
        public BoardOptionsHandler Options;

        internal void OnSnapToggled(object sender, RoutedEventArgs e)
        {
            P.Current.BoardSnap = snap.IsChecked.GetValueOrDefault();
            P.Current.Save();
            // Snapping re-lays the cards instead of rebuilding the whole board.
            Options.View.ArrangeCards();
        }
    }

    private sealed class ZoomThreshold
    {
        public double Threshold;

        /// <summary>
        /// The 0.01 margin forms a dead band: with Threshold 1.0, a zoom of 1.005 is neither above
        /// nor below. A null zoom makes both methods return false.
        /// </summary>
        internal bool IsAboveThreshold(double? zoom) => zoom > Threshold + 0.01;

        internal bool IsBelowThreshold(double? zoom) => zoom < Threshold - 0.01;
    }

    private sealed class BoardCardHandler
    {
        public BoardCanvas View;
        public HashSet<Guid> boards;
        public Note board;

        internal bool IsOnBoard(Note note) => View._manager.GetContainingBoard(note, boards) == board.Id;

        internal void OnDoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            // Marks the event handled so the double tap does not also reach handlers further up.
            e.Handled = true;
            View.SetCurrentBoard(board.Id);
        }

        internal void OpenCard() => View.SetCurrentBoard(board.Id);

        internal void RenameBoard() => View.RenameBoardAsync(board.Id);

        internal void DeleteBoard() => View.DeleteBoard(board.Id);

        internal void OnDragOver(object sender, DragEventArgs e)
        {
            // Only drags that carry text are accepted; any other drag leaves AcceptedOperation
            // unchanged and the board is not highlighted.
            if (!e.DataView.Contains(StandardDataFormats.Text)) return;
            e.AcceptedOperation = DataPackageOperation.Move;
            View.HighlightBoard(board.Id, true);
        }

        internal void OnDragLeave(object sender, DragEventArgs e) => View.HighlightBoard(board.Id, false);

        internal async void OnCardDrop(object sender, DragEventArgs e)
        {
            // Clears the highlight before awaiting the read. Unlike BoardDropHandler.OnDrop, it
            // passes the ids on even when the list is empty.
            View.HighlightBoard(board.Id, false);
            var ids = await View.ReadDroppedIdsAsync(e.DataView);
            View.MoveCardsToBoard(ids, board.Id);
        }
    }

    private sealed class NoteOpenHandler
    {
        public BoardCanvas View;
        public Note note;

        internal void OnNoteDoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            e.Handled = true;
            View._manager.Open(note);
        }
    }

    private sealed class CardLinkDragHandler
    {
        public Border card;
        public BoardCanvas View;
        public Note note;

        internal void OnPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Alt is accepted either from the event's modifiers or from the current key state. A
            // link starts only on a left press with Alt held, and never while the trash filter is
            // shown.
            var altDown = e.KeyModifiers.HasFlag(VirtualKeyModifiers.Menu) || IsKeyDown(VirtualKey.Menu);
            if (!e.GetCurrentPoint(card).Properties.IsLeftButtonPressed || !altDown) return;
            if (View._filter is TrashFilter) return;
            e.Handled = true;
            View._altFrom = note.Id;
            // Saves CanDrag so it can be restored, then turns it off so the system drag does not
            // start. Capturing the pointer sends the following move and release events to this
            // card.
            View._altCanDrag = card.CanDrag;
            card.CanDrag = false;
            card.CapturePointer(e.Pointer);
            View.DrawPendingLink(card, e.GetCurrentPoint(View._overlay).Position);
        }

        internal void OnPointerMoved(object sender, PointerRoutedEventArgs e)
        {
            // Only the card that started the pending link redraws it.
            if (View._altFrom == note.Id) View.DrawPendingLink(card, e.GetCurrentPoint(View._overlay).Position);
        }

        internal void OnPointerReleased(object sender, PointerRoutedEventArgs e)
        {
            if (View._altFrom != note.Id) return;
            // Finds the drop target before the state is reset.
            var target = View.FindCardAt(e.GetCurrentPoint(View._overlay).Position, note.Id);
            // _altFrom is cleared before ReleasePointerCapture, so the capture-lost event that the
            // release can raise returns early in OnPointerCaptureLost.
            View._altFrom = null;
            card.CanDrag = View._altCanDrag;
            View._overlay.Children.Clear();
            card.ReleasePointerCapture(e.Pointer);
            // A link is made only when a card was found under the release point.
            if (target is { } targetId) View.DropCardOnTarget(note.Id, targetId);
        }

        internal void OnPointerCaptureLost(object sender, PointerRoutedEventArgs e)
        {
            // Resets the same state as a release but creates no link, for example when capture is
            // taken away mid-drag.
            if (View._altFrom != note.Id) return;
            View._altFrom = null;
            card.CanDrag = View._altCanDrag;
            View._overlay.Children.Clear();
        }
    }

    private sealed class WallPointerHandler
    {
        public BoardCanvas View;
        public Canvas wall;

        internal void OnWallPointerLeft(object sender, PointerRoutedEventArgs e)
        {
            // Hover state is kept while a wire drag or card move is in progress; otherwise leaving
            // the wall clears it and redraws the links and overlay.
            if (View._wireDrag == null && View._move == null)
            {
                View._hoverCard = null;
                View._handleCard = null;
                View._hoverLine = null;
                View.DrawLinks();
                View.RedrawOverlay();
            }
        }

        internal void OnWallDoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            // Reacts only to taps on the wall itself, not on the cards or elements placed on it. A
            // tap with no line nearby is left unhandled.
            if (e.OriginalSource != wall) return;
            if (View.FindLineNear(e.GetPosition(wall)) is { } line)
            {
                e.Handled = true;
                _ = View.EditLinkLabelAsync(line.Item1, line.Item2);
            }
        }

        internal void OnWallRightTapped(object sender, RightTappedRoutedEventArgs e)
        {
            if (e.OriginalSource != wall) return;
            if (View.FindLineNear(e.GetPosition(wall)) is { } line)
            {
                e.Handled = true;
                // Opens the link menu at the tap position on the wall.
                View.BuildLinkMenu(line.Item1, line.Item2).ShowAt(wall, new FlyoutShowOptions { Position = e.GetPosition(wall) });
            }
        }
    }

    private sealed class RectIntersectFilter
    {
        public Rect Bounds;

        internal bool IntersectsBounds(Rect rect) => ConnectorGeometry.Intersects(rect, Bounds);
    }

    private sealed class LineActions
    {
        public BoardCanvas View;
        public Guid FromId;
        public Guid ToId;

        internal void EditLabel() => View.EditLinkLabelAsync(FromId, ToId);

        internal void SetArrowStart() => View._manager.SetArrows(FromId, ToId, true, false);

        internal void SetArrowEnd() => View._manager.SetArrows(FromId, ToId, false, true);

        internal void SetArrowBoth() => View._manager.SetArrows(FromId, ToId, true, true);

        internal void SetArrowNone() => View._manager.SetArrows(FromId, ToId, false, false);

        internal void RemoveLink() => View._manager.RemoveLink(FromId, ToId, true);
    }

    private sealed class LineStyleSetter
    {
        public string style;
        public LineActions Line;

        internal void ApplyStyle()
        {
            P.Current.BoardLineStyle = style;
            P.Current.Save();
            // The chosen style also becomes the saved default. When it equals
            // StringTable.CachedString301(), the link receives null instead of the string.
            Line.View._manager.SetLinkStyle(Line.FromId, Line.ToId, style == StringTable.CachedString301() ? null : style, true);
        }
    }

    private sealed class LineHitFilter
    {
        public BoardCanvas View;
        public (Guid, Guid) Endpoints;
        public Guid hoverCardId;

        /// <summary>
        /// The comparison depends on direction: a line stored as (A, B) does not match endpoints
        /// (B, A).
        /// </summary>
        internal bool IsSameLine((Guid, Guid, List<Point>) line) => line.Item1 == Endpoints.Item1 && line.Item2 == Endpoints.Item2;
    }

    private sealed class LineTapHandler
    {
        public Guid Id;
        public LineHitFilter Line;

        internal void OnLineTapped(object sender, TappedRoutedEventArgs e)
        {
            e.Handled = true;
            // Tapping the line expands the branch of Id (false means not collapsed) and marks the
            // event handled.
            Line.View._manager.SetBranchCollapsed(Id, false);
        }
    }

    private sealed partial class LineDragState
    {
        public (Guid, Guid, Point, Point) captured;
        public LineHitFilter Owner;
    }
}
