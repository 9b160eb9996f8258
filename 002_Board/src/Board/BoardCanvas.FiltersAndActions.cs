/*
 * Defines sidebar filter records and the handlers behind menu commands: board and project
 * creation, file import and export, emptying the trash, the version toast, opening the data
 * folder, and edit commands for text boxes. Project creation trims the entered name, saves it to
 * Prefs only when it is new, then rebuilds the sidebar.
 */
#region

using System.Diagnostics;
using App.Resources;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml.Controls;
using TackNote;

#endregion

namespace Board;

internal sealed partial class BoardCanvas
{
    #region Menu entries

    private sealed partial record ProjectScope;

    /// <summary>
    /// Carries a Key in addition to the display name passed to SidebarFilter.
    /// </summary>
    private sealed record AppFilter(string Key, string Name) : SidebarFilter(Name);

    private sealed record NoProjectFilter() : SidebarFilter(Loc.Localize(StringTable.DEFAULT_PROJECT_ITEM));

    private sealed record TrashFilter() : SidebarFilter(Loc.Localize(StringTable.DEFAULT_LABEL_ITEM));

    #endregion

    async void PromptNewBoard() => await CreateBoardAsync();

    /// <summary>
    /// Each picker wrapper awaits the operation and shows its result as a notice.
    /// </summary>
    async void ImportFile() => ShowNotice(await FilePickers.ImportFileAsync(windowHandle, _manager));

    async void ImportFiles() => ShowNotice(await FilePickers.ImportFilesAsync(windowHandle, _manager));

    async void ExportToFolder() => ShowNotice(await FilePickers.ExportToFolderAsync(windowHandle, _manager));

    async Task OnCreateProject()
    {
        string? name = await DialogPrompts.TextPrompt(
            Loc.Localize(StringTable.NEW_PROJECT_TITLE), Loc.Localize(StringTable.NEW_PROJECT_CREATE), StringTable.CachedString117(),
            Loc.Localize(StringTable.NEW_PROJECT_INVALID));

        // A cancelled or blank prompt returns without changing prefs or the sidebar.
        if (string.IsNullOrWhiteSpace(name))
        {
            return;
        }

        // Trimming happens before the duplicate check, so " Work " matches an existing "Work" and
        // is not added twice.
        string trimmedName = name.Trim();
        if (!Prefs.Current.Projects.Contains(trimmedName))
        {
            Prefs.Current.Projects.Add(trimmedName);
            Prefs.Current.Save();
        }

        // The sidebar is rebuilt even when the project already existed.
        RebuildSidebar();
    }

    async void OnEmptyTrash()
    {
        Prefs prefs = Prefs.Current;
        // The prompt appears only when ConfirmEmptyTrash is set and shows the trash count;
        // declining returns before anything is deleted.
        if (prefs.ConfirmEmptyTrash &&
            !await DialogPrompts.ConfirmPrompt(
                Loc.Localize(StringTable.EMPTY_TRASH_TITLE), Loc.Localize(StringTable.EMPTY_TRASH_CONFIRM),
                Loc.Plural(StringTable.EMPTY_TRASH_COUNT, _manager.Trash.Count)))
        {
            return;
        }

        _manager.EmptyTrash();
    }

    static void ShowVersionDialog()
    {
        Version? version = typeof(BoardCanvas).Assembly.GetName().Version;
        ToastPopup.Show(Loc.Localize(StringTable.ABOUT_APP_VERSION, new object[] { version?.ToString(3)! }), null, null, 5);
    }

    static void OpenDataFolder() =>
        _ = Process.Start(new ProcessStartInfo(StringTable.DateTimeFormat, NoteStore.Dir) { UseShellExecute = true });

    /// <summary>
    /// Each edit command has a TextBox form and a RichEditBox form; the RichEditBox forms act
    /// through its Document.
    /// </summary>
    static void UndoTextBox(TextBox tb) => tb.Undo();

    static void UndoRichEdit(RichEditBox rb) => rb.Document.Undo();

    static void RedoTextBox(TextBox tb) => tb.Redo();

    static void RedoRichEdit(RichEditBox rb) => rb.Document.Redo();

    static void PasteTextBox(TextBox tb) => tb.PasteFromClipboard();

    static void PasteRichEdit(RichEditBox rb) => rb.Document.Selection.Paste(0);

    static void SelectAllTextBox(TextBox tb) => tb.SelectAll();

    /// <summary>
    /// Expanding the selection to Story selects the whole document.
    /// </summary>
    static void SelectAllRichEdit(RichEditBox rb) => rb.Document.Selection.Expand(TextRangeUnit.Story);
}
