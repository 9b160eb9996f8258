/*
 * Edits a note's checklist as rows of a checkbox plus a text box, and supplies a window backdrop
 * that paints fully transparent. ChecklistView reads and writes the note's Checklist directly.
 * Rebuild redraws every row from it, and the key and click handlers change the list in place.
 * NoteChanged records a snapshot string in _builtFrom and raises Edited. Refresh compares a fresh
 * snapshot against _builtFrom, so this view's own edits don't cause a rebuild but outside changes
 * do. TransparentBackdrop lazily creates one compositor that every instance shares, first making
 * sure the thread has a dispatcher queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.ApplicationModel.DataTransfer;
using Windows.Foundation;
using Windows.System;
using Windows.UI.Core;
using Shell;
using TackNote;

namespace Board;

/// <summary>
/// Checklist editor for a note. Each item is a checkbox and a text box. A caption below the open
/// items shows completed versus total; clicking it shows or hides the completed items.
/// </summary>
internal sealed class ChecklistView : Grid {
    /// <summary>
    /// Tab indentation is clamped to 0..MaxIndent, and each level adds 18 to the row's left
    /// padding, so level 4 starts at 6 + 72 = 78.
    /// </summary>
    private const int MaxIndent = 4;

    private readonly Note _note;
    private readonly StackPanel _rows = new() { Spacing = 0 };
    private readonly Button _progress;
    private bool _showCompleted;
    /// <summary>
    /// Holds the Snapshot the rows last matched; Refresh rebuilds only when a fresh snapshot
    /// differs from it.
    /// </summary>
    private string _builtFrom = "";
    public event Action? Edited;

    /// <summary>The host window sets this; return true to route copy and cut through <see cref="Copy"/>.</summary>
    public Func<bool>? IsPrivate { get; init; }

    /// <summary>Font size of the item boxes.</summary>
    public double FontSize { get; set; } = 14;

    /// <summary>Ink for the item text and the caption.</summary>
    private Windows.UI.Color _ink;

    /// <summary>Copies or cuts the selected characters of an item; with nothing selected it does nothing.</summary>
    private static void Copy(TextBox box, bool cut) {
        if (box.SelectionLength == 0) return;
        DataPackage package = new();
        package.SetText(box.SelectedText);
        // A cut clears the selection only after the clipboard write reports success, so a failed
        // write loses no text, and never in a read-only box.
        bool wrote = ClipboardHelper.CopyToClipboard(package, true);
        if (wrote && cut && !box.IsReadOnly)
            box.SelectedText = "";
    }

    public ChecklistView(Note note) {
        _note = note;
        _progress = new Button {
            Background = new SolidColorBrush(Colors.Transparent),
            BorderThickness = new Thickness(0),
            Padding = new Thickness(8, 4, 8, 4),
            HorizontalAlignment = HorizontalAlignment.Left,
            MinHeight = 0,
        };
        _progress.Click += OnProgressClick;
        Children.Add(
            new ScrollViewer {
                Content = _rows,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            }
        );
        // Rebuild runs last because it fills _rows and sets the caption on _progress, which must
        // already exist.
        Rebuild();
    }

    /// <summary>Rebuild if the list has changed since it was last built, or if nothing is built yet.</summary>
    public void Refresh() {
        if (Snapshot() != _builtFrom || _rows.Children.Count == 0)
            Rebuild();
    }

    /// <summary>
    /// Encodes every field a row shows (id, text, done, indent) for each item, plus the
    /// show-completed flag and the text colour, so a change to any of them makes Refresh rebuild. A
    /// null Checklist is read as empty here without being created.
    /// </summary>
    private string Snapshot() =>
        string.Join(
            Separators.Newline,
            (_note.Checklist ?? [])
                .Select(i => $"{i.Id}{""}{i.Text}{""}{i.Done}{""}{i.Indent}")
        ) + ""
          + _showCompleted
          + ""
          + _note.TextColorHex;

    /// <summary>
    /// Unlike the `?? []` reads elsewhere, this creates and stores a list on the note when it has
    /// none, so items added through it persist.
    /// </summary>
    private List<ChecklistItem> Items => _note.Checklist ??= [];

    private void Rebuild() {
        // Uses the note's own text colour if set, otherwise the preference default, with the
        // palette ink passed as the fallback.
        _ink =
            UiHelpers.ParseHexColor(
                _note.TextColorHex ?? Prefs.Current.DefaultTextColor,
                ColorPalette.Current.InkColor
            );
        _rows.Children.Clear();
        List<ChecklistItem> visible = (_note.Checklist ?? []).Where(i =>
                !i.Done
            )
            .ToList();
        // An empty list shows a single empty row, so there's an obvious place to start typing.
        if (visible.Count == 0 && !(_note.Checklist ?? []).Any(i => i.Done))
            visible.Add(new ChecklistItem());
        // The placeholder row's item is not in Items yet; TrackItem adds it on its first edit,
        // check, Enter or Tab.
        foreach (ChecklistItem item in visible)
            _rows.Children.Add(Row(item));

        // The caption counts only items with non-blank text. For example, one open "milk", one
        // done "eggs" and one done blank item give done 1 and a total of 2.
        List<ChecklistItem> all = (_note.Checklist ?? []).Where(i =>
                !string.IsNullOrWhiteSpace(i.Text)
            )
            .ToList();
        if (all.Count > 0) {
            int done = all.Count(i => i.Done);
            _progress.Content = new TextBlock {
                Text =
                    (done > 0 ? (_showCompleted ? "▾ " : "▸ ") : "")
                    + Loc.Localize("CountOfCount", done, all.Count),
                FontSize = Math.Max(10, FontSize - 2),
                FontWeight = FontWeights.SemiBold,
                Foreground = new SolidColorBrush(UiHelpers.WithOpacity(_ink, .55)),
            };
            // With nothing done there is nothing to reveal, so the caption shows no arrow and
            // ignores clicks.
            _progress.IsHitTestVisible = done > 0;
            _progress.Visibility = Visibility.Visible;
            _rows.Children.Add(_progress);
            // Completed rows sit after the caption, in list order, including blank completed items
            // that the caption does not count.
            if (_showCompleted)
                foreach (ChecklistItem doneItem in (_note.Checklist ?? []).Where(i => i.Done))
                    _rows.Children.Add(Row(doneItem));
        }
        _builtFrom = Snapshot();
    }

    /// <summary>Focuses the first empty item, or the last item when none is empty.</summary>
    public void FocusEmptyRow() {
        // The caption is a Button, so OfType<Grid> sees only item rows. When no row is empty, the
        // last row gets focus, which is a completed row if those are shown.
        if (
            (_rows.Children.OfType<Grid>().FirstOrDefault(r =>
                r.Tag is ChecklistItem item && item.Text.Length == 0
            ) ?? _rows.Children.OfType<Grid>().LastOrDefault())
                is { } first
        )
            Focus(first, toEnd: true);
    }

    private Grid Row(ChecklistItem item) {
        // Indent 2 gives a left padding of 6 + 2 * 18 = 42.
        Grid row = new() {
            Tag = item,
            Padding = new Thickness(6 + item.Indent * 18, 0, 8, 0),
        };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        CheckBox check = new() { IsChecked = item.Done, MinWidth = 0, Padding = new Thickness(0), Margin = new Thickness(0, 0, 2, 0), VerticalAlignment = VerticalAlignment.Center };
        TextBox box = new() {
            Text = item.Text,
            FontSize = FontSize,
            PlaceholderText = Loc.Localize("ListItem"),
            Padding = new Thickness(4, 5, 4, 5),
            BorderThickness = new Thickness(0),
            TextWrapping = TextWrapping.Wrap,
            Opacity = item.Done ? .5 : 1,
            VerticalAlignment = VerticalAlignment.Center,
        };
        UiHelpers.ApplyThemeResources(box, _ink);
        // The checkbox must be the first child and the text box the second, because Focus reads
        // the box from Children[1].
        UiHelpers.AddToGrid(row, check, 0, 0, 1, 1);
        UiHelpers.AddToGrid(row, box, 0, 1, 1, 1);

        // Checking marks every descendant done too, while unchecking leaves descendants as they
        // are. The full Rebuild moves the row between the open section and the completed section.
        check.Click += delegate {
            TrackItem(item);
            int remainingBefore = RemainingCount;
            item.Done = check.IsChecked == true;
            if (item.Done)
                foreach (ChecklistItem child in Descendants(item))
                    child.Done = true;
            NoteChanged();
            Rebuild();
            // ListFinished is raised when ReviewPrompt.IsListFinished returns true. It is given
            // the count of open non-blank items before and after the click.
            if (ReviewPrompt.IsListFinished(remainingBefore, RemainingCount))
                ListFinished?.Invoke();
        };
        box.TextChanged += delegate {
            // Returns early when the box already matches the item, so a TextChanged raised without
            // an actual edit doesn't mark the note changed.
            if (box.Text == item.Text)
                return;
            item.Text = box.Text;
            TrackItem(item);
            NoteChanged();
            // Only the caption is updated here, because a Rebuild would replace the text box being
            // typed in and drop its focus and caret.
            UpdateProgress();
        };
        box.PreviewKeyDown += (_, ev) => OnItemKeyDown(item, row, box, ev);
        // In private mode copy and cut go through Copy instead of the default handling.
        box.CopyingToClipboard += (_, ev) => {
            if (IsPrivate?.Invoke() == true) {
                ev.Handled = true;
                Copy(box, cut: false);
            }
        };
        box.CuttingToClipboard += (_, ev) => {
            if (IsPrivate?.Invoke() == true) {
                ev.Handled = true;
                Copy(box, cut: true);
            }
        };
        return row;
    }

    /// <summary>Descendants of <paramref name="parent"/>: every item following it whose
    /// indentation is deeper, up to the next item at the same level or shallower.</summary>
    private IEnumerable<ChecklistItem> Descendants(ChecklistItem parent) {
        List<ChecklistItem> items = Items;
        // Example with indents 0, 1, 2, 1, 0 and the first item as parent: items two to four are
        // yielded, and the scan stops at the next indent 0. The parent must be in Items, so the
        // checkbox handler runs TrackItem first.
        for (int k = items.IndexOf(parent) + 1; k < items.Count && items[k].Indent > parent.Indent; k++)
            yield return items[k];
    }

    /// <summary>
    /// Counts open items with non-blank text; the checkbox handler compares this before and after a
    /// click.
    /// </summary>
    private int RemainingCount => Items.Count(i => !i.Done && !string.IsNullOrWhiteSpace(i.Text));

    /// <summary>Updates the N/M caption without rebuilding the rows. Used while typing instead of
    /// <see cref="Rebuild"/>.</summary>
    private void UpdateProgress() {
        List<ChecklistItem> all = Items
            .Where(i => !string.IsNullOrWhiteSpace(i.Text))
            .ToList();
        // If Rebuild left the caption out because no item had text, it is appended once text
        // appears. No completed rows are shown at that point, so it lands after the open rows.
        if (!_rows.Children.Contains(_progress)) {
            if (all.Count == 0)
                return;
            _rows.Children.Add(_progress);
        }
        int done = all.Count(i => i.Done);
        _progress.Content = new TextBlock {
            Text = (done > 0 ? (_showCompleted ? "▾ " : "▸ ") : "") + Loc.Localize("CountOfCount", done, all.Count),
            FontSize = Math.Max(10, FontSize - 2),
            FontWeight = FontWeights.SemiBold,
            Foreground = new SolidColorBrush(UiHelpers.WithOpacity(_ink, .55)),
        };
        // When every item's text has been cleared, the caption stays in the panel but is
        // collapsed.
        _progress.Visibility = all.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        // Recording the snapshot keeps the next Refresh from rebuilding because of this typing.
        _builtFrom = Snapshot();
    }

    private void TrackItem(ChecklistItem item) {
        // A row can show an item that is not yet in Items, such as Rebuild's empty placeholder;
        // this appends it before it is changed.
        if (!Items.Contains(item))
            Items.Add(item);
    }

    private void OnItemKeyDown(ChecklistItem item, Grid row, TextBox box, KeyRoutedEventArgs key) {
        bool shift = Microsoft.UI.Input.InputKeyboardSource
            .GetKeyStateForCurrentThread(VirtualKey.Shift)
            .HasFlag(CoreVirtualKeyStates.Down);
        // This is the row's position in the panel, which also holds the caption and completed
        // rows, so it is not the item's index in Items.
        int index = _rows.Children.IndexOf(row);
        switch (key.Key) {
            case VirtualKey.Enter:
                key.Handled = true;
                TrackItem(item);
                // The new item inherits the current indent and goes right after the current one,
                // both in Items and in the panel. There is no Rebuild, so focus moves straight
                // into it.
                ChecklistItem added = new() { Indent = item.Indent };
                Items.Insert(Items.IndexOf(item) + 1, added);
                Grid addedRow = Row(added);
                _rows.Children.Insert(index + 1, addedRow);
                Focus(addedRow, toEnd: false);
                NoteChanged();
                break;
            // Backspace deletes only an empty item, and only while more than one open item exists,
            // so the last open item can't be removed. Otherwise the key reaches the box.
            case VirtualKey.Back
            when box.Text.Length == 0 && Items.Count(i => !i.Done) > 1:
                key.Handled = true;
                Items.Remove(item);
                _rows.Children.RemoveAt(index);
                // Focus goes to the previous row only if it is an item row.
                if (index > 0 && _rows.Children[index - 1] is Grid prev)
                    Focus(prev, toEnd: true);
                NoteChanged();
                break;
            case VirtualKey.Tab:
                key.Handled = true;
                // Shift+Tab outdents. At 0 or at MaxIndent the clamp leaves the indent unchanged
                // and nothing is recorded, but the key is still marked handled.
                int newIndent = System.Math.Clamp(item.Indent + (shift ? -1 : 1), 0, MaxIndent);
                if (newIndent != item.Indent) {
                    TrackItem(item);
                    item.Indent = newIndent;
                    // Only this row's padding changes; the indentation of the items below it is
                    // not touched.
                    row.Padding = new Thickness(6 + newIndent * 18, 0, 8, 0);
                    NoteChanged();
                }
                break;
            // Arrow keys move only between neighbouring item rows. The caption button is not a
            // Grid, so the arrow stops at it and the key is left unhandled.
            case VirtualKey.Up when index > 0 && _rows.Children[index - 1] is Grid up:
                key.Handled = true;
                Focus(up, toEnd: true);
                break;
            case VirtualKey.Down when index < _rows.Children.Count - 1
                                      && _rows.Children[index + 1] is Grid down:
                key.Handled = true;
                Focus(down, toEnd: true);
                break;
        }
    }

    private static void Focus(Grid row, bool toEnd) {
        if (row.Children[1] is not TextBox box)
            return;
        if (!box.IsLoaded) {
            // Not in the visual tree yet: focus it once it has loaded.
            void OnLoad(object? _, RoutedEventArgs e) {
                // The handler detaches itself so it runs only once.
                box.Loaded -= OnLoad;
                box.Focus(FocusState.Programmatic);
            }
            box.Loaded += OnLoad;
            return;
        }
        box.Focus(FocusState.Programmatic);
        box.Select(toEnd ? box.Text.Length : 0, 0);
    }

    /// <summary>
    /// Static, so one subscriber hears every checklist view.
    /// </summary>
    public static event Action? ListFinished;

    private void NoteChanged() {
        // Recording the snapshot first means a later Refresh treats this view's own edits as
        // already built.
        _builtFrom = Snapshot();
        Edited?.Invoke();
    }

    private void OnProgressClick(object sender, RoutedEventArgs e) {
        // Flipping the flag also changes the Snapshot, and the Rebuild brings _builtFrom back in
        // line.
        _showCompleted = !_showCompleted;
        Rebuild();
    }

}

/// <summary>
/// Backdrop that paints the window fully transparent, using a compositor of its own.
/// </summary>
internal sealed class TransparentBackdrop : SystemBackdrop {
    /// <summary>
    /// Static and created on first use, then reused by every backdrop instance.
    /// </summary>
    private static Windows.UI.Composition.Compositor? _compositor;
    private static nint _queueController;

    [System.Runtime.InteropServices.DllImport("CoreMessaging.dll")]
    private static extern int CreateDispatcherQueueController(DispatcherQueueOptions options, out nint handle);

    private struct DispatcherQueueOptions { public int dwSize; public int threadType; public int apartmentType; }

    protected override void OnTargetConnected(
        ICompositionSupportsSystemBackdrop target,
        XamlRoot xamlRoot
    ) {
        base.OnTargetConnected(target, xamlRoot);
        // A brush whose colour has alpha 0 becomes the backdrop, so nothing is painted behind the
        // window content.
        target.SystemBackdrop = Compositor().CreateColorBrush(ColorHelper.FromArgb(0, 0, 0, 0));
    }

    protected override void OnTargetDisconnected(ICompositionSupportsSystemBackdrop target) {
        // Cleared before the base call detaches the target.
        target.SystemBackdrop = null;
        base.OnTargetDisconnected(target);
    }

    private static Windows.UI.Composition.Compositor Compositor() {
        if (_compositor != null)
            return _compositor;
        // A Compositor needs a dispatcher queue on the thread that creates it. One is created only
        // when the thread has none and no controller was made before, and its handle is kept in
        // _queueController.
        if (
            Windows.System.DispatcherQueue.GetForCurrentThread() == null
            && _queueController == nint.Zero
        )
            CreateDispatcherQueueController(
                new DispatcherQueueOptions {
                    dwSize = System.Runtime.InteropServices.Marshal.SizeOf<DispatcherQueueOptions>(),
                    threadType = 2,
                    apartmentType = 0
                },
                out _queueController
            );
        return _compositor = new Windows.UI.Composition.Compositor();
    }
}
