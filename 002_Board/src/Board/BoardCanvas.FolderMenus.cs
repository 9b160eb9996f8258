/*
 * Small handler classes wire the board's cards and menus to the note manager and to the saved
 * preferences. Each one holds the `BoardCanvas` and the note, menu or name it serves, and exposes
 * a method used as an event handler or menu callback. Pointer presses edit the board's
 * `_selection` and `_anchor`, then call `RefreshSelection`. The menu builders clear and refill
 * their items on every call. The folder actions edit `Prefs.Current`, save it, update the matching
 * notes, save the store once, retarget `_filter` if needed and rebuild the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Resources;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Shell;
using TackNote;
using Windows.System;

namespace Board;

// Board card interaction: press selection, the file/project menus, the note context menu,
// the stash-edge menu and the project/subfolder dialogs.
internal sealed partial class BoardCanvas
{
    /// <summary>
    /// One instance per card; the creator fills `card`, `Board` and `note` before hooking
    /// `OnPointerPressed`.
    /// </summary>
    private sealed class PointerSelectHandler
    {
        public Border card;
        public BoardCanvas Board;
        public Note note;

        internal void OnPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Presses with any other button return at once, leaving the selection and `Handled`
            // untouched.
            if (!e.GetCurrentPoint(card).Properties.IsLeftButtonPressed) return;

            bool ctrl = IsKeyDown(VirtualKey.Control);
            bool shift = IsKeyDown(VirtualKey.Shift);
            // A plain press never sets `Handled`, so the press keeps routing to the card and its
            // editor.
            if (!ctrl && !shift)
            {
                // Free layout: a press on an unselected card collapses the selection to that card;
                // a press inside the selection keeps it (it may start a drag of the whole set).
                if (Board.FreeLayout)
                {
                    if (!Board._selection.Contains(note.Id))
                    {
                        Board._selection.Clear();
                        Board._selection.Add(note.Id);
                        Board._anchor = note.Id;
                        Board.RefreshSelection();
                    }
                    // Focus moves to the scroll viewer unless `IsInsideEditor` finds the original
                    // source inside this card's editor, so a press in a note's text keeps its
                    // caret.
                    if (!IsInsideEditor(e.OriginalSource as DependencyObject, card)) Board._scroll.Focus(FocusState.Programmatic);
                    return;
                }
                // Outside free layout, a plain press on an unselected card only clears the
                // selection and does not select that card; a press on a selected card changes
                // nothing.
                if (Board._selection.Count > 0 && !Board._selection.Contains(note.Id))
                {
                    Board._selection.Clear();
                    Board.RefreshSelection();
                }
                return;
            }
            // Ctrl and Shift presses are marked handled so later handlers on the route ignore
            // them.
            e.Handled = true;

            // A range needs an anchor that is still in `_order`; with no anchor, or an anchor no
            // longer listed, Shift falls through to a toggle. Example: anchor at index 5, click at
            // index 2, and indexes 2 through 5 are selected.
            if (shift && Board._anchor is Guid anchor && Board._order.IndexOf(anchor) is var from && from >= 0)
            {
                int to = Board._order.IndexOf(note.Id);
                if (!ctrl) Board._selection.Clear();   // shift w/o ctrl ranges from here; ctrl+shift unions the range
                for (int i = Math.Min(from, to); i <= Math.Max(from, to); i++) Board._selection.Add(Board._order[i]);
            }
            else
            {
                // `Remove` returns false when the card was not selected, and then it is added. The
                // anchor moves to the clicked card even when the click deselects it.
                if (!Board._selection.Remove(note.Id)) Board._selection.Add(note.Id);
                Board._anchor = note.Id;
            }
            Board.RefreshSelection();
        }
    }

    /// <summary>
    /// Builds the move-to-folder menu and carries the delete and clear-selection handlers used
    /// elsewhere on the board.
    /// </summary>
    private sealed class FileMenuBuilder
    {
        public MenuFlyout fileMenu;
        public BoardCanvas Board;

        internal void BuildItems(object sender, object e)
        {
            fileMenu.Items.Clear();
            // Saved projects come first in saved order, then projects found only on notes. `Union`
            // already drops repeats, so each name appears once.
            var projects = Prefs.Current.Projects
                .Union(Board._manager.Notes.Where(n => n.Project != null).Select(n => n.Project!))
                .Distinct();
            foreach (var project in projects)
            {
                // Each project gets its own `ProjectMenuItem`, so its callback keeps that
                // project's name rather than the loop variable.
                var projectItem = new ProjectMenuItem { Builder = this, ProjectName = project };
                fileMenu.Items.Add(UiHelpers.CreateMenuItem(projectItem.ProjectName, projectItem.MoveToProject, null, true));
                // a subfolder nests under its project
                if (Prefs.Current.Subfolders.TryGetValue(projectItem.ProjectName, out var subs))
                {
                    foreach (var sub in subs)
                    {
                        var subItem = new SubfolderMenuItem { ProjectItem = projectItem, SubfolderName = sub };
                        // Subfolder entries follow their project, labelled with a fixed prefix,
                        // and move notes into that project and subfolder together.
                        fileMenu.Items.Add(UiHelpers.CreateMenuItem(StringTable.CachedString1746() + subItem.SubfolderName, subItem.MoveToSubfolder, null, true));
                    }
                }
            }
            // The separator is added only when at least one folder entry exists, so an empty menu
            // does not start with a line.
            if (fileMenu.Items.Count > 0) fileMenu.Items.Add(new MenuFlyoutSeparator());
            // The null project and subfolder in `MoveOutOfFolders` take the selected notes out of
            // any folder.
            fileMenu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString1043()), MoveOutOfFolders, null, true));
            // `SelectedNotes` is passed as a method, not a list, so the email items can read the
            // selection when they run.
            foreach (var item in EmailButton.MenuItems(Board._manager, Board.SelectedNotes)) fileMenu.Items.Add(item);
        }

        internal void MoveOutOfFolders()
        {
            Board.MoveNotesToFolder(Board.SelectedNotes(), null, null);
        }

        internal void DeleteSelection(object sender, RoutedEventArgs e)
        {
            // The notes are collected before `_selection` is cleared, and they are then deleted
            // through the undoable path.
            List<Note> notes = Board.SelectedNotes();
            Board._selection.Clear();
            Board._manager.DeleteNotesWithUndo(notes);
        }

        internal void ClearSelection(object sender, RoutedEventArgs e)
        {
            Board._selection.Clear();
            Board.RefreshSelection();
        }
    }

    /// <summary>
    /// Holds one project name for its menu entry and reaches the board through `Builder`.
    /// </summary>
    private sealed class ProjectMenuItem
    {
        public string ProjectName;
        public FileMenuBuilder Builder;

        internal void MoveToProject()
        {
            Builder.Board.MoveNotesToFolder(Builder.Board.SelectedNotes(), ProjectName, null);
        }
    }

    private sealed class SubfolderMenuItem
    {
        public string SubfolderName;
        public ProjectMenuItem ProjectItem;

        /// <summary>
        /// Reads the project name from the linked `ProjectItem`, so a subfolder move always carries
        /// its parent project.
        /// </summary>
        internal void MoveToSubfolder()
        {
            var board = ProjectItem.Builder.Board;
            board.MoveNotesToFolder(board.SelectedNotes(), ProjectItem.ProjectName, SubfolderName);
        }
    }

    private sealed class ColorChangeHandler
    {
        public string hex;
        public FileMenuBuilder Builder;

        /// <summary>
        /// Every selected note gets the same hex and is touched. The store is saved once after the
        /// loop, then listeners are notified and the board is rebuilt.
        /// </summary>
        internal void ApplyColor()
        {
            foreach (var note in Builder.Board.SelectedNotes())
            {
                note.ColorHex = hex;
                note.Touch();
            }
            Builder.Board._manager.Store.SaveAll();
            Builder.Board._manager.NotifyChanged();
            Builder.Board.RebuildBoard();
        }
    }

    private sealed class NoteContextMenuBuilder
    {
        public MenuFlyout menu;
        public BoardCanvas Board;
        public Note note;

        /// <summary>
        /// Fixed order: open, open in window, optional recenter, optional restick, the card items
        /// between two separators, and trash last.
        /// </summary>
        internal void BuildMenu(object sender, object e)
        {
            menu.Items.Clear();
            menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString1747()), OpenNote, StringTable.CachedString982(), true));
            menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString570()), OpenInWindow, StringTable.CachedString984(), true));
            // Recenter is offered only for anchorless notes.
            if (note.Anchorless) menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString1748()), RecenterNote, null, true));
            // `NeedsHome` is checked before `BoardOnly`, so at most one restick entry appears.
            // Both entries call `StartRestick`, differing only in label.
            if (note.NeedsHome) menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString1749()), RestickNeedingHome, StringTable.CachedString350(), true));
            else if (note.BoardOnly) menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString1750()), RestickBoardOnly, StringTable.CachedString350(), true));
            menu.Items.Add(new MenuFlyoutSeparator());
            foreach (var item in Board.BuildCardMenuItems(note.Id)) menu.Items.Add(item);
            menu.Items.Add(new MenuFlyoutSeparator());
            menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.CachedString415()), TrashNote, StringTable.CachedString311(), true));
        }

        internal void OpenNote() => Board._manager.Open(note);

        internal void OpenInWindow() => Board._manager.OpenExpanded(note);

        internal void RecenterNote() => Board._manager.RestickNote(note);

        internal void RestickNeedingHome() => Board._manager.StartRestick(note);

        internal void RestickBoardOnly() => Board._manager.StartRestick(note);

        internal void TrashNote() => Board._manager.TrashNote(note);
    }

    private sealed class NoteDoubleTapHandler
    {
        public BoardCanvas Board;
        public Note note;

        /// <summary>
        /// A double tap does the same as the menu's Open entry.
        /// </summary>
        internal void OnDoubleTapped(object sender, DoubleTappedRoutedEventArgs e)
        {
            Board._manager.Open(note);
        }
    }

    private sealed class StashEdgeMenuBuilder
    {
        public MenuFlyout menu;
        public BoardCanvas Board;

        /// <summary>
        /// Four radio entries pair a stored key with a localized label. The entry whose key equals
        /// `BoardStashEdge` is checked; if the saved value matches none, none is checked.
        /// </summary>
        internal void BuildEdgeMenu(object sender, object e)
        {
            menu.Items.Clear();
            var edges = new (string Key, string Label)[]
            {
                (StringTable.CachedString426(), Loc.Localize(StringTable.CachedString1539())),
                (StringTable.CachedString431(), Loc.Localize(StringTable.CachedString1541())),
                (StringTable.CachedString427(), Loc.Localize(StringTable.CachedString1751())),
                (StringTable.CachedString428(), Loc.Localize(StringTable.CachedString1752())),
            };
            foreach (var (key, label) in edges)
            {
                // A separate `StashEdgeChoice` per entry keeps each key for its callback.
                var choice = new StashEdgeChoice { Builder = this, key = key };
                menu.Items.Add(UiHelpers.CreateRadioMenuItem(label, StringTable.CachedString1753(), Prefs.Current.BoardStashEdge == choice.key, choice.SelectEdge));
            }
        }
    }

    private sealed class StashEdgeChoice
    {
        public string key;
        public StashEdgeMenuBuilder Builder;

        internal void SelectEdge()
        {
            // The edge is stored and saved before `Stash` runs, so the board stashes toward the
            // new edge.
            Prefs.Current.BoardStashEdge = key;
            Prefs.Current.Save();
            Builder.Board.Stash();
        }
    }

    private sealed class NoteActionHandler
    {
        public Note note;
        public BoardCanvas Board;

        /// <summary>
        /// Routed-event versions of open and open-in-window, for buttons rather than menu
        /// callbacks.
        /// </summary>
        internal void OnOpenClicked(object sender, RoutedEventArgs e)
        {
            Board._manager.Open(note);
        }

        internal void OnOpenInWindowClicked(object sender, RoutedEventArgs e)
        {
            Board._manager.OpenExpanded(note);
        }
    }

    private sealed class ProjectFilter
    {
        public string ProjectName;

        /// <summary>
        /// Plain equality, so a null `ProjectName` matches notes with no project.
        /// </summary>
        internal bool MatchesProject(Note note) => note.Project == ProjectName;
    }

    private sealed class SubfolderFilter
    {
        public string SubfolderName;
        public ProjectFilter ProjectFilter;

        /// <summary>
        /// Both the linked project name and the subfolder must match; a note with the right
        /// subfolder under another project is excluded.
        /// </summary>
        internal bool MatchesSubfolder(Note note) => note.Project == ProjectFilter.ProjectName && note.Subfolder == SubfolderName;
    }

    private sealed class ProjectActions
    {
        public string project;
        public BoardCanvas Board;

        /// <summary>
        /// A null, empty or whitespace answer cancels. The name is trimmed, a project without a
        /// list gets one, and an existing name is not added twice. Only the sidebar is rebuilt,
        /// since no note changes.
        /// </summary>
        internal async void AddSubfolderAsync()
        {
            string name = await DialogPrompts.TextPrompt(
                Loc.Localize(StringTable.CachedString2030()),
                Loc.Localize(StringTable.CachedString2031(), new object[] { project }),
                StringTable.CachedString117(),
                Loc.Localize(StringTable.CachedString1734()));
            if (string.IsNullOrWhiteSpace(name)) return;
            if (!Prefs.Current.Subfolders.TryGetValue(project, out var subs))
                subs = Prefs.Current.Subfolders[project] = new List<string>();
            if (!subs.Contains(name.Trim())) subs.Add(name.Trim());
            Prefs.Current.Save();
            Board.RebuildSidebar();
        }

        internal async void RenameProjectAsync()
        {
            string name = await DialogPrompts.TextPrompt(
                Loc.Localize(StringTable.CachedString2032()),
                Loc.Localize(StringTable.CachedString2033(), new object[] { project }),
                project,
                Loc.Localize(StringTable.CachedString1762()));
            // A name that trims to the current one is treated as a cancel.
            if (string.IsNullOrWhiteSpace(name) || name.Trim() == project) return;
            name = name.Trim();
            // Example: with projects A and B, renaming A to B finds A at index 0, sees B exists
            // and removes A, leaving just B.
            int index = Prefs.Current.Projects.IndexOf(project);
            // A project known only from its notes is added to the saved list instead of replaced
            // in place; a name that is already a project merges into it and is not listed twice.
            if (Prefs.Current.Projects.Contains(name)) { if (index >= 0) Prefs.Current.Projects.RemoveAt(index); }
            else if (index >= 0) Prefs.Current.Projects[index] = name;
            else Prefs.Current.Projects.Add(name);
            // The subfolder list moves to the new key so subfolders stay with the renamed project,
            // joined with the subfolders the name already had.
            if (Prefs.Current.Subfolders.Remove(project, out var subs))
                Prefs.Current.Subfolders[name] = Prefs.Current.Subfolders.TryGetValue(name, out var kept) ? kept.Union(subs).ToList() : subs;
            Prefs.Current.Save();
            // Notes are moved after the preferences are saved. Each note is touched, and the store
            // is saved once.
            foreach (var note in Board._manager.Notes.Where(n => n.Project == project))
            {
                note.Project = name;
                note.Touch();
            }
            Board._manager.Store.SaveAll();
            // A board filtered to the old project follows the rename and keeps its subfolder.
            if (Board._filter is ProjectScope scope && scope.Project == project) Board._filter = new ProjectScope(name, scope.Sub);
            Board.RebuildBoard();
        }

        internal async void RemoveProjectAsync()
        {
            // The notes are copied to a list first, so clearing their `Project` cannot change what
            // is being iterated or deleted.
            var notes = Board._manager.Notes.Where(n => n.Project == project).ToList();
            bool deleteNotes = false;
            // The prompt appears only when the project has notes; an empty project is removed
            // without asking.
            if (notes.Count > 0)
            {
                var choice = await DialogPrompts.ChoicePrompt(
                    Loc.Localize(StringTable.CachedString2034(), new object[] { project }),
                    Loc.Plural(StringTable.CachedString2035(), notes.Count),
                    new[] { Loc.Localize(StringTable.CachedString2036()), Loc.Localize(StringTable.CachedString2037()) },
                    false);
                // Dismissing the prompt returns before anything changes. Button index 1, the
                // second choice, deletes the notes; the first keeps them.
                if (!choice.HasValue) return;
                deleteNotes = choice.Value.Item1 == 1;
            }
            Prefs.Current.Projects.Remove(project);
            Prefs.Current.Subfolders.Remove(project);
            Prefs.Current.Save();
            if (deleteNotes)
            {
                Board._manager.DeleteNotesWithUndo(notes);
            }
            else
            {
                // Kept notes lose both project and subfolder, so none is left pointing at a
                // removed folder.
                foreach (var note in notes)
                {
                    note.Project = null;
                    note.Subfolder = null;
                    note.Touch();
                }
            }
            Board._manager.Store.SaveAll();
            // Any view of the removed project, including one of its subfolders, falls back to all
            // notes.
            if (Board._filter is ProjectScope scope && scope.Project == project) Board._filter = new AllNotesFilter();
            Board.RebuildBoard();
        }
    }

    private sealed partial class SubfolderActions
    {
        public string sub;
        public string project;
        public BoardCanvas Board;

        internal async void RenameSubfolderAsync()
        {
            string name = await DialogPrompts.TextPrompt(
                Loc.Localize(StringTable.CachedString2038()),
                Loc.Localize(StringTable.CachedString2039(), new object[] { sub, project }),
                sub,
                Loc.Localize(StringTable.CachedString1762()));
            if (string.IsNullOrWhiteSpace(name) || name.Trim() == sub) return;
            name = name.Trim();
            // A project with no stored list gets a temporary empty one. Prefs then stays
            // unchanged, but matching notes are still renamed below.
            var subs = Prefs.Current.Subfolders.GetValueOrDefault(project) ?? new List<string>();
            // A name already used in this project only shows a notice and returns, so two
            // subfolders never share a name.
            if (subs.Contains(name))
            {
                await DialogPrompts.ConfirmPrompt(
                    Loc.Localize(StringTable.CachedString2040()),
                    Loc.Localize(StringTable.CachedString2041(), new object[] { project, name }),
                    Loc.Localize(StringTable.CachedString1757()));
                return;
            }
            int index = subs.IndexOf(sub);
            // Replacing at the same index keeps the subfolder's place in the list.
            if (index >= 0) subs[index] = name;
            Prefs.Current.Save();
            // Only notes in both this project and this subfolder are renamed; a same-named
            // subfolder in another project stays untouched.
            foreach (var note in Board._manager.Notes.Where(n => n.Project == project && n.Subfolder == sub))
            {
                note.Subfolder = name;
                note.Touch();
            }
            Board._manager.Store.SaveAll();
            // The filter is retargeted only when it shows exactly this project and subfolder.
            if (Board._filter is ProjectScope scope && scope.Project == project && scope.Sub == sub) Board._filter = new ProjectScope(project, name);
            Board.RebuildBoard();
        }
    }
}
