using System.Diagnostics;
using Microsoft.UI.Xaml.Controls;
using Shell;
using TackNote;
using TackNote.Desktop;

namespace Board;

/// <summary>The e-mail item of the selection's Files menu: the selected notes as a new message in the mail app.</summary>
internal static class EmailButton
{
    /// <summary>The items, reading the selection only when clicked.</summary>
    public static List<MenuFlyoutItemBase> MenuItems(NoteManager manager, Func<List<Note>> notes) =>
    [
        UiHelpers.CreateMenuItem(Loc.Localize("Send by e-mail"), () => Send(manager, notes())),
    ];

    /// <summary>
    /// One message through a mailto: link: the titles as subject, each note's title, text and
    /// checklist in the body. Private notes stay out while they are locked.
    /// </summary>
    private static void Send(NoteManager manager, List<Note> notes)
    {
        var shown = notes.Where(n => !n.IsPrivate || manager.PrivateUnlocked).ToList();
        if (shown.Count == 0) return;
        string subject = string.Join(", ", shown.Select(n => n.DisplayTitle));
        string body = string.Join("\r\n\r\n", shown.Select(n => string.Join("\r\n",
            new[] { n.DisplayTitle, n.Text.Trim() }.Concat((n.Checklist ?? []).Where(x => x.IsCheckbox)
                .Select(x => Note.Glyphs[x.Check] + " " + x.Text)))));
        Process.Start(new ProcessStartInfo("mailto:?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body)) { UseShellExecute = true });
    }
}
