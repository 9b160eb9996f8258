/*
 * Helper objects that BoardCanvas passes to LINQ queries, event subscriptions and menu callbacks,
 * each holding the values a lambda would otherwise capture. CachedDelegates is one shared,
 * stateless set of predicates, keys and projections for filtering, sorting and grouping notes by
 * project, folder or app bundle. Most other classes keep a back-reference to the canvas and work
 * on its shared state: _manager, _selection, _order, _rects, _freeCards and the _move drag
 * session. Card dragging runs press, then move, then release or capture loss, with
 * DropTargetFinder choosing the board under the pointer. TreeLayout needs ComputeSpan on a node
 * before PlaceNode, and CardDragStarter writes the id list that ProjectDropHandler.OnDrop parses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Resources;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.UI.Xaml.Input;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI;
using Windows.System;
using Shell;
using TackNote.Desktop;

namespace Board;

internal sealed partial class BoardCanvas
{
private sealed partial class CachedDelegates
{
/// <summary>
/// Every member forwards to static code or reads only its argument, so one instance can back all of
/// these delegates.
/// </summary>
public static readonly CachedDelegates Instance = new CachedDelegates();

internal Guid ParseGuid(string s)
{
return BoardCanvas.ParseGuid(s);
}

internal bool IsNotEmptyGuid(Guid g)
{
return BoardCanvas.IsNotEmptyGuid(g);
}

internal void OpenDataFolder()
{
BoardCanvas.OpenDataFolder();
}

internal void ShowVersionDialog()
{
BoardCanvas.ShowVersionDialog();
}

/// <summary>
/// UseShellExecute hands the string from StringTable.ql() to the OS, which opens it with its
/// registered handler instead of starting it as an executable.
/// </summary>
internal void OpenUrl()
{
global::System.Diagnostics.Process.Start(new global::System.Diagnostics.ProcessStartInfo(StringTable.ql())
{
UseShellExecute = true
});
}

internal void SendFeedback()
{
FeedbackSender.SendFeedback(StringTable.CachedString117(), 0);
}

internal bool IsPrivateNote(global::TackNote.Note note)
{
return note.IsPrivate;
}

internal bool HasProject(global::TackNote.Note note)
{
return note.Project != null;
}

internal string ProjectOf(global::TackNote.Note note)
{
return note.Project;
}

internal bool HasChecklistText(global::TackNote.ChecklistItem item)
{
return !string.IsNullOrWhiteSpace(item.Text);
}

internal string ChecklistLabel(global::TackNote.ChecklistItem item)
{
// The prefix is picked by Done and then followed by the item text.
return (item.Done ? StringTable.qm() : StringTable.qM()) + item.Text;
}

internal bool IsEnabledEntry((global::Microsoft.UI.Xaml.FrameworkElement, Action<List<Guid>>, bool) entry)
{
return entry.Item3;
}

internal bool NotNeedingHome(global::TackNote.Note note)
{
return !note.NeedsHome;
}

internal bool HasOpenTasks(global::TackNote.Note note)
{
return note.OpenTasks > 0;
}

/// <summary>
/// A set ReminderAt is enough; without one, the result is just NudgeOnOpen.
/// </summary>
internal bool HasReminderOrNudge(global::TackNote.Note note)
{
if (!note.ReminderAt.HasValue)
{
return note.NudgeOnOpen;
}

return true;
}

internal bool HasImages(global::TackNote.Note note)
{
return note.Images.Count > 0;
}

internal bool HasAttachments(global::TackNote.Note note)
{
return note.Images.Count > 0;
}

internal bool NeedsHomeFlag(global::TackNote.Note note)
{
return note.NeedsHome;
}

internal bool IsProjectSet(global::TackNote.Note note)
{
return note.Project != null;
}

internal string ProjectName(global::TackNote.Note note)
{
return note.Project;
}

/// <summary>
/// True only for notes that are neither Homeless nor boards.
/// </summary>
internal bool IsFloatingNote(global::TackNote.Note note)
{
if (!note.Homeless)
{
return !note.IsBoard;
}

return false;
}

/// <summary>
/// Anchorless notes all share the CachedString117 key. Other notes use their lower-cased BundleID,
/// so bundle ids that differ only in case fall into one group.
/// </summary>
internal string BundleKey(global::TackNote.Note note)
{
if (!note.Anchorless)
{
return note.BundleID.ToLowerInvariant();
}

return StringTable.CachedString117();
}

/// <summary>
/// The shared anchorless key keeps its own text as the label. Any other group takes the AppName of
/// its first note.
/// </summary>
internal string FirstAppName(IGrouping<string, global::TackNote.Note> group)
{
if (!(group.Key == StringTable.CachedString117()))
{
return group.First().AppName;
}

return StringTable.CachedString117();
}

/// <summary>
/// Notes flagged NeedsHome are not unfiled even without a project.
/// </summary>
internal bool IsUnfiled(global::TackNote.Note note)
{
if (note.Project == null)
{
return !note.NeedsHome;
}

return false;
}

internal Guid NoteId(global::TackNote.Note note)
{
return note.Id;
}

internal bool IsNotBoard(global::TackNote.Note note)
{
return !note.IsBoard;
}

/// <summary>
/// A missing date becomes DateTime.MinValue, so undated notes sort ahead of every dated note in
/// ascending order.
/// </summary>
internal DateTime CreatedAtOrMin(global::TackNote.Note note)
{
return note.CreatedAt ?? DateTime.MinValue;
}

internal int PriorityOf(global::TackNote.Note note)
{
return note.Priority;
}

internal DateTime UpdatedAtOrMin(global::TackNote.Note note)
{
return note.UpdatedAt ?? DateTime.MinValue;
}

internal DateTime ModifiedAtOrMin(global::TackNote.Note note)
{
return note.UpdatedAt ?? DateTime.MinValue;
}

internal string AppNameOf(global::TackNote.Note note)
{
return note.AppName;
}

internal string GroupKey(IGrouping<string, global::TackNote.Note> group)
{
return group.Key;
}

internal (string, List<global::TackNote.Note>) GroupWithNotes(IGrouping<string, global::TackNote.Note> group)
{
return (group.Key, group.ToList());
}

/// <summary>
/// Notes without a project are grouped under the localized qN label. IsUnfiledGroup compares
/// against that same localized text, so a project whose name equals the label lands in the same
/// group.
/// </summary>
internal string ProjectOrLabel(global::TackNote.Note note)
{
return note.Project ?? global::TackNote.Loc.Localize(StringTable.qN());
}

internal bool IsUnfiledGroup(IGrouping<string, global::TackNote.Note> group)
{
return group.Key == global::TackNote.Loc.Localize(StringTable.qN());
}

internal string GroupLabel(IGrouping<string, global::TackNote.Note> group)
{
return group.Key;
}

internal (string, List<global::TackNote.Note>) GroupAsPair(IGrouping<string, global::TackNote.Note> group)
{
return (group.Key, group.ToList());
}

/// <summary>
/// Project and Subfolder are joined with the Km() separator. A subfolder is ignored when Project is
/// null, and such notes get the localized qN label instead.
/// </summary>
internal string FolderPath(global::TackNote.Note note)
{
if (note.Project != null)
{
if (note.Subfolder != null)
{
return note.Project + StringTable.Km() + note.Subfolder;
}

return note.Project;
}

return global::TackNote.Loc.Localize(StringTable.qN());
}

internal bool IsUnfiledGroupKey(IGrouping<string, global::TackNote.Note> group)
{
return group.Key == global::TackNote.Loc.Localize(StringTable.qN());
}

internal string GroupName(IGrouping<string, global::TackNote.Note> group)
{
return group.Key;
}

internal (string, List<global::TackNote.Note>) GroupAsEntry(IGrouping<string, global::TackNote.Note> group)
{
return (group.Key, group.ToList());
}
}

/// <summary>
/// The arrow is added before any style is set, so SetLinkStyle targets the link that was just
/// created.
/// </summary>
private sealed class ConnectCommand
{
public BoardCanvas canvas;

public Guid from;

public Guid target;

public string style;

internal void Execute()
{
canvas._manager.AddArrow(from, target, true);
// The CachedString301 style value means no style call is made.
if (style != StringTable.CachedString301())
{
canvas._manager.SetLinkStyle(from, target, style, true);
}
}
}

private sealed class NewNoteAction
{
public BoardCanvas canvas;

public Guid board;

public Point location;

public Guid? parent;

public string style;

/// <summary>
/// Creates the note, places it, links it and then makes it the only selection and the anchor. A
/// failed creation stops before any of these steps.
/// </summary>
internal void Run()
{
// The note goes into the project of the current filter when that filter is a ProjectScope;
// otherwise null is passed.
global::TackNote.Note? note = canvas._manager.CreateNoteOnBoard(board, (canvas._filter as ProjectScope)?.Project);
if (note == null)
{
return;
}

// Only the new note's position is applied, as a one-entry map keyed by its id.
canvas._manager.ApplyBoardPositions(new Dictionary<Guid, Point> { [note.Id] = location }, false, true);
// With a parent, the new note is linked from the parent to itself and styled the same way
// ConnectCommand does.
if (parent.HasValue)
{
Guid parentId = parent.Value;
canvas._manager.AddArrow(parentId, note.Id, true);
if (style != StringTable.CachedString301())
{
canvas._manager.SetLinkStyle(parentId, note.Id, style, true);
}
}

canvas._selection.Clear();
canvas._selection.Add(note.Id);
canvas._anchor = note.Id;
}
}

private sealed class VisibleCardFilter
{
public BoardCanvas canvas;

public Guid SelectedId;

public Rect slot;

/// <summary>
/// Calls id.Value, so callers must pass a non-null id. It checks for an arrow from id to
/// SelectedId.
/// </summary>
internal bool HasArrowToSelected(Guid? id)
{
return canvas._manager.HasArrow(id.Value, SelectedId);
}

internal bool IsCardVisible(KeyValuePair<Guid, Rect> entry)
{
// The entry key must also exist in _freeCards, or the indexer throws.
return canvas._freeCards[entry.Key].Visibility == Visibility.Visible;
}

internal bool OverlapsSlot(Rect rect)
{
return ConnectorGeometry.Intersects(rect, slot);
}
}

private sealed class BranchQuery
{
public BoardCanvas canvas;

/// <summary>
/// Maps each id to the set returned by BelowOf (GetArrowReachable), which BelowFilter reads.
/// </summary>
public Dictionary<Guid, HashSet<Guid>> below;

internal bool IsBranchCollapsed(Guid id)
{
// Unknown ids count as not collapsed.
return canvas._manager.FindNoteById(id)?.BranchCollapsed ?? false;
}

internal HashSet<Guid> BelowOf(Guid id)
{
return canvas._manager.GetArrowReachable(id);
}
}

private sealed class BelowFilter
{
public Guid focus;

public BranchQuery branch;

/// <summary>
/// Both tests index below directly, so every id queried, and focus itself, must already have an
/// entry. Focus is never counted as above itself.
/// </summary>
internal bool IsAboveFocus(Guid id)
{
if (id != focus)
{
return branch.below[id].Contains(focus);
}

return false;
}

internal bool IsBelowFocus(Guid id)
{
return branch.below[focus].Contains(id);
}
}

/// <summary>
/// Lays out a tree of cards in two passes. ComputeSpan fills span bottom-up, then PlaceNode walks
/// top-down. down picks vertical rows (spans measured along X) or horizontal columns (spans along
/// Y). across is the gap between siblings and along the gap between rows.
/// </summary>
private sealed class TreeLayout
{
public HashSet<Guid> here;

public HashSet<Guid> seen;

public BoardCanvas canvas;

public Guid root;

public HashSet<Guid> visited;

public Dictionary<Guid, List<Guid>> kids;

public bool down;

public double cardWidth;

public double cardHeight;

public double across;

public Dictionary<Guid, double> span;

public Dictionary<Guid, Point> pos;

public double along;

public double OffsetX;

public double OffsetY;

public Func<Guid, bool> filterNode;

public Func<Guid, double> measureSpan;

public Func<Guid, double> measureOffset;

/// <summary>
/// A candidate must be in here, not yet in seen, and have an arrow from itself to root.
/// </summary>
internal bool IsInTree(Guid id)
{
if (here.Contains(id) && !seen.Contains(id))
{
return canvas._manager.HasArrow(id, root);
}

return false;
}

internal double TopOf(Guid id)
{
return canvas._rects[id].Y;
}

internal double LeftOf(Guid id)
{
return canvas._rects[id].X;
}

/// <summary>
/// Recursive, so kids must form a tree; a cycle would recurse without end. Example with down true,
/// cardWidth 200, across 20 and three leaf children: each child spans 200, the children total 600 +
/// 2·20 = 640, and the parent's span is max(200, 640) = 640.
/// </summary>
internal double ComputeSpan(Guid id)
{
List<Guid> children = kids.GetValueOrDefault(id) ?? new List<Guid>();
double ownSpan = (down ? cardWidth : cardHeight);
double childSpan = children.Sum(ComputeSpan) + Math.Max(0, children.Count - 1) * across;
return span[id] = Math.Max(ownSpan, childSpan);
}

/// <summary>
/// Reads span with a default of 0, so ComputeSpan must already have run for this subtree. Otherwise
/// a node is centred at offset − ownSpan/2.
/// </summary>
internal void PlaceNode(Guid id, int row, double offset)
{
double nodeSpan = span.GetValueOrDefault(id);
double ownSpan = (down ? cardWidth : cardHeight);
// Centres the card inside its span. With the example above, offset + (640 − 200)/2 = offset + 220.
double center = offset + (nodeSpan - ownSpan) / 2.0;
// The row index sets the other axis. With down, row 2 sits at Y = 2·(cardHeight + along).
pos[id] = (down ? new Point(center, row * (cardHeight + along)) : new Point(row * (cardWidth + along), center));
double childOffset = offset;
// Children are laid side by side from the parent's offset. In the example they start at offset,
// offset + 220 and offset + 440.
foreach (Guid item in kids.GetValueOrDefault(id) ?? new List<Guid>())
{
PlaceNode(item, row + 1, childOffset);
childOffset += span.GetValueOrDefault(item) + across;
}
}

internal double ShiftX(Point point)
{
return point.X + OffsetX;
}

internal double ShiftY(Point point)
{
return point.Y + OffsetY;
}

/// <summary>
/// The offset is applied before snapping, so the final points land on the canvas grid.
/// </summary>
internal Point ToCanvasPoint(KeyValuePair<Guid, Point> entry)
{
return canvas.SnapToGrid(new Point(entry.Value.X + OffsetX, entry.Value.Y + OffsetY));
}
}

private sealed class DescendantFilter
{
public Guid noteId;

public TreeLayout layout;

/// <summary>
/// True for ids in here, not yet visited, with no arrow from the id to noteId.
/// </summary>
internal bool IsUnlinkedTo(Guid id)
{
if (layout.here.Contains(id) && !layout.visited.Contains(id))
{
return !layout.canvas._manager.HasArrow(id, noteId);
}

return false;
}
}

private sealed class CardMoveHandler
{
public BoardCanvas canvas;

public global::Microsoft.UI.Xaml.UIElement handle;

public global::Microsoft.UI.Xaml.FrameworkElement card;

public global::TackNote.Note note;

public Func<Guid, bool> selectedFilter;

/// <summary>
/// Presses are ignored for any button other than left, while Alt, Ctrl or Shift is held, and, when
/// the handle is not the whole card, inside an editor within the handle. The session starts with
/// Moving unset, and capture keeps move and release events coming to the handle.
/// </summary>
internal void OnPointerPressed(object sender, global::Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
{
global::Microsoft.UI.Input.PointerPoint currentPoint = e.GetCurrentPoint(canvas._wall);
if (canvas._wall == null || !currentPoint.Properties.IsLeftButtonPressed || BoardCanvas.IsKeyDown(VirtualKey.Menu) || BoardCanvas.IsKeyDown(VirtualKey.Control) || BoardCanvas.IsKeyDown(VirtualKey.Shift) || (handle != card && BoardCanvas.IsInsideEditor(e.OriginalSource as DependencyObject, handle)))
{
return;
}

canvas._move = new DragSession
{
Lead = note.Id,
Start = currentPoint.Position,
Handle = handle
};
handle.CapturePointer(e.Pointer);
}

internal void OnPointerMoved(object sender, global::Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
{
DropTargetFinder finder = new DropTargetFinder();
finder.dragHandler = this;
finder.drag = canvas._move;
if (finder.drag == null || finder.drag.Lead != note.Id || canvas._wall == null)
{
return;
}

finder.pointer = e.GetCurrentPoint(canvas._wall).Position;
// A press becomes a drag only after the pointer travels at least 4 units from Start, so plain
// clicks never move cards.
if (!finder.drag.Moving)
{
if (ConnectorGeometry.Distance(finder.pointer, finder.drag.Start) < 4.0)
{
return;
}

finder.drag.Moving = true;
// When the pressed card is selected, the drag carries every selected card that has a rect, in
// _order. Otherwise it carries only this card and the selection is replaced by it. The filter
// delegate is created once and cached.
finder.drag.Ids = canvas._selection.Contains(note.Id) ? canvas._order.Where(selectedFilter ?? (selectedFilter = IsSelectedOnBoard)).ToList() : new List<Guid>(1) { note.Id };
if (!canvas._selection.Contains(note.Id))
{
canvas._selection.Clear();
canvas._selection.Add(note.Id);
canvas.RefreshSelection();
}

// Origins are recorded once per drag, and every later move is measured from them. ZIndex 3 lifts
// the dragged cards.
foreach (Guid id in finder.drag.Ids)
{
finder.drag.Origins[id] = new Point(canvas._rects[id].X, canvas._rects[id].Y);
Canvas.SetZIndex(canvas._freeCards[id], 3);
}

canvas._handleCard = null;
canvas._hoverLine = null;
canvas.RedrawOverlay();
}

Point viewportPoint = e.GetCurrentPoint(canvas._scroll).Position;
// Outside is true when the pointer leaves the scroll viewport. The delta then stays 0, which puts
// the cards back at their origins and clears the board target.
finder.drag.Outside = viewportPoint.X < 0.0 || viewportPoint.Y < 0.0 || viewportPoint.X > canvas._scroll.ActualWidth || viewportPoint.Y > canvas._scroll.ActualHeight;
(double Width, double Height) size = canvas.CardSize;
double cardWidth = size.Width;
double cardHeight = size.Height;
double dx = 0.0;
double dy = 0.0;
if (!finder.drag.Outside)
{
Point leadOrigin = finder.drag.Origins[finder.drag.Lead];
// The delta comes from the lead card's snapped position. With lead origin (100,100), Start
// (110,110) and pointer (150,130), the raw point is (140,120); if SnapToGrid returns (140,120), dx
// is 40 and dy is 20.
Point snapped = canvas.SnapToGrid(new Point(Math.Max(0.0, leadOrigin.X + finder.pointer.X - finder.drag.Start.X), Math.Max(0.0, leadOrigin.Y + finder.pointer.Y - finder.drag.Start.Y)));
dx = snapped.X - leadOrigin.X;
dy = snapped.Y - leadOrigin.Y;
}

// Every dragged card shifts by the same delta, which keeps the group's layout, and each card is
// clamped at 0 on its own.
foreach (var (id, origin) in finder.drag.Origins)
{
Rect rect = new Rect(Math.Max(0.0, origin.X + dx), Math.Max(0.0, origin.Y + dy), cardWidth, cardHeight);
canvas._rects[id] = rect;
Canvas.SetLeft(canvas._freeCards[id], rect.X);
Canvas.SetTop(canvas._freeCards[id], rect.Y);
}

// The target is the first rect, in dictionary order, that passes ContainsPointerOnBoard.
Guid? target = (finder.drag.Outside ? null : canvas._rects.Where(finder.ContainsPointerOnBoard).Select((KeyValuePair<Guid, Rect> x) => (Guid?)x.Key).FirstOrDefault());
Guid? overBoard = finder.drag.OverBoard;
// True when exactly one of the two is null or their values differ. The old board loses its
// highlight before the new one gains it.
if (!(overBoard.HasValue == target.HasValue) || (overBoard.HasValue && overBoard.GetValueOrDefault() != target.GetValueOrDefault()))
{
if (overBoard.HasValue)
{
canvas.HighlightBoard(overBoard.Value, false);
}

if (target.HasValue)
{
canvas.HighlightBoard(target.Value, true);
}

finder.drag.OverBoard = target;
}

canvas.DrawLinks();
}

internal bool IsSelectedOnBoard(Guid id)
{
if (canvas._selection.Contains(id))
{
return canvas._rects.ContainsKey(id);
}

return false;
}

/// <summary>
/// _move is cleared before the capture is released, so a PointerCaptureLost raised by the release
/// finds no session and skips ArrangeCards. The drop point passed on is relative to the window
/// root, from GetCurrentPoint(null).
/// </summary>
internal void OnPointerReleased(object sender, global::Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
{
DragSession drag = canvas._move;
if (drag != null && drag.Lead == note.Id)
{
canvas._move = null;
if (drag.Moving)
{
canvas.CompleteCardDrag(drag, e.GetCurrentPoint(null).Position);
}

handle.ReleasePointerCapture(e.Pointer);
}
}

/// <summary>
/// Runs when capture is lost without a release. A drag in progress is then not completed, and
/// ArrangeCards is called instead.
/// </summary>
internal void OnPointerCaptureLost(object sender, global::Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
{
DragSession drag = canvas._move;
if (drag != null && drag.Lead == note.Id)
{
canvas._move = null;
if (drag.Moving)
{
canvas.ArrangeCards();
}
}
}
}

private sealed class DropTargetFinder
{
public DragSession drag;

public Point pointer;

public CardMoveHandler dragHandler;

/// <summary>
/// Dragged cards and notes that cannot be found never count. Only board notes whose rect contains
/// the pointer match.
/// </summary>
internal bool ContainsPointerOnBoard(KeyValuePair<Guid, Rect> entry)
{
if (!this.drag.Ids.Contains(entry.Key))
{
bool? isBoard = dragHandler.canvas._manager.FindNoteById(entry.Key)?.IsBoard;
if (isBoard.HasValue && isBoard.GetValueOrDefault())
{
return entry.Value.Contains(this.pointer);
}
}

return false;
}
}

private sealed class MoreMenuBuilder
{
public MenuFlyout moreMenu;

public Grid bar;

public StackPanel actions;

public ScrollViewer pickerScroll;

public BoardCanvas canvas;

/// <summary>
/// The list is cleared and rebuilt on each call, so items never pile up and the compact toggle
/// shows the current Prefs value.
/// </summary>
internal void BuildItems(object sender, object e)
{
moreMenu!.Items.Clear();
moreMenu!.Items.Add(UiHelpers.CreateToggleMenuItem(global::TackNote.Loc.Localize(StringTable.di()), global::TackNote.Prefs.Current.BoardCompact, canvas!.SetBoardCompact));
moreMenu!.Items.Add(UiHelpers.CreateMenuItem(global::TackNote.Loc.Localize(StringTable.dk()), canvas.ReturnWindowsToDisplays, null, true));
moreMenu!.Items.Add(new MenuFlyoutSeparator());
moreMenu!.Items.Add(UiHelpers.CreateMenuItem(global::TackNote.Loc.Localize(StringTable.CachedString357()), canvas._manager.OpenSettings, null, true));
}

internal void OnBarSizeChanged(object sender, global::Microsoft.UI.Xaml.SizeChangedEventArgs e)
{
// Width left for the picker after padding, two column gaps, the actions panel and 220 reserved
// units. Width 1000, padding 12+12, spacing 8 and actions 300 give 1000 − 24 − 16 − 300 − 220 =
// 440. A narrow bar falls back to the 120 floor.
double available = e!.NewSize.Width - bar!.Padding.Left - bar!.Padding.Right - 2.0 * bar!.ColumnSpacing - actions!.ActualWidth - 220.0;
pickerScroll!.MaxWidth = Math.Max(120.0, available);
}
}

private sealed class RadioMenuSync
{
public ComboBox source;

public MenuFlyoutSubItem sub;

/// <summary>
/// Every item under sub must be a RadioMenuFlyoutItem, or the cast throws. Item i is checked
/// exactly when the combo's SelectedIndex is i.
/// </summary>
internal void SyncChecks(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
{
for (int i = 0; i < sub!.Items!.Count; i++)
{
((RadioMenuFlyoutItem)sub!.Items![i]).IsChecked = source!.SelectedIndex == i;
}
}
}

private sealed class RadioMenuSelector
{
public int index;

public RadioMenuSync sync;

internal void OnSelect(object sender, global::Microsoft.UI.Xaml.RoutedEventArgs e)
{
sync!.source!.SelectedIndex = index;
}
}

private sealed class RichEditFocusFilter
{
public global::Microsoft.UI.Xaml.Controls.RichEditBox box;

internal bool IsFocused(NoteCard card)
{
return card!.IsDescendantOf(box);
}
}

private sealed class TextBoxFocusFilter
{
public global::Microsoft.UI.Xaml.Controls.TextBox box;

internal bool IsFocused(NoteCard card)
{
return card!.IsDescendantOf(box);
}
}

private sealed class CardDragStarter
{
public BoardCanvas canvas;

public global::TackNote.Note note;

/// <summary>
/// Cancelled while Alt is held or an _altFrom link is pending, so that gesture does not start a
/// data drag.
/// </summary>
internal void OnDragStarting(global::Microsoft.UI.Xaml.UIElement sender, global::Microsoft.UI.Xaml.DragStartingEventArgs e)
{
if (BoardCanvas.IsKeyDown(VirtualKey.Menu) || canvas._altFrom != null)
{
e.Cancel = true;
return;
}

List<Guid> ids = (canvas._selection.Contains(note.Id) ? canvas._order.Where(canvas._selection.Contains).ToList() : new List<Guid>(1) { note.Id });
e.Data.SetText(StringTable.qn() + string.Join(StringTable.KM(), ids));
// A multi-card drag takes its drag visual from the data package.
if (ids.Count > 1)
{
e.DragUI.SetContentFromDataPackage();
}

e.Data!.RequestedOperation = DataPackageOperation.Move;
e!.AllowedOperations = DataPackageOperation.Move;
}
}

private sealed class ProjectDropHandler
{
public string project;

public string subfolder;

public global::Microsoft.UI.Xaml.Controls.Button row;

public Microsoft.UI.Xaml.Media.Brush normal;

public BoardCanvas canvas;

public Func<string, global::TackNote.Note> noteResolver;

/// <summary>
/// Any text payload is accepted here, and the prefix is only checked on drop. A null project shows
/// the qo caption; otherwise qO is formatted with the subfolder, or the project when there is no
/// subfolder.
/// </summary>
internal void OnDragOver(object sender, global::Microsoft.UI.Xaml.DragEventArgs e)
{
if (e.DataView.Contains(StandardDataFormats.Text))
{
e.AcceptedOperation = DataPackageOperation.Move;
e.DragUIOverride.Caption = ((project == null) ? global::TackNote.Loc.Localize(StringTable.qo()) : global::TackNote.Loc.Localize(StringTable.qO(), new object[] { subfolder ?? project }));
row.Background = new SolidColorBrush(Color.FromArgb(64, 47, 124, 246));
}
}

internal void OnDragLeave(object sender, global::Microsoft.UI.Xaml.DragEventArgs e)
{
row.Background = normal;
}

/// <summary>
/// async void because it handles an event. The row tint is reset before the await, and only text
/// that starts with the qn() prefix is acted on.
/// </summary>
internal async void OnDrop(object sender, global::Microsoft.UI.Xaml.DragEventArgs e)
{
row.Background = normal;
string text = await e.DataView.GetTextAsync();
if (text.StartsWith(StringTable.qn()))
{
int prefixLength = StringTable.qn().Length;
// Entries that are not GUIDs or name no known note are dropped, so a partly invalid payload still
// moves the rest.
List<global::TackNote.Note> notes = text.Substring(prefixLength, text.Length - prefixLength).Split(',').Select(noteResolver ?? (noteResolver = ResolveNote))
.Where(n => n != null)
.ToList();
canvas!.MoveNotesToFolder(notes, project, subfolder);
}
}

internal global::TackNote.Note? ResolveNote(string text)
{
if (!Guid.TryParse(text, out Guid id))
{
return null;
}

return canvas!._manager.FindNoteById(id);
}
}

private sealed class ProjectMismatchFilter
{
public string project;

public string subfolder;

/// <summary>
/// True unless the note already has both this project and this subfolder, so notes already in the
/// target folder pair are left out.
/// </summary>
internal bool IsDifferentFolder(global::TackNote.Note note)
{
if (note.Project == project)
{
return note.Subfolder != subfolder;
}

return true;
}
}
}
