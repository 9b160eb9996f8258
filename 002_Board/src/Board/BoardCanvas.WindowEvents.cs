/*
 * Wires the board window's keyboard, scroll, size, timer, activation, close and menu events to the
 * board's own methods. Escape clears a non-empty selection. Tab and Enter reach HandleKeyDown only
 * through their own handler, and every other key goes through the window handler. Editor commands
 * run through InvokeOnFocusedTextInput with one action for a TextBox and one for a RichEditBox.
 * Cut and copy first try the private-selection copy and fall back to the control's own clipboard
 * call. Closing saves the bounds unless the window is stashed, marks it closed and detaches from
 * the manager's change events.
 */
using System;
using System.Collections.Generic;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml.Automation;
using TackNote;
using TackNote.Resources;
using App.Resources;
using Windows.Foundation;
using Windows.System;
using TackNote.Desktop;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Windows.ApplicationModel.DataTransfer;
using Windows.Storage;

namespace Board;

internal sealed partial class BoardCanvas
{
    /// <summary>
    /// Down is set from Pointer only at construction, so a with-copy that moves Pointer keeps the
    /// first contact point.
    /// </summary>
    sealed record DragState(Guid From, Point Anchor, Guid? Moving, Point Pointer)
    {
        public Point Down { get; init; } = Pointer; // the first contact point
    }
    /// <summary>
    /// Mutable state for one drag; each new session starts with empty Ids and Origins.
    /// </summary>
    sealed class DragSession
    {
        public required Guid Lead;
        public required Point Start;
        public required UIElement Handle;
        public bool Moving;
        public bool Outside;
        public Guid? OverBoard;
        public List<Guid> Ids = new List<Guid>();
        public Dictionary<Guid, Point> Origins = new Dictionary<Guid, Point>();
    }
    /// <summary>
    /// Each filter's Label is built once, when its record is created, and record equality compares
    /// it.
    /// </summary>
    abstract record SidebarFilter(string Label);
    sealed record AllNotesFilter() : SidebarFilter(Loc.Localize(SidebarStrings.FilterAll));
    sealed record OpenTasksFilter() : SidebarFilter(Loc.Localize(SidebarStrings.FilterOpenTasks));
    sealed record RemindersFilter() : SidebarFilter(Loc.Localize(SidebarStrings.FilterReminders));
    sealed record ImagesFilter() : SidebarFilter(Loc.Localize(SidebarStrings.FilterPictures));
    sealed record NeedsHomeFilter() : SidebarFilter(Loc.Localize(SidebarStrings.FilterNeedsHome));
    sealed partial record ProjectScope(string Project, string? Sub) : SidebarFilter(Project + (Sub == null ? "" : " · " + Sub));
    void OnStashClicked(object? sender, RoutedEventArgs e) => Stash();
    /// The board's compact/expanded switch; same setting for every window (Prefs.BoardCompact) and
    /// persisted now.
    void SetBoardCompact(bool value)
    {
        Prefs.Current.BoardCompact = value;
        Prefs.Current.Save();
        RebuildBoard();
    }
    void ReturnWindowsToDisplays()
    {
        // The manager returns how many windows it moved; zero picks the all-on-screen message, and
        // any other count picks the plural message for that count.
        var n = _manager.ReturnWindowsToDisplays();
        ToastPopup.Show(n == 0 ? Loc.Localize(SidebarStrings.AllOnScreen) : Loc.Plural(SidebarStrings.ReturnedToScreen, n), null, null, 4);
    }
    void OnSettingsClicked(object sender, RoutedEventArgs e) => _app.Settings();
    void OnViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
    {
        // Layout is refreshed only once scrolling settles, not on every intermediate view change.
        if (!e.IsIntermediate) RefreshLayout();
    }
    void OnSizeChanged(object sender, SizeChangedEventArgs e) => ApplyContentWidth();
    /// Escape clears the selection; every other key but Tab and Enter goes to the board's key handler.
    void OnWindowKeyDown(object? sender, KeyRoutedEventArgs e)
    {
        // Escape with an empty selection falls through to the next branch and is offered to
        // HandleKeyDown like any other key.
        if (e.Key == VirtualKey.Escape && _selection.Count > 0)
        {
            _selection.Clear();
            RefreshSelection();
            e.Handled = true;
        }
        else if (e.Key is not (VirtualKey.Tab or VirtualKey.Enter) && HandleKeyDown(e.Key))
        {
            e.Handled = true;
        }
    }
    /// Tab and Enter go to the board's key handler.
    void OnTabOrEnterKeyDown(object? sender, KeyRoutedEventArgs e)
    {
        // A Tab or Enter that HandleKeyDown does not take stays unhandled and keeps its default
        // behaviour.
        if (e.Key is (VirtualKey.Tab or VirtualKey.Enter) && HandleKeyDown(e.Key))
        {
            e.Handled = true;
        }
    }
    void OnTimerTick(Microsoft.UI.Dispatching.DispatcherQueueTimer sender, object args) => ReloadPendingCards();
    void OnWindowActivated(object sender, WindowActivatedEventArgs e)
    {
        // The board hides again on losing focus only when it is stashed and was opened by a peek.
        if (e.WindowActivationState == WindowActivationState.Deactivated && _stashed && _peeking) HideToStash();
    }
    void OnWindowClosing(object sender, WindowEventArgs e)
    {
        // ClearTabWindow nulls _tab when that window closes, so this only closes a tab that is
        // still open.
        _tab?.Close();
        // Bounds are skipped while stashed, so the stashed position is not stored as the window's
        // place.
        if (!_stashed) SaveWindowBounds();
        _closed = true;
        // Detaching keeps the manager from calling rebuilds and reloads on a closed board.
        _manager.NotesChanged -= RequestRebuild;
        _manager.NoteChanged -= QueueReloadForNote;
    }
    void CreateNoteAtCursor() => _manager.CreateDefaultNote();
    void CloseWindow() => _window.Close();
    void UndoInEditor() => InvokeOnFocusedTextInput(t => t.Undo(), r => r.Document.Undo());
    void RedoInEditor() => InvokeOnFocusedTextInput(t => t.Redo(), r => r.Document.Redo());
    void CutInEditor() => InvokeOnFocusedTextInput(CutFromTextBox, CutFromRichEditBox);
    void CutFromTextBox(TextBox box)
    {
        // The flag tells the private copy to cut; when it returns false, the box's own cut runs
        // instead.
        if (!CopyPrivateTextSelection(box, true)) box.CutSelectionToClipboard();
    }
    void CutFromRichEditBox(RichEditBox box)
    {
        if (!CopyPrivateRichSelection(box, true)) box.Document.Selection.Cut();
    }
    void CopyInEditor() => InvokeOnFocusedTextInput(CopyFromTextBox, CopyFromRichEditBox);
    void CopyFromTextBox(TextBox box)
    {
        if (!CopyPrivateTextSelection(box, false)) box.CopySelectionToClipboard();
    }
    void CopyFromRichEditBox(RichEditBox box)
    {
        if (!CopyPrivateRichSelection(box, false)) box.Document.Selection.Copy();
    }
    void PasteInEditor() => InvokeOnFocusedTextInput(t => t.PasteFromClipboard(), r => r.Document.Selection.Paste(0));
    void SelectAllInEditor() => InvokeOnFocusedTextInput(t => t.SelectAll(), r => r.Document.Selection.Expand(TextRangeUnit.Story));
    void FocusSearch() => _search.Focus(FocusState.Programmatic);
    void SetBoardCompactMode(bool value)
    {
        Prefs.Current.BoardCompact = value;
        Prefs.Current.Save();
        RebuildBoard();
    }
    void ReturnWindowsFromMenuBar()
    {
        var n = _manager.ReturnWindowsToDisplays();
        ToastPopup.Show(n == 0 ? Loc.Localize(SidebarStrings.AllOnScreen) : Loc.Plural(SidebarStrings.ReturnedToScreen, n), null, null, 4);
    }
    void MinimizeWindow()
    {
        // Only an overlapped presenter can minimize; with any other presenter nothing happens.
        if (_window.AppWindow.Presenter is OverlappedPresenter presenter) presenter.Minimize();
    }
    void OnTabPointerEntered(object sender, PointerRoutedEventArgs e) => Peek();
    void OnTapped(object sender, TappedRoutedEventArgs e) => Peek();
    void ClearTabWindow(object sender, WindowEventArgs e) => _tab = null;
}
