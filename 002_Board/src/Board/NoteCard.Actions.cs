/*
 * Gives a note card the actions its buttons, menus and media chips run: text formatting, the
 * reminder menu, voice memo and image handling, a background flash and copying the note as
 * Markdown. Most handlers follow the same order: change the Note, call NotifyNoteChanged, then
 * refresh the view with UpdateIndicators or RebuildMediaRow. Formatting goes through
 * ApplyFormatToSelection, which takes two delegates: one for the editor's character format and one
 * for the stored note field.
 */
using System.Text;
using App.Resources;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Shell;
using TackNote;
using Windows.ApplicationModel.DataTransfer;
using Windows.UI;
using MenuFlyoutSeparator = Microsoft.UI.Xaml.Controls.MenuFlyoutSeparator;
using VerticalAlignment = Microsoft.UI.Xaml.VerticalAlignment;
namespace Board;

/// <summary>One note, drawn.</summary>
sealed partial class NoteCard : Grid
{
    /// <summary>
    /// A null color resets the text color: the editor draws the selection in the current palette's
    /// ink color, while the note stores null instead of a hex value.
    /// </summary>
    void ApplyTextColor(Color? color)
    {
        ApplyFormatToSelection(
            format => format.ForegroundColor = color ?? ColorPalette.Current.InkColor,
            n => n.TextColorHex = color is { } value ? ColorSwatchFactory.ToHex(value) : null);
    }

    /// <summary>
    /// Clears the menu and rebuilds it from scratch, so items from an earlier opening never pile
    /// up.
    /// </summary>
    void BuildReminderFlyout(MenuFlyout menu)
    {
        {
            menu.Items.Clear();
            // Read once, so every preset is measured from the moment the menu was built, not from
            // when an item is clicked.
            DateTime now = DateTime.Now;
            menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.InAnHour()), () => ApplyReminderTime(now.AddHours(1))));
            menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.InThreeHours()), () => ApplyReminderTime(now.AddHours(3))));
            DateTime evening = now.Date.AddHours(18);
            // The evening preset appears only if today's 18:00 is more than ten minutes away; at
            // 17:55 it is left out.
            if (evening > now.AddMinutes(10)) menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.ThisEvening()), () => ApplyReminderTime(evening)));
            menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.TomorrowMorning()), () => ApplyReminderTime(now.Date.AddDays(1).AddHours(9))));
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so on a Wednesday (3) this gives (1
            // - 3 + 7) % 7 = 5 days. On a Monday it gives 0, which the next line turns into 7,
            // meaning the following week's Monday.
            int toMonday = (1 - (int)now.DayOfWeek + 7) % 7;
            menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.NextMonday()), () => ApplyReminderTime(now.Date.AddDays(toMonday == 0 ? 7 : toMonday).AddHours(9))));
            menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.PickTime()), async () => await EditReminderAsync()));
            menu.Items.Add(new MenuFlyoutSeparator());
            var repeatMenu = new MenuFlyoutSubItem { Text = Loc.Localize(StringTable.RepeatMenu()) };
            // Each entry pairs a stored repeat key with its label, and the radio item is checked
            // when the key equals the note's current ReminderRepeat.
            foreach ((var key, var label) in new (string, string)[]
            {
                (StringTable.CachedString324(), Loc.Localize(StringTable.NoRepeat())),
                (StringTable.CachedString240(), Loc.Localize(StringTable.Daily())),
                (StringTable.WeekdaysKey(), Loc.Localize(StringTable.Weekdays())),
                (StringTable.WeeklyKey(), Loc.Localize(StringTable.Weekly())),
                (StringTable.MonthlyKey(), Loc.Localize(StringTable.Monthly())),
            })
                repeatMenu.Items.Add(UiHelpers.CreateRadioMenuItem(label, StringTable.RepeatGroup(), key == Note.ReminderRepeat, () =>
                {
                    Note.ReminderRepeat = key;
                    NotifyNoteChanged();
                    UpdateIndicators();
                }));
            menu.Items.Add(repeatMenu);
            menu.Items.Add(UiHelpers.CreateToggleMenuItem(Loc.Localize(StringTable.AutoOpen()), Note.NudgeOnOpen, on =>
            {
                Note.NudgeOnOpen = on;
                NotifyNoteChanged();
                UpdateIndicators();
            }));
            // Clearing is offered only when a time is set or a reminder has already fired.
            if (Note.ReminderAt.HasValue || Note.ReminderFired)
            {
                menu.Items.Add(new MenuFlyoutSeparator());
                menu.Items.Add(UiHelpers.CreateMenuItem(Loc.Localize(StringTable.ClearReminder()), () =>
                {
                    Note.ReminderAt = null;
                    Note.ReminderFired = false;
                    // Resets the repeat to the key that the no-repeat entry above uses.
                    Note.ReminderRepeat = StringTable.CachedString324();
                    NotifyNoteChanged();
                    UpdateIndicators();
                }));
            }
        }
    }

    /// <summary>
    /// Fills the menu on each Opening, so its items reflect the note as it is when the menu opens.
    /// </summary>
    MenuFlyout CreateMoreMenu()
    {
        var moreMenu = new MenuFlyout();
        moreMenu.Opening += (_, _) => FillContextMenu(moreMenu);
        return moreMenu;
    }

    /// <summary>
    /// A null folder moves the note to the project itself rather than to a folder inside it.
    /// </summary>
    Action MoveToProjectAction(string project) => () => MoveToFolder(project, null);

    Action MoveToFolderAction(string project, string folder) => () => MoveToFolder(project, folder);

    Action SetPriorityAction(int level) => () =>
    {
        Note.Priority = level;
        NotifyNoteChanged();
        UpdateIndicators();
    };

    /// <summary>
    /// Hooks up the play button and returns the removal action. Removal stops playback first if
    /// this memo is playing, then drops the memo from the note and deletes its file.
    /// </summary>
    Action WireMemoChip(ButtonBase play, VoiceMemo memo)
    {
        play.Click += async (_, _) => await VoiceRecorder.TogglePlayAsync(memo);
        return () =>
        {
            if (VoiceRecorder.Playing == memo.Id) VoiceRecorder.StopPlayback();
            Note.VoiceMemos.Remove(memo);
            ProjectFiles.DeleteFile(ProjectFiles.VoiceDir, memo.Filename);
            NotifyNoteChanged();
            RebuildMediaRow();
        };
    }

    (Action Open, Action Copy, Action Remove) WireImageTile(UIElement tile, NoteImage image)
    {
        // A tap opens the viewer unless the note is locked; the returned Open action makes the
        // same check.
        tile.Tapped += (_, _) =>
        {
            if (!AppLock.IsNoteLocked(Note)) ImageViewer.Show(Note, image);
        };
        return (
            () =>
            {
                if (!AppLock.IsNoteLocked(Note)) ImageViewer.Show(Note, image);
            },
            async () =>
            {
                if (AppLock.IsNoteLocked(Note)) return;
                Windows.Storage.Streams.IRandomAccessStream stream = await ImageHelper.OpenImageStreamAsync(ProjectFiles.ImagesDir, image.Filename);
                // A null stream means the image could not be opened, so nothing is copied.
                if (stream is null) return;
                DataPackage package = new();
                package.SetBitmap(Windows.Storage.Streams.RandomAccessStreamReference.CreateFromStream(stream));
                // The note's private flag is passed along, so the clipboard helper can treat
                // private content differently.
                ClipboardHelper.CopyToClipboard(package, Note.IsPrivate);
            },
            () =>
            {
                Note.Images.Remove(image);
                ProjectFiles.DeleteFile(ProjectFiles.ImagesDir, image.Filename);
                NotifyNoteChanged();
                RebuildMediaRow();
            });
    }

    void WireFlash(DispatcherQueueTimer timer, Color flash, Color fill)
    {
        int ticks = 0;
        timer.Tick += (t, _) =>
        {
            // Even ticks show the flash color and odd ticks the fill color: ticks 0, 2 and 4
            // flash, ticks 1, 3 and 5 fill.
            Background = new SolidColorBrush(ticks % 2 == 0 ? flash : fill);
            // After the sixth tick the timer stops, and ApplyNoteAppearance replaces the last fill
            // brush with the note's normal look.
            if (++ticks >= 6)
            {
                t.Stop();
                ApplyNoteAppearance();
            }
        };
    }

    /// <summary>
    /// A null name shows the default font in the editor, while the note stores null.
    /// </summary>
    void SetNoteFont(string? name) => ApplyFormatToSelection(c => c.Name = name ?? StringTable.DefaultFontName(), n => n.FontName = name);

    void SetNoteSize(int value)
    {
        // The format size is the box value plus one, as ApplyDefaultFormat sets it.
        ApplyFormatToSelection(
            c => c.Size = value + 1,
            n => n.FontSize = value);
    }

    /// <summary>
    /// Unlike SetNoteSize, this uses the value unchanged: 12 gives a format size of 12, not 13.
    /// </summary>
    void SetNoteSegmentSize(int value)
    {
        ApplyFormatToSelection(
            c => c.Size = value,
            n => n.FontSize = value);
    }
    void FocusEditorWhenLoaded(Control target)
    {
        if (!target.IsLoaded)
        {
            // A one-shot handler that unsubscribes itself, so focus is set only on the first
            // Loaded event.
            target.Loaded += OnTargetLoaded;

            void OnTargetLoaded(object s, RoutedEventArgs a)
            {
                target.Loaded -= OnTargetLoaded;
                FocusEditor();
            }

            return;
        }

        FocusEditor();
    }

    void RememberLanguageMode(string lang)
    {
        // Adds the last Markdown mode to Languages unless a case-insensitive match is already
        // there: "python" is not added when "Python" exists. Re-sorting keeps the list in order.
        string current = LastMarkdownMode;
        if (Languages.Any(name => string.Equals(name, current, StringComparison.OrdinalIgnoreCase))) return;
        Languages.Add(current);
        Languages.Sort(StringComparer.OrdinalIgnoreCase);
    }

    async Task AddImageAsync(NoteImage image)
    {
        // A null image shows a toast and leaves the note unchanged.
        if (image is null)
        {
            ToastPopup.Show(Loc.Localize(StringTable.CouldntReadImage()), null, null, 3);
            return;
        }

        Note.Images.Add(image);
        Logger.WriteLine($"image added {image.Width}x{image.Height} ocr={image.OcrText?.Length ?? 0}");

        if (!string.IsNullOrWhiteSpace(image.OcrText))
        {
            // Recognized text goes into the body only when KeepRecognizedTextAsync returns true.
            bool claimed = await KeepRecognizedTextAsync(image.OcrText);
            if (claimed) SetBodyText(image.OcrText);
        }

        NotifyNoteChanged();
        RebuildMediaRow();
        await Task.CompletedTask;
    }

    async Task<bool> CopyMarkdown()
    {
        // Asks to unlock only for a private note that is not already unlocked; if unlocking fails,
        // the method returns false and copies nothing.
        if (Note.IsPrivate && !_host.PrivateUnlocked && !await _host.CheckUnlockAsync()) return false;

        StringBuilder sb = new();
        if (!string.IsNullOrWhiteSpace(Note.Title)) sb.AppendLine(Note.Title).AppendLine();
        if (!string.IsNullOrWhiteSpace(Note.Text)) sb.AppendLine(Note.Text);

        if (Note.HasRealTasks)
        {
            sb.AppendLine();
            // Empty checklist items are skipped, and each indent level adds two spaces, so indent
            // 2 gives four spaces before the checkbox.
            foreach (ChecklistItem it in Note.Checklist.Where(static it => it.Text.Length > 0))
                sb.AppendLine($"{new string(' ', it.Indent * 2)}{(it.Done ? StringTable.CheckboxChecked() : StringTable.CheckboxUnchecked())}{StringTable.ChecklistSeparator()}{it.Text}");
        }

        DataPackage package = new();
        package.SetText(sb.ToString().TrimEnd());
        // Returns whatever the clipboard helper reports for the copy.
        return ClipboardHelper.CopyToClipboard(package, Note.IsPrivate);
    }
}
