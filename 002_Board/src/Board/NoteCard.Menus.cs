/*
 * Builds and refreshes a note card's chrome, which includes the priority flag, the reminder chip,
 * the lock and folder buttons, the privacy cover, colour and ink flyouts, font sizing, and the
 * project, reminder and context menus. Each menu is rebuilt from the current Note state when it
 * opens, so the checked items match the note at that moment. Menu and flyout callbacks go through
 * small handler objects, each holding the card and the value for one item. Every change writes to
 * Note, then calls NotifyNoteChanged, and most also refresh the visuals through UpdateIndicators
 * or ApplyNoteAppearance. The _loading flag is raised while controls are filled from the note, so
 * their change events do not write back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Resources;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Shell;
using Windows.ApplicationModel.DataTransfer;

namespace Board;

/// A note's surface. The host supplies where it lives and how it moves.
sealed partial class NoteCard : Grid
{
    void UpdateIndicators()
    {
        // Priorities 1 and 2 each get their own fixed icon colour. Any other value passes null,
        // which leaves the default icon colour.
        UiHelpers.SetIconColor(_flagButton, Note.Priority switch
        {
            1 => Windows.UI.Color.FromArgb(255, 232, 154, 28),
            2 => Windows.UI.Color.FromArgb(255, 217, 58, 43),
            _ => null,
        });
        // Priority 0 dims the flag to 35% opacity instead of hiding it, so the button stays
        // usable.
        _flagButton.Opacity = Note.Priority == 0 ? .35 : 1;
        // The chip shows when any reminder state exists: a scheduled time, a nudge on open, or a
        // reminder that has already fired.
        _reminderChip.Visibility = Note.ReminderAt is not null || Note.NudgeOnOpen || Note.ReminderFired
            ? Visibility.Visible : Visibility.Collapsed;
        // A fired reminder overrides the normal styling with a solid alert background and white
        // text until ApplyReminderTime clears ReminderFired.
        if (Note.ReminderFired)
        {
            _reminderChip.Content = TackNote.Loc.Localize(StringTable.CachedString1032());
            _reminderChip.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 217, 58, 43));
            _reminderChip.Foreground = new SolidColorBrush(Microsoft.UI.Colors.White);
        }
        else
        {
            // With no ReminderAt, the chip falls back to a fixed localized label. This is the
            // nudge-only case.
            var when = Note.ReminderAt is { } at
                ? UiHelpers.FormatRelativeDate(at)
                : TackNote.Loc.Localize(StringTable.CachedString1033());
            // Any repeat setting other than the one compared here adds a localized suffix to the
            // chip text.
            if (Note.ReminderRepeat != StringTable.CachedString324())
            {
                when += TackNote.Loc.Localize(StringTable.CachedString1034());
            }
            _reminderChip.Content = when;
            // The normal chip uses a translucent black wash with alpha 48 of 255, so the note's
            // own colour shows through.
            _reminderChip.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(48, 0, 0, 0));
            _reminderChip.Foreground = new SolidColorBrush(UiHelpers.InkColor);
        }
        UiHelpers.SetIconColor(_bellButton,
            Note.ReminderFired ? Windows.UI.Color.FromArgb(255, 217, 58, 43) : null);
        UiHelpers.SetIconGlyph(_lockButton, Note.IsPrivate ? StringTable.CachedString392() : StringTable.CachedString976());
        ToolTipService.SetToolTip(_lockButton, Note.IsPrivate ? TackNote.Loc.Localize(StringTable.CachedString1036()) : TackNote.Loc.Localize(StringTable.CachedString1035()));
        UiHelpers.SetIconColor(_folderButton,
            Note.Project is null ? null : Windows.UI.Color.FromArgb(255, 43, 108, 217));
        ToolTipService.SetToolTip(_folderButton, Note.Project is null ? TackNote.Loc.Localize(StringTable.CachedString1038()) : TackNote.Loc.Localize(StringTable.CachedString1037(), Note.Project));
        // Only the card form shows the time since the last update. The other form sets the fixed
        // table string.
        _footerInfo.Text = IsCard ? UiHelpers.FormatTimeAgo(Note.UpdatedAt) : StringTable.CachedString117();
    }

    public void UpdatePrivacyCover()
    {
        // A private note is covered only while the host reports private notes as locked. Unlocking
        // through _host and calling this again reveals it.
        var locked = Note.IsPrivate && !_host.PrivateUnlocked;
        // Focus is checked before the content is collapsed, because afterwards the focused element
        // is hidden and focus would be lost instead of being moved to the lock button.
        var wasFocused = locked && IsFocusInContent();
        _privacyCover.Visibility = locked ? Visibility.Visible : Visibility.Collapsed;
        var accessibility = locked ? AccessibilityView.Raw : AccessibilityView.Content;
        foreach (var element in new FrameworkElement[] { _titleBox, _content, _media, _formatBar })
        {
            // When unlocked, the media strip shows only if it has items and the format bar only if
            // it is switched on. The title and content always show.
            element.Visibility = locked ? Visibility.Collapsed : element == _media ?
                _mediaHasItems ? Visibility.Visible : Visibility.Collapsed :
                element == _formatBar ? _formatOn ? Visibility.Visible : Visibility.Collapsed :
                Visibility.Visible;
            // Raw view removes the hidden elements from the automation Content view, so screen
            // readers cannot reach text under the cover.
            AutomationProperties.SetAccessibilityView(element, accessibility);
        }
        _titleBox.IsEnabled = _body.IsEnabled = !locked;
        _body.IsTabStop = _titleBox.IsTabStop = !locked;
        // Media visibility is recomputed only on unlock, because the locked branch has already
        // collapsed it.
        if (!locked) UpdateMediaVisibility();
        AutomationProperties.SetName(_privacyCover, locked ? TackNote.Loc.Localize(StringTable.CachedString1039()) : StringTable.CachedString117());
        if (wasFocused) _lockButton.Focus(FocusState.Programmatic);
    }

    bool IsFocusInContent()
    {
        // A card that is not in a live visual tree has no focused element to look up, so it
        // reports false.
        if (XamlRoot is null) return false;
        var element = FocusManager.GetFocusedElement(XamlRoot) as DependencyObject;
        while (element is not null)
        {
            // The walk climbs visual parents from the focused element, so focus inside any nested
            // child of the content or title counts.
            if (element == _content || element == _titleBox) return true;
            element = VisualTreeHelper.GetParent(element);
        }
        return false;
    }

    Flyout BuildColorFlyout()
    {
        // The handlers object holds the flyout, picker and slider together, so the Opening,
        // ColorChanged and ValueChanged callbacks share one set of references.
        var handlers = new ColorPanelHandlers();
        handlers.Editor = this;
        handlers.flyout = new Flyout { ShouldConstrainToRootBounds = false, Placement = FlyoutPlacementMode.Bottom };
        var panel = new StackPanel { Spacing = 10 };
        var swatches = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        foreach (var (name, hex) in TackNote.NoteColors.Presets)
        {
            var swatchHandler = new ColorSwatchHandler();
            swatchHandler.Colors = handlers;
            // Each preset's hex is resolved through the current palette once, when the flyout is
            // built. The swatch colour and the value applied on click are therefore the same.
            swatchHandler.hex = ColorPalette.Current.Resolve(hex);
            var swatch = new Button
            {
                Width = 26,
                Height = 26,
                MinWidth = 0,
                MinHeight = 0,
                Padding = new(0),
                CornerRadius = new(13),
                Background = UiHelpers.CreateBrushFromHex(swatchHandler.hex),
                BorderBrush = new SolidColorBrush(Windows.UI.Color.FromArgb(60, 0, 0, 0)),
                BorderThickness = new(1),
            };
            AutomationProperties.SetName(swatch, name);
            ToolTipService.SetToolTip(swatch, name);
            swatch.Click += swatchHandler.ApplyColorAndHide;
            swatches.Children.Add(swatch);
        }
        panel.Children.Add(swatches);

        handlers.picker = new Microsoft.UI.Xaml.Controls.ColorPicker
        {
            ColorSpectrumShape = ColorSpectrumShape.Ring,
            IsAlphaEnabled = false,
            IsMoreButtonVisible = false,
            IsColorSliderVisible = true,
            IsColorChannelTextInputVisible = false,
            IsHexInputVisible = true,
            Width = 260,
        };
        handlers.picker.ColorChanged += handlers.OnColorChanged;

        // The slider's range of 15 to 100 in steps of 5 maps to a note opacity of 0.15 to 1.0, so
        // a note can never be made fully transparent.
        handlers.opacity = new Slider { Header = TackNote.Loc.Localize(StringTable.CachedString1040()), Minimum = 15, Maximum = 100, StepFrequency = 5, Width = 260 };
        handlers.opacity.ValueChanged += handlers.OnOpacityChanged;
        // The controls are loaded from the note on every Opening, so they always show the current
        // colour and opacity.
        handlers.flyout.Opening += handlers.LoadColors;
        panel.Children.Add(handlers.picker);
        panel.Children.Add(handlers.opacity);
        handlers.flyout.Content = panel;
        return handlers.flyout;
    }

    /// <summary>
    /// The reset flyout reads the selection colour through GetSelectionForeground and writes
    /// through ApplyTextColor, with the palette ink colour as its default.
    /// </summary>
    private Flyout BuildInkFlyout() => ColorSwatchFactory.CreateResetFlyout(TackNote.Loc.Localize(StringTable.CachedString1041()), ColorPalette.Current.InkColor, GetSelectionForeground, ApplyTextColor);
    Windows.UI.Color? GetSelectionForeground()
    {
        return _body.Document.Selection is { } s ? s.CharacterFormat.ForegroundColor : null;
    }
    Windows.UI.Color? GetSelectionBackground()
    {
        if (_body.Document.Selection is not { } selection) return null;
        var background = selection.CharacterFormat.BackgroundColor;
        // A fully transparent background is reported as null, meaning no highlight, which matches
        // how SetSelectionBackground stores a null colour.
        return background.A == 0 ? null : background;
    }
    void SetSelectionBackground(Windows.UI.Color? color)
    {
        var selection = _body.Document.Selection;
        if (selection is null) return;
        var format = selection.CharacterFormat;
        // A null colour clears the highlight by writing Transparent, which GetSelectionBackground
        // then reads back as null.
        format.BackgroundColor = color ?? Colors.Transparent;
        selection.CharacterFormat = format;
        // Formatting a caret with no selected text does not switch the note into rich mode. Only a
        // real selection does.
        if (selection.Length != 0) _rich = true;
        SaveBodyText();
        NotifyNoteChanged();
    }
    void ChangeFontSize(int delta)
    {
        var document = _body.Document;
        var selection = document.Selection;
        // With no selection in a plain-text note, the size is note-wide. For example, 95 with a
        // delta of +2 is clamped to 96, and a delta of -2 on 7 gives 6.
        if (selection is null || selection.Length == 0)
        {
            if (!_rich)
            {
                Note.FontSize = Math.Clamp(Note.FontSize + delta, 6, 96);
                ApplyDefaultFormat();
                SyncFontSizeBox();
                SaveBodyText();
                NotifyNoteChanged();
                return;
            }
        }
        // Otherwise the change covers the selection or, in a rich note with no selection, the
        // whole document, because int.MaxValue is clamped to its end.
        var range = selection is not null && selection.Length != 0 ? selection.GetClone() : document.GetRange(0, int.MaxValue);
        var start = range.StartPosition;
        var end = range.EndPosition;
        // The loop walks runs of uniform character formatting one at a time. The step cap and the
        // no-progress break keep a range that fails to advance from looping forever.
        for (int steps = 0; start < end && steps++ < 100000;)
        {
            var run = document.GetRange(start, start);
            run.MoveEnd(TextRangeUnit.CharacterFormat, 1);
            // The last run is trimmed to the range end, so formatting past the selection is left
            // alone.
            if (run.EndPosition > end) run.EndPosition = end;
            if (run.EndPosition <= start) break;
            var format = run.CharacterFormat;
            // Only runs reporting a positive size are changed. The size is rounded before the
            // delta, so 11.5 with +1 becomes 13, then it is clamped to 6 to 96.
            if (format.Size > 0) format.Size = Math.Clamp((float)Math.Round(format.Size) + delta, 6, 96);
            run.CharacterFormat = format;
            start = run.EndPosition;
        }
        if (selection is not null && selection.Length != 0) _rich = true;
        SyncFontSizeBox();
        SaveBodyText();
        NotifyNoteChanged();
    }
    void SyncFontSizeBox()
    {
        var selection = _body.Document.Selection;
        // The box shows a run size minus one, while a plain note shows Note.FontSize as stored.
        // For example, a run of 13 displays as 12. A rich note with no selection takes its size
        // from the first character.
        int size = (int)Math.Round(
            selection is not null && selection.Length != 0 && selection.CharacterFormat.Size > 0
                ? selection.CharacterFormat.Size - 1f
                : _rich ? _body.Document.GetRange(0, 1).CharacterFormat.Size - 1f : Note.FontSize);
        // The same _loading flag the colour handlers check is raised here, so setting the box does
        // not feed back as a user edit.
        _loading = true;
        if (Sizes.Contains(size)) _sizeBox.SelectedItem = size;
        else { _sizeBox.SelectedItem = null; _sizeBox.Text = size.ToString(); }
        _loading = false;
    }
    MenuFlyout CreateReminderFlyout()
    {
        var builder = new ReminderMenuBuilder();
        builder.Editor = this;
        builder.menu = new MenuFlyout { ShouldConstrainToRootBounds = false };
        // The menu is filled on each Opening through BuildReminderFlyout, so its items follow the
        // note's current reminder.
        builder.menu.Opening += builder.BuildReminderMenu;
        return builder.menu;
    }

    void ApplyReminderTime(DateTime at)
    {
        // The time is stored in UTC, and ReminderFired is reset, so the chip leaves its alert
        // styling on the UpdateIndicators call.
        Note.ReminderAt = at.ToUniversalTime();
        Note.ReminderFired = false;
        NotifyNoteChanged();
        UpdateIndicators();
    }
    void FillProjectMenu(MenuFlyout menu)
    {
        // The menu is refilled each time it is used, so it is cleared first to avoid duplicating
        // items.
        menu.Items.Clear();
        var projects = TackNote.Prefs.Current.Projects;
        foreach (var p in projects)
        {
            var project = new ProjectItemHandler();
            project.Editor = this;
            project.Name = p;
            // A project missing from the Subfolders map is treated as having none, and gets a
            // single radio item.
            var folders = TackNote.Prefs.Current.Subfolders.GetValueOrDefault(project.Name) ?? [];
            if (folders.Count == 0)
                menu.Items.Add(UiHelpers.CreateRadioMenuItem(project.Name, StringTable.CachedString326(), Note.Project == project.Name, project.MoveToProject));
            else
            {
                var sub = new MenuFlyoutSubItem { Text = project.Name };
                // The root entry is checked only when the note is in this project and has no
                // subfolder. A subfolder entry is checked only when both names match.
                sub.Items.Add(UiHelpers.CreateRadioMenuItem(TackNote.Loc.Localize(StringTable.CachedString1042()), StringTable.CachedString326(), Note.Project == project.Name && Note.Subfolder is null, project.MoveToProjectRoot));
                foreach (var s in folders)
                {
                    var folder = new SubfolderItemHandler();
                    folder.Parent = project;
                    folder.Subfolder = s;
                    sub.Items.Add(UiHelpers.CreateRadioMenuItem(folder.Subfolder, StringTable.CachedString326(), Note.Project == folder.Parent.Name && Note.Subfolder == folder.Subfolder, folder.MoveToSubfolder));
                }
                menu.Items.Add(sub);
            }
        }

        // The separator is added only when project items precede it.
        if (projects.Count > 0) menu.Items.Add(new MenuFlyoutSeparator());
        menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize(StringTable.CachedString447()), NewProjectAsync, StringTable.CachedString365(), true));
        if (Note.Project is not null)
            menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize(StringTable.CachedString1043()), RemoveFromProject, null, true));
    }

    void MoveToFolder(string? project, string? sub)
    {
        Note.Project = project;
        Note.Subfolder = sub;
        NotifyNoteChanged();
        UpdateIndicators();
    }
    void FillContextMenu(MenuFlyout menu)
    {
        menu.Items.Clear();
        // Compact mode puts recording, images, text capture, projects and the format bar toggle at
        // the top of this menu.
        if (_compact)
        {
            menu.Items.Add(UiHelpers.CreateMenuItem(_recording ? TackNote.Loc.Localize(StringTable.CachedString1045()) : TackNote.Loc.Localize(StringTable.CachedString1044()), ToggleRecording, StringTable.CachedString972(), true));
            menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize(StringTable.CachedString1046()), PickImages, StringTable.CachedString1047(), true));
            menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize(StringTable.CachedString1048()), CaptureTextAsync, StringTable.CachedString974(), true));
            var projectMenu = new MenuFlyoutSubItem { Text = TackNote.Loc.Localize(StringTable.CachedString1049()), Icon = new FontIcon { Glyph = StringTable.CachedString978(), FontFamily = UiHelpers.IconFont } };
            var flyout = new MenuFlyout();
            FillProjectMenu(flyout);
            // Project items are built in a throwaway flyout and then moved. Each item is removed
            // before being added, because an item can have only one parent. ToList snapshots the
            // collection so it can be changed during the loop.
            foreach (var mi in flyout.Items.ToList()) { flyout.Items.Remove(mi); projectMenu.Items.Add(mi); }
            menu.Items.Add(projectMenu);
            menu.Items.Add(UiHelpers.CreateToggleMenuItem(TackNote.Loc.Localize(StringTable.CachedString1050()), _formatOn, SetFormatBarVisible));
            menu.Items.Add(new MenuFlyoutSeparator());
        }

        var priorityMenu = new MenuFlyoutSubItem { Text = TackNote.Loc.Localize(StringTable.CachedString1051()) };
        // The levels 0, 1 and 2 match the cases UpdateIndicators styles on the flag.
        foreach (var (level, name) in new[] { (0, TackNote.Loc.Localize(StringTable.CachedString1002())), (1, TackNote.Loc.Localize(StringTable.CachedString1052())), (2, TackNote.Loc.Localize(StringTable.CachedString1053())) })
        {
            var priority = new PriorityHandler();
            priority.Editor = this;
            priority.level = level;
            priorityMenu.Items.Add(UiHelpers.CreateRadioMenuItem(name, StringTable.CachedString335(), Note.Priority == priority.level, priority.SetPriority));
        }

        menu.Items.Add(priorityMenu);
        menu.Items.Add(new MenuFlyoutSeparator());
        // Floating notes get stacking and desktop toggles, and anchored notes get app scoping and
        // a make-floating action. A homeless note gets neither group.
        if (Note.Anchorless)
        {
            menu.Items.Add(UiHelpers.CreateToggleMenuItem(TackNote.Loc.Localize(StringTable.CachedString1054()), Note.FloatOnTop, SetFloatOnTop));
            var allDesktops = UiHelpers.CreateToggleMenuItem(TackNote.Loc.Localize(StringTable.CachedString1055()), Note.OnAllDesktops, SetOnAllDesktops);
            ToolTipService.SetToolTip(allDesktops, TackNote.Loc.Localize(StringTable.CachedString1056()));
            menu.Items.Add(allDesktops);
        }
        else if (!Note.Homeless)
        {
            menu.Items.Add(UiHelpers.CreateToggleMenuItem(TackNote.Loc.Localize(StringTable.CachedString1057(), Note.AppName), Note.AppScoped, SetAppScoped));
            menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize(StringTable.CachedString1058()), MakeFloating, StringTable.CachedString1059(), true));
        }

        menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize(StringTable.CachedString1060()), StartRestick, StringTable.CachedString350(), true));
        menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize(StringTable.CachedString1061()), AddStackCard, StringTable.CachedString1062(), true));
        menu.Items.Add(new MenuFlyoutSeparator());
        menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize(StringTable.CachedString1063()), CopyAsText, null, true));
        menu.Items.Add(UiHelpers.CreateMenuItem(TackNote.Loc.Localize(StringTable.CachedString357()), _host.OpenSettings, null, true));
    }
    void ShowContextMenu()
    {
        // A fresh flyout is built for each show, so the menu reflects the current state of the
        // note and the card.
        var menu = new MenuFlyout { ShouldConstrainToRootBounds = false };
        FillContextMenu(menu);
        menu.ShowAt(_pill);
    }

    internal void CopyRichSelection(bool clear)
    {
        var selection = _body.Document.Selection;
        // Nothing is copied when the selection is empty or the note is locked through AppLock.
        if (selection is null || selection.Length == 0 || AppLock.IsNoteLocked(Note)) return;
        selection.GetText(TextGetOptions.None, out var text);
        // Both plain text and RTF are placed on the clipboard, so targets that accept formatting
        // keep it.
        selection.GetText(TextGetOptions.FormatRtf, out var rich);

        DataPackage package = new();
        package.SetText(text.Replace(StringTable.CachedString567(), StringTable.CachedString1021())
            .Replace(StringTable.CachedString1021(), StringTable.CachedString567()));
        package.SetRtf(rich);
        // The selection is removed, as in a cut, only if the clipboard write succeeded and the
        // body is editable. The body is then saved, because removing text changes it.
        if (ClipboardHelper.CopyToClipboard(package, Note.IsPrivate) && clear && !_body.IsReadOnly)
        {
            selection.Text = StringTable.CachedString117();
            SaveBodyText();
        }
    }
    void CopyTitleSelection(bool clear)
    {
        // This matches CopyRichSelection for the title box, but it puts only plain text on the
        // clipboard, and it does not call SaveBodyText after cutting.
        if (_titleBox.SelectionLength == 0 || AppLock.IsNoteLocked(Note)) return;
        DataPackage package = new();
        package.SetText(_titleBox.SelectedText);
        if (ClipboardHelper.CopyToClipboard(package, Note.IsPrivate) && clear && !_titleBox.IsReadOnly)
            _titleBox.SelectedText = StringTable.CachedString117();
    }
    internal bool IsDescendantOf(DependencyObject? element)
    {
        // The walk starts at the element itself, so the card counts as its own descendant. A null
        // element returns false.
        for (var current = element; current is not null; current = VisualTreeHelper.GetParent(current))
            if (current == this) return true;
        return false;
    }
    /// <summary>
    /// Only file items or a bitmap count as pasteable here. Plain text alone does not.
    /// </summary>
    static bool HasPasteableContent(DataPackageView view) => view.Contains(StandardDataFormats.StorageItems) || view.Contains(StandardDataFormats.Bitmap);

    /// <summary>
    /// Shared state for one colour flyout: the owning card plus the controls that LoadColors fills
    /// and the change handlers read.
    /// </summary>
    private sealed class ColorPanelHandlers
    {
        public NoteCard Editor;
        public Flyout flyout;
        public Microsoft.UI.Xaml.Controls.ColorPicker picker;
        public Slider opacity;

        internal void OnColorChanged(Microsoft.UI.Xaml.Controls.ColorPicker sender, ColorChangedEventArgs e)
        {
            // Events raised while LoadColors fills the picker are skipped, so opening the flyout
            // does not rewrite the note's colour.
            if (Editor._loading) return;
            Editor.Note.ColorHex = UiHelpers.ToHexString(e.NewColor);
            Editor.ApplyNoteAppearance();
            Editor.NotifyNoteChanged();
        }

        internal void OnOpacityChanged(object sender, RangeBaseValueChangedEventArgs e)
        {
            if (Editor._loading) return;
            // The note stores a fraction rounded to two places, so a slider value of 55 is stored
            // as 0.55.
            Editor.Note.Opacity = Math.Round(e.NewValue / 100, 2);
            Editor.ApplyNoteAppearance();
            Editor.NotifyNoteChanged();
        }

        internal void LoadColors(object sender, object e)
        {
            Editor._loading = true;
            picker.Color = Editor.FillColor;
            // This is the reverse of the slider's scale: a stored 0.55 sets the slider to 55.
            opacity.Value = Editor.Note.Opacity * 100;
            Editor._loading = false;
        }
    }

    /// <summary>
    /// One instance per preset swatch holds the resolved hex and the shared flyout, so a click
    /// applies that colour and closes the panel.
    /// </summary>
    private sealed class ColorSwatchHandler
    {
        public ColorPanelHandlers Colors;
        public string hex;

        internal void ApplyColorAndHide(object sender, RoutedEventArgs e)
        {
            Colors.Editor.Note.ColorHex = hex;
            Colors.Editor.NotifyNoteChanged();
            Colors.Editor.ApplyNoteAppearance();
            Colors.flyout.Hide();
        }
    }

    /// <summary>
    /// One instance per project item. The plain item and the root entry of a submenu both move the
    /// note to the project through the same action.
    /// </summary>
    private sealed class ProjectItemHandler
    {
        public NoteCard Editor;
        public string Name;

        internal void MoveToProject() => Editor.MoveToProjectAction(Name)();

        internal void MoveToProjectRoot() => Editor.MoveToProjectAction(Name)();
    }

    /// <summary>
    /// One instance per subfolder item, reading the project name from its parent handler.
    /// </summary>
    private sealed class SubfolderItemHandler
    {
        public ProjectItemHandler Parent;
        public string Subfolder;

        internal void MoveToSubfolder() => Parent.Editor.MoveToFolderAction(Parent.Name, Subfolder)();
    }

    private sealed class PriorityHandler
    {
        public NoteCard Editor;
        public int level;

        /// <summary>
        /// SetPriorityAction returns an action, which is invoked at once for this handler's level.
        /// </summary>
        internal void SetPriority() => Editor.SetPriorityAction(level)();
    }

    private sealed class ReminderMenuBuilder
    {
        public NoteCard Editor;
        public MenuFlyout menu;

        internal void BuildReminderMenu(object sender, object e) => Editor.BuildReminderFlyout(menu);
    }

    private sealed class MoreMenuHandler
    {
        public NoteCard Editor;
        public MenuFlyout moreMenu;

        /// <summary>
        /// This fills the more menu from the same builder as the context menu, on each open.
        /// </summary>
        internal void FillMoreMenu(object sender, object e) => Editor.FillContextMenu(moreMenu);
    }
}
