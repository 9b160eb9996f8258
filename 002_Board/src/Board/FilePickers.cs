/*
 * Lets the user choose folders or files through Windows pickers bound to the owner window, passes
 * the chosen paths to note export or import, and returns a localized status line, or null when a
 * picker or prompt is cancelled. Export first demands an unlock whenever any note is private.
 */
using App.Resources;
using TackNote;
using TackNote.Desktop;
using Windows.Storage.Pickers;
using WinRT.Interop;

namespace Board;

internal static class FilePickers
{
    /// <summary>Pick a folder and export the notes into it with a password; returns a status line or null if cancelled.</summary>
    public static async Task<string?> ExportToFolderAsync(nint owner, NoteManager manager)
    {
        // A failed unlock returns a status message rather than null, so callers can tell it apart
        // from a cancelled picker.
        if (!await CheckPrivateNotesAsync(manager))
            return Loc.Localize(StringTable.CachedString1783());

        FolderPicker picker = new()
        {
            SuggestedStartLocation = PickerLocationId.DocumentsLibrary,
            FileTypeFilter = { StringTable.CachedString750() }
        };
        // Desktop pickers must be tied to the owner window handle before they are shown.
        InitializeWithWindow.Initialize(picker, owner);

        var folder = await picker.PickSingleFolderAsync();
        var folderPath = folder?.Path;
        if (folderPath is null)
            return null;

        var password = await DialogPrompts.PasswordPrompt(Loc.Localize(StringTable.CachedString1784()), Loc.Localize(StringTable.CachedString1785()), true);
        // A null or empty password is treated as a cancel.
        if (string.IsNullOrEmpty(password)) return null;

        try
        {
            var exported = NoteTransfer.ExportNotes(folderPath, password, manager.Notes);
            // The message gets both the total note count and the number actually exported.
            return Loc.Plural(StringTable.CachedString1786(), manager.Notes.Count, exported);
        }
        catch (Exception ex)
        {
            // Any export failure becomes a status line carrying the exception message instead of
            // propagating.
            return Loc.Localize(StringTable.CachedString1787(), ex.Message);
        }
    }

    public static async Task<string?> ImportFileAsync(nint owner, NoteManager manager)
    {
        FileOpenPicker picker = new()
        {
            SuggestedStartLocation = PickerLocationId.DocumentsLibrary,
            FileTypeFilter = { StringTable.CachedString702() }
        };
        WinRT.Interop.InitializeWithWindow.Initialize(picker, owner);

        var file = await picker.PickSingleFileAsync();
        var path = file?.Path;
        if (path is null)
            return null;

        // No passphrase is asked for here; the manager produces the status text itself.
        return await manager.ImportNotesAsync(path);
    }

    /// <summary>Pick one or more project files and import their notes.</summary>
    public static async Task<string?> ImportFilesAsync(nint owner, NoteManager manager)
    {
        FileOpenPicker picker = new()
        {
            SuggestedStartLocation = PickerLocationId.DocumentsLibrary
        };
        foreach (var ext in NoteImporter.Extensions)
            picker.FileTypeFilter.Add(ext);
        WinRT.Interop.InitializeWithWindow.Initialize(picker, owner);

        var files = await picker.PickMultipleFilesAsync();
        if (files.Count == 0)
            return null;

        var passphrase = await DialogPrompts.TextPrompt(Loc.Localize(StringTable.CachedString1788()), Loc.Localize(StringTable.CachedString1789()), StringTable.CachedString117(), Loc.Localize(StringTable.CachedString1790()));
        // Only null cancels; an empty passphrase is still passed on to the import.
        if (passphrase is null) return null;
        var added = manager.ImportNotes(files.Select(f => f.Path), passphrase);
        // Zero imported notes gives its own message instead of a plural count.
        return added == 0 ? Loc.Localize(StringTable.CachedString1792()) : Loc.Plural(StringTable.CachedString1791(), added, NoteImporter.ImportedProject);
    }

    internal static async Task<bool> CheckPrivateNotesAsync(NoteManager manager)
    {
        // The unlock prompt appears only when at least one note is private; otherwise the result
        // is true at once.
        return !manager.Notes.Any(n => n.IsPrivate) || await manager.CheckUnlockAsync();
    }
}
