/*
 * Builds the settings window: one WinUI window with four tabs, each built once in the constructor
 * from Prefs.Current. Each control writes its value straight back to Prefs.Current. Options that
 * change how notes look go through Apply, which saves and then calls the restyle callback; the
 * others just save. The hotkey and mouse boxes call Arm when they gain focus and Drop when they
 * lose it. Reconcile turns that, plus whether the window is active and open, into a single call to
 * the owner's suspend or hotkeys-changed callback, so a chord being recorded doesn't fire
 * globally. Closing the window clears the recording state, calls the hotkeys-changed callback, and
 * removes the sync tab's status subscription.
 */
using System.Diagnostics;
using System.Text.RegularExpressions;
using App.Resources;
using Board;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using TackNote;
using TackNote.Desktop;
using Windows.System;
using WinRT.Interop;

namespace Shell;

/// <summary>Every option in one window: no tray dance, no hidden menus.</summary>
sealed class SettingsWindow
{
    private readonly Window _window;
    private readonly IntPtr _hwnd;
    /// <summary>
    /// Owner callbacks. _hotkeysChanged runs whenever bindings or recording state settle.
    /// _suspendHotkeys runs while a box is recording. _showWelcome is called from the help button,
    /// and _restyle is called by every Apply.
    /// </summary>
    private readonly Action _hotkeysChanged, _suspendHotkeys, _showWelcome, _restyle;
    private readonly NoteSyncService _sync;
    private readonly NoteManager _manager;

    /// <summary>
    /// Only the Closed handler sets _closed, and nothing resets it, so once closed this instance
    /// stays closed.
    /// </summary>
    public bool IsOpen => !_closed;
    private bool _closed;
    /// <summary>
    /// Starts true so that a box armed before the first Activated event still suspends hotkeys.
    /// </summary>
    private bool _active = true;
    /// <summary>
    /// The hotkey or mouse box that currently has focus and is capturing input, or null. Only one
    /// box is tracked at a time.
    /// </summary>
    private Control? _recording;
    private readonly TabView _tabs;
    /// <summary>
    /// The state last pushed to the callbacks. Reconcile compares against it so that each change
    /// fires exactly one callback.
    /// </summary>
    private bool _suspended;

    public SettingsWindow(NoteManager manager, NoteSyncService sync,
        Action hotkeysChanged, Action suspendHotkeys, Action showWelcome, Action restyle)
    {
        _sync = sync; _restyle = restyle; _suspendHotkeys = suspendHotkeys;
        _manager = manager; _hotkeysChanged = hotkeysChanged; _showWelcome = showWelcome;

        _window = new Window { Title = Loc.Localize(StringTable.SettingsTitle()) };
        _hwnd = WindowNative.GetWindowHandle(_window);
        _window.AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, StringTable.CachedString318()));
        // Clears the recording fields directly instead of going through Reconcile, then calls
        // _hotkeysChanged, so hotkeys come back even if a box was still recording when the window
        // closed.
        _window.Closed += (_, _) => { _closed = true; _recording = null; _suspended = false; _hotkeysChanged(); };
        // Deactivation counts as not recording. Switching to another app while a box has focus
        // resumes hotkeys, and coming back suspends them again.
        _window.Activated += (_, e) => { _active = e.WindowActivationState != WindowActivationState.Deactivated; Reconcile(); };

        // All four pages are built eagerly here, so each control shows the pref value it had when
        // the window was constructed.
        var tabs = new TabView { IsAddTabButtonVisible = false, TabWidthMode = TabViewWidthMode.Equal, CanReorderTabs = false };
        _tabs = tabs;
        tabs.TabItems.Add(Page(Loc.Localize(StringTable.SettingsTabLook()), Look()));
        tabs.TabItems.Add(Page(Loc.Localize(StringTable.SettingsTabHotkeys()), Hotkeys()));
        tabs.TabItems.Add(Page(Loc.Localize(StringTable.SettingsTabSync()), Sync()));
        tabs.TabItems.Add(Page(Loc.Localize(StringTable.SettingsTabFiles()), Files()));

        // The content is always light-themed on white, whatever the notes' palette. FlowDirection
        // comes from Loc so that right-to-left languages mirror the layout.
        var root = new Grid { RequestedTheme = ElementTheme.Light, Background = new SolidColorBrush(Microsoft.UI.Colors.White), FlowDirection = Loc.Flow, Children = { tabs } };
        _window.Content = root;

        // The window is 700×760 scaled by this window's DPI and centred in the primary display's
        // work area. For example, at scale 1.25 it is 875×950, and in a 2560×1400 work area at the
        // origin it lands at x=842, y=225.
        var dpi = WindowInterop.GetDpiScale(_hwnd);
        var work = DisplayArea.Primary.WorkArea;
        var w = (int)(700 * dpi); var h = (int)(760 * dpi);
        _window.AppWindow.MoveAndResize(new Windows.Graphics.RectInt32(
            work.X + (work.Width - w) / 2, work.Y + (work.Height - h) / 2, w, h));
    }

    /// <summary>
    /// Activates the window, then forces it to the foreground through the interop helper.
    /// </summary>
    public void Activate() { _window.Activate(); WindowInterop.ForceForeground(_hwnd); }

    /// <summary>Global hotkeys are suspended while a box in this open, active window is recording one,
    /// so the chord being pressed doesn't fire.</summary>
    private void Reconcile()
    {
        // Suspension needs all three conditions. For example, focusing a chord box in the active
        // window gives true, so _suspendHotkeys runs once. Alt-tabbing away makes it false, so
        // _hotkeysChanged runs once.
        var suspend = _recording != null && _active && !_closed;
        if (suspend == _suspended) return;
        _suspended = suspend;
        if (suspend) _suspendHotkeys();
        else _hotkeysChanged();
    }
    /// <summary>
    /// Arming reconciles at once, so hotkeys are suspended as soon as the box gains focus.
    /// </summary>
    private void Arm(Control box) { _recording = box; Reconcile(); }
    private void Drop(Control box)
    {
        // Only the box being tracked can clear the field. A late LostFocus from the previous box
        // cannot disarm the box that has just taken focus.
        if (_recording == box) _recording = null;
        // Reconcile is deferred to the dispatcher. If focus moves from one box straight to
        // another, Arm of the new box runs first, so hotkeys are never briefly resumed and then
        // suspended again.
        _window.DispatcherQueue.TryEnqueue(Reconcile);
    }
    /// <summary>
    /// After a binding is saved, the owner re-applies hotkeys. If a box is still recording, hotkeys
    /// are suspended again at once, so the new chord isn't live while its box still has focus.
    /// </summary>
    private void Recorded() { _hotkeysChanged(); if (_suspended) _suspendHotkeys(); }

    /// <summary>
    /// Each tab is non-closable, and its content is wrapped in a padded ScrollViewer so that long
    /// pages scroll.
    /// </summary>
    private static TabViewItem Page(string header, UIElement content) => new()
    {
        Header = header, IsClosable = false,
        Content = new ScrollViewer { Content = content, Padding = new Thickness(28, 20, 28, 24) },
    };

    private static TextBlock Section(string t) => new() { Text = t, FontSize = 15, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 10, 0, 2) };
    private static TextBlock Note(string t) => new() { Text = t, FontSize = 12, Opacity = 0.65, TextWrapping = TextWrapping.Wrap };

    /// <summary>
    /// Builds the appearance tab. Every control is initialised from Prefs.Current, and its callback
    /// writes back either through Apply (for visible changes) or through a plain Save.
    /// </summary>
    private UIElement Look()
    {
        var panel = new StackPanel { Spacing = 10 };
        panel.Children.Add(Section(Loc.Localize(StringTable.SettingsAppearance())));

        // Declared null! because the theme callback below refers to it before it is assigned
        // further down. The callback only runs on a later selection, by which time the blurb
        // exists.
        TextBlock themeBlurb = null!;
        // If the stored theme id is not in ColorPalette.All, FindIndex returns -1 and Row shows
        // the first palette entry. The pref is only rewritten when the user picks.
        panel.Children.Add(Row(Loc.Localize(StringTable.ThemeVariant()), ColorPalette.All.Select(t => t.Name + StringTable.ThemeGroupOpen() + t.Group + StringTable.CachedString124()).ToArray(),
            Array.FindIndex(ColorPalette.All, t => t.Id == Prefs.Current.Theme), i =>
        {
            Prefs.Current.Theme = ColorPalette.All[i].Id;
            themeBlurb.Text = ColorPalette.All[i].Blurb;
            Apply();
        }));
        panel.Children.Add(themeBlurb = Note(ColorPalette.Current.Blurb));

        // The three labels map by position to the three stored keys. The key array appears in both
        // the getter and the setter and must keep the same order as the labels. An unknown stored
        // value shows the first option.
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsAppearance()), new[] { Loc.Localize(StringTable.SettingsFollowsSystem()), Loc.Localize(StringTable.SettingsEssentialLight()), Loc.Localize(StringTable.SettingsEssentialDark()) },
            Math.Max(0, Array.IndexOf(new[] { StringTable.CachedString316(), StringTable.AppearanceLight(), StringTable.CachedString315() }, Prefs.Current.Appearance)),
            i => { Prefs.Current.Appearance = new[] { StringTable.CachedString316(), StringTable.AppearanceLight(), StringTable.CachedString315() }[i]; Apply(); }));

        var langs = Loc.Languages;
        // Index 0 is "follows system" and stores null; index i maps to langs[i-1]. For example,
        // with langs ["de","fr"] and "fr" stored, IndexOf gives 1 and the box shows 2. A stored
        // code not in the list gives -1+1=0.
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsLanguage()),
            new[] { Loc.Localize(StringTable.SettingsFollowsSystem()) }.Concat(langs.Select(code => Loc.NativeNames[code])).ToArray(),
            Math.Max(0, (Prefs.Current.Language is { } lang ? Array.IndexOf(langs, lang) : -1) + 1), i =>
        {
            var picked = i == 0 ? null : langs[i - 1];
            // Picking the language already stored does nothing. Otherwise the choice is saved
            // without restyling, and the toast's action calls App.Restart if one is set.
            if (picked == Prefs.Current.Language) return;
            Prefs.Current.Language = picked;
            Prefs.Current.Save();
            ToastPopup.Show(Loc.Localize(StringTable.ReopenToApply()), Loc.Localize(StringTable.RestartExplained()), () => TackNote.App.Restart?.Invoke(), 12);
        }));

        panel.Children.Add(Toggle(Loc.Localize(StringTable.ShowFormattingBar()), Prefs.Current.ShowFormatBar, v => { Prefs.Current.ShowFormatBar = v; Apply(); }));
        panel.Children.Add(Toggle(Loc.Localize(StringTable.NewNotesStartInTitle()), Prefs.Current.NewNoteStartsInTitle, v => { Prefs.Current.NewNoteStartsInTitle = v; Prefs.Current.Save(); }));
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsNewNoteColour()), ColourPicker(() => Prefs.Current.DefaultColor, c => { Prefs.Current.DefaultColor = c; Prefs.Current.Save(); })));
        // A null hex means automatic. FindIndex matches a null pref to that first entry because
        // string.Equals(null, null) is true. Hex values compare case-insensitively.
        var textColors = new[]
        {
            (Loc.Localize(StringTable.ColorAutomatic()), (string?)null),
            (Loc.Localize(StringTable.ColorCharcoal()), StringTable.ColorCharcoalHex()),
            (Loc.Localize(StringTable.ColorSlate()), StringTable.ColorSlateHex()),
            (Loc.Localize(StringTable.ColorSky()), StringTable.ColorSkyHex()),
            (Loc.Localize(StringTable.ColorAmber()), StringTable.ColorAmberHex()),
            (Loc.Localize(StringTable.ColorPeach()), StringTable.ColorPeachHex()),
            (Loc.Localize(StringTable.ColorIvory()), StringTable.ColorIvoryHex()),
        };
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsTextColour()), textColors.Select(t => t.Item1).ToArray(),
            Math.Max(0, Array.FindIndex(textColors, t => string.Equals(t.Item2, Prefs.Current.DefaultTextColor, StringComparison.OrdinalIgnoreCase))),
            i => { Prefs.Current.DefaultTextColor = textColors[i].Item2; Apply(); }));
        // The slider runs from 15 to 100 in steps of 5, and the pref holds the fraction. For
        // example, a stored 0.4 shows 40. The handler is attached after Value is set, so building
        // the slider doesn't save.
        var op = new Slider { Minimum = 15, Maximum = 100, StepFrequency = 5, Value = Prefs.Current.DefaultOpacity * 100, Width = 220 };
        var opacityText = new TextBlock { Text = $"{(int)op.Value}{StringTable.CachedString285()}", VerticalAlignment = VerticalAlignment.Center, Opacity = 0.7 };
        // Each slider move saves the pref and updates the label, but doesn't call Apply, so
        // nothing is restyled.
        op.ValueChanged += (_, e) =>
        {
            Prefs.Current.DefaultOpacity = e.NewValue / 100;
            opacityText.Text = $"{(int)e.NewValue}{StringTable.CachedString285()}";
            Prefs.Current.Save();
        };
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsOpacity()), new StackPanel { Orientation = Orientation.Horizontal, Spacing = 10, Children = { op, opacityText } }));

        // The five paper colours an unset note cycles through.
        var cycle = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        // Always five pickers, one per cycle slot.
        for (var i = 0; i < 5; i++)
        {
            // Each picker captures its own copy of the index rather than the loop variable.
            var index = i;
            while (Prefs.Current.CycleColors.Count <= index) Prefs.Current.CycleColors.Add(NoteColors.Presets[Prefs.Current.CycleColors.Count % 5].Item2);
            cycle.Children.Add(ColourPicker(() => Prefs.Current.CycleColors[index], c => { Prefs.Current.CycleColors[index] = c; Prefs.Current.Save(); }));
        }
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsCycleColours()), cycle));

        panel.Children.Add(Section(Loc.Localize(StringTable.SettingsNotes())));
        // Index 0 means side by side, and 1 means split by the seam.
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsWhenSplit()), new[] { Loc.Localize(StringTable.SplitPanelsSideBySide()), Loc.Localize(StringTable.SplitWindowBySeam()) },
            Prefs.Current.SplitSideBySide ? 0 : 1, v => { Prefs.Current.SplitSideBySide = v == 0; Apply(); }));
        panel.Children.Add(Toggle(Loc.Localize(StringTable.SettingsTodoHotword()), Prefs.Current.TodoHotword, v => { Prefs.Current.TodoHotword = v; Prefs.Current.Save(); }));
        panel.Children.Add(Toggle(Loc.Localize(StringTable.SettingsMathEval()), Prefs.Current.MathEval, v => { Prefs.Current.MathEval = v; Prefs.Current.Save(); }));
        panel.Children.Add(Toggle(Loc.Localize(StringTable.SettingsPills()), Prefs.Current.ShowNotePills, v => { Prefs.Current.ShowNotePills = v; Prefs.Current.Save(); _manager.RefreshPills(); }));
        panel.Children.Add(Note(Loc.Localize(StringTable.PillsExplained())));

        // Index 0 is the ordered board, and 1 is the chaotic board.
        panel.Children.Add(Row(StringTable.CachedString317(), new[] { Loc.Localize(StringTable.BoardOrdered()), Loc.Localize(StringTable.BoardChaotic()) }, Prefs.Current.ChaosBoard ? 1 : 0,
            v => { Prefs.Current.ChaosBoard = v == 1; Apply(); }));

        // The picker shows the stored flag colour, or the palette's resolved flag colour when none
        // is set. It is hidden while the flag colour is off.
        var flagPicker = Row(Loc.Localize(StringTable.FlagColour()), ColourPicker(() => Prefs.Current.FlagColor ?? ColorPalette.Current.Resolve(StringTable.FlagColorKey()), c => { Prefs.Current.FlagColor = c; Prefs.Current.Save(); }));
        flagPicker.Visibility = Prefs.Current.FlagColor == null ? Visibility.Collapsed : Visibility.Visible;
        // The switch reads "on" when the flag colour is turned off, that is, when FlagColor is
        // null. Turning the flag colour back on seeds it from the palette, so the pref is never on
        // and null at the same time.
        panel.Children.Add(Toggle(Loc.Localize(StringTable.FlagColourOffToggle()), Prefs.Current.FlagColor == null, off =>
        {
            Prefs.Current.FlagColor = off ? null : ColorPalette.Current.Resolve(StringTable.FlagColorKey());
            flagPicker.Visibility = off ? Visibility.Collapsed : Visibility.Visible;
            Prefs.Current.Save();
        }));
        panel.Children.Add(flagPicker);

        // Pin sizes are matched by exact double comparison. A stored size other than 28, 36, 46,
        // 60 or 76 shows the first option.
        var pins = new[] { (Loc.Localize(StringTable.PinSizeTiny()), 28.0), (Loc.Localize(StringTable.PinSizeSmall()), 36.0), (Loc.Localize(StringTable.PinSizeMedium()), 46.0), (Loc.Localize(StringTable.PinSizeBig()), 60.0), (Loc.Localize(StringTable.PinSizeHuge()), 76.0) };
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsPinSize()), pins.Select(x => x.Item1).ToArray(),
            Math.Max(0, Array.FindIndex(pins, x => x.Item2 == Prefs.Current.PinSize)),
            i => { Prefs.Current.PinSize = pins[i].Item2; Apply(); }));

        panel.Children.Add(Section(Loc.Localize(StringTable.SettingsStartup())));
        // The switch starts from ShellIntegration's live value, not from the pref. Toggling writes
        // both.
        panel.Children.Add(Toggle(Loc.Localize(StringTable.StartWithWindows()), ShellIntegration.LaunchAtLogin, v => { ShellIntegration.LaunchAtLogin = v; Prefs.Current.LaunchAtLogin = v; Prefs.Current.Save(); }));

        // Each of these three pickers stores a key by position, with the default key first. An
        // unknown stored key shows the default.
        var scope = new[] { (Loc.Localize(StringTable.OptionDefault()), StringTable.DefaultKey()), (Loc.Localize(StringTable.ScopeEverywhere()), StringTable.ScopeEverywhereKey()), (Loc.Localize(StringTable.ScopeFollow()), StringTable.CachedString325()) };
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsDocuments()), scope.Select(x => x.Item1).ToArray(), Math.Max(0, Array.IndexOf(scope.Select(x => x.Item2).ToArray(), Prefs.Current.DocumentScope)),
            i => { Prefs.Current.DocumentScope = scope.Select(x => x.Item2).ToArray()[i]; Prefs.Current.Save(); }));
        panel.Children.Add(Note(Loc.Localize(StringTable.DocumentScopeNote())));
        var layers = new[] { (Loc.Localize(StringTable.OptionDefault()), StringTable.DefaultKey()), (Loc.Localize(StringTable.LayerAtop()), StringTable.LayerAtopKey()), (Loc.Localize(StringTable.LayerAtBack()), StringTable.LayerAtBackKey()) };
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsDesktop()), layers.Select(x => x.Item1).ToArray(), Math.Max(0, Array.IndexOf(layers.Select(x => x.Item2).ToArray(), Prefs.Current.DesktopLayer)),
            i => { Prefs.Current.DesktopLayer = layers.Select(x => x.Item2).ToArray()[i]; Prefs.Current.Save(); }));
        panel.Children.Add(Note(Loc.Localize(StringTable.DesktopLayerNote())));
        var read = new[] { (Loc.Localize(StringTable.OptionDefault()), StringTable.DefaultKey()), (Loc.Localize(StringTable.ImageTextOn()), StringTable.ImageTextOnKey()), (Loc.Localize(StringTable.ImageTextOff()), StringTable.ImageTextOffKey()) };
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsReadImages()), read.Select(x => x.Item1).ToArray(), Math.Max(0, Array.IndexOf(read.Select(x => x.Item2).ToArray(), Prefs.Current.ImageText)),
            i => { Prefs.Current.ImageText = read.Select(x => x.Item2).ToArray()[i]; Prefs.Current.Save(); }));
        panel.Children.Add(Note(Loc.Localize(StringTable.ReadImagesNote())));

        // Zero stands for "forever", so a stored 0 selects the last entry even though it is the
        // smallest number.
        var unlock = new[] { (Loc.Localize(StringTable.UnlockMinutes5()), 5), (Loc.Localize(StringTable.UnlockMinutes15()), 15), (Loc.Localize(StringTable.UnlockMinutes30()), 30), (Loc.Localize(StringTable.UnlockMinutes60()), 60), (Loc.Localize(StringTable.UnlockForever()), 0) };
        panel.Children.Add(Row(Loc.Localize(StringTable.SettingsUnlockedNotes()), unlock.Select(x => x.Item1).ToArray(), Math.Max(0, Array.FindIndex(unlock, x => x.Item2 == Prefs.Current.UnlockMinutes)),
            i => { Prefs.Current.UnlockMinutes = unlock[i].Item2; Prefs.Current.Save(); }));

        panel.Children.Add(Section(StringTable.CachedString317()));
        panel.Children.Add(Toggle(Loc.Localize(StringTable.SettingsConfirmEmptyTrash()), Prefs.Current.ConfirmEmptyTrash, v => { Prefs.Current.ConfirmEmptyTrash = v; Prefs.Current.Save(); }));

        panel.Children.Add(Section(Loc.Localize(StringTable.SettingsHelp())));
        var helpButtons = new WrapPanel { HorizontalSpacing = 8, VerticalSpacing = 8 };
        var welcome = new Button { Content = Loc.Localize(StringTable.CachedString360()) };
        welcome.Click += (_, _) => _showWelcome();
        var reset = new Button { Content = Loc.Localize(StringTable.ResetSettingsButton()) };
        // After confirmation, general prefs are reset, then restyled and saved by Apply, and the
        // owner re-applies hotkeys.
        reset.Click += async (_, _) =>
        {
            if (!await DialogPrompts.ConfirmPrompt(Loc.Localize(StringTable.ResetThisDeviceTitle()), Loc.Localize(StringTable.ResetThisDeviceMessage()), Loc.Localize(StringTable.ResetButton()))) return;
            Prefs.Current.ResetGeneral();
            Apply();
            _hotkeysChanged();
            ToastPopup.Show(Loc.Localize(StringTable.Restored()), null, null, 5);
        };
        helpButtons.Children.Add(welcome);
        helpButtons.Children.Add(reset);
        panel.Children.Add(helpButtons);

        panel.Children.Add(Section(Loc.Localize(StringTable.SettingsSoftware())));
        var updateStatus = new TextBlock { FontSize = 12, Opacity = 0.7, TextWrapping = TextWrapping.Wrap };
        var update = new Button { Content = Loc.Localize(StringTable.CheckForUpdatesButton()) };
        // The status shows the "checking" text until RunUpdateCheck returns its own message, which
        // then replaces it.
        update.Click += async (_, _) =>
        {
            updateStatus.Text = Loc.Localize(StringTable.CheckingForUpdates());
            updateStatus.Text = await AppUpdater.RunUpdateCheck();
        };
        panel.Children.Add(update);
        panel.Children.Add(updateStatus);
        // Uses the updater's version if there is one, then the assembly version cut to three
        // parts, then a table string.
        var ver = AppUpdater.CurrentVersion ?? typeof(SettingsWindow).Assembly.GetName().Version?.ToString(3) ?? StringTable.CachedString117();
        panel.Children.Add(new TextBlock
        {
            Text = Loc.Localize(StringTable.VersionX(), ver) + (AppUpdater.IsInstalled ? StringTable.CachedString117() : Loc.Localize(StringTable.PortableSuffix())),
            Opacity = 0.5, FontSize = 12, Margin = new Thickness(0, 18, 0, 0),
        });

        return panel;
    }

    /// <summary>
    /// A 230-pixel label column and a star column, with the control kept to the left of its cell.
    /// </summary>
    private static FrameworkElement Row(string label, FrameworkElement control)
    {
        var g = UiHelpers.CreateColumnGrid(new[] { UiHelpers.PixelLength(230), UiHelpers.Star });
        UiHelpers.AddToGrid(g, new TextBlock { Text = label, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap }, 0, 0, 1, 1);
        control.HorizontalAlignment = HorizontalAlignment.Left;
        UiHelpers.AddToGrid(g, control, 0, 1, 1, 1);
        return g;
    }

    /// <summary>
    /// Builds a combo box row. The selected index is clamped to at least 0, and the handler is
    /// attached after the initial selection, so building a row never calls onPick. A selection
    /// cleared to -1 is ignored.
    /// </summary>
    private static FrameworkElement Row(string label, string[] options, int selected, Action<int> onPick)
    {
        var box = new ComboBox { ItemsSource = options, SelectedIndex = Math.Max(0, selected), MinWidth = 220 };
        box.SelectionChanged += (_, _) => { if (box.SelectedIndex >= 0) onPick(box.SelectedIndex); };
        return Row(label, box);
    }

    private static ToggleSwitch Toggle(string label, bool on, Action<bool> onToggle)
    {
        var t = new ToggleSwitch { Header = label, IsOn = on, OnContent = Loc.Localize(StringTable.StatusOn()), OffContent = Loc.Localize(StringTable.StatusOff()) };
        // The handler is attached after IsOn is set, so the initial state doesn't call onToggle.
        t.Toggled += (_, _) => onToggle(t.IsOn);
        return t;
    }

    /// <summary>A swatch button that opens a colour picker; the picked colour is stored as hex.</summary>
    private static Button ColourPicker(Func<string> current, Action<string> set)
    {
        // A stored colour name ("blue") resolves as the notes resolve it.
        var hex = ColorPalette.Current.Resolve(current());
        // The swatch and the picker both start from the resolved hex, not the raw stored value.
        var swatch = new Border { Width = 28, Height = 20, CornerRadius = new CornerRadius(4), Background = UiHelpers.CreateBrushFromHex(hex),
            BorderBrush = new SolidColorBrush(Windows.UI.Color.FromArgb(64, 0, 0, 0)), BorderThickness = new Thickness(1) };
        var button = new Button { Content = swatch, Padding = new Thickness(6, 4, 6, 4) };
        var picker = new ColorPicker { IsAlphaEnabled = false, IsMoreButtonVisible = false, IsColorChannelTextInputVisible = false,
            IsHexInputVisible = true, Color = UiHelpers.ParseColor(hex) };
        // Every colour change is written at once. Dragging across the spectrum calls set many
        // times, and each setter used by Look saves on every call.
        picker.ColorChanged += (_, e) =>
        {
            var v = UiHelpers.ToHexString(e.NewColor);
            swatch.Background = UiHelpers.CreateBrushFromHex(v);
            set(v);
        };
        button.Flyout = new Flyout { Content = picker };
        return button;
    }

    /// <summary>
    /// Four actions get both a keyboard and a mouse column. The capture row passes no mouse
    /// accessors, so it has only a chord box.
    /// </summary>
    private UIElement Hotkeys()
    {
        var panel = new StackPanel { Spacing = 12 };
        panel.Children.Add(Note(Loc.Localize(StringTable.HotkeyIntro())));
        panel.Children.Add(Note(Loc.Localize(StringTable.HotkeyExplanation()) + StringTable.Separator() + Loc.Localize(StringTable.HotkeyExplanationMore())));

        var header = UiHelpers.CreateColumnGrid(new[] { UiHelpers.Star, UiHelpers.PixelLength(200), UiHelpers.PixelLength(200) });
        header.ColumnSpacing = 8;
        UiHelpers.AddToGrid(header, new TextBlock { Text = Loc.Localize(StringTable.ColumnKeyboard()), FontSize = 12, Opacity = 0.6 }, 0, 1, 1, 1);
        UiHelpers.AddToGrid(header, new TextBlock { Text = Loc.Localize(StringTable.ColumnMouse()), FontSize = 12, Opacity = 0.6 }, 0, 2, 1, 1);
        panel.Children.Add(header);

        panel.Children.Add(HotkeyRow(Loc.Localize(StringTable.TackChord()), () => Prefs.Current.TackHotkey, v => Prefs.Current.TackHotkey = v,
            StringTable.DefaultTackHotkey(), () => Prefs.Current.TackMouse, v => Prefs.Current.TackMouse = v));
        panel.Children.Add(HotkeyRow(Loc.Localize(StringTable.FloatChord()), () => Prefs.Current.FloatHotkey, v => Prefs.Current.FloatHotkey = v,
            StringTable.DefaultFloatHotkey(), () => Prefs.Current.FloatMouse, v => Prefs.Current.FloatMouse = v));
        panel.Children.Add(HotkeyRow(Loc.Localize(StringTable.StackChord()), () => Prefs.Current.StackHotkey, v => Prefs.Current.StackHotkey = v,
            StringTable.DefaultStackHotkey(), () => Prefs.Current.StackMouse, v => Prefs.Current.StackMouse = v));
        panel.Children.Add(HotkeyRow(Loc.Localize(StringTable.BoardChord()), () => Prefs.Current.BoardHotkey, v => Prefs.Current.BoardHotkey = v,
            StringTable.DefaultBoardHotkey(), () => Prefs.Current.BoardMouse, v => Prefs.Current.BoardMouse = v));
        panel.Children.Add(HotkeyRow(Loc.Localize(StringTable.CaptureChord()), () => Prefs.Current.CaptureHotkey, v => Prefs.Current.CaptureHotkey = v,
            StringTable.DefaultCaptureHotkey(), null, null));

        return panel;
    }

    private FrameworkElement HotkeyRow(string label, Func<string> get, Action<string> set, string fallback,
        Func<string?>? getMouse, Action<string?>? setMouse)
    {
        // The chord box sits in the middle column, the mouse binding (where there is one) in the last; problems show under them.
        var grid = UiHelpers.CreateColumnGrid(new[] { UiHelpers.Star, UiHelpers.PixelLength(200), UiHelpers.PixelLength(200) });
        grid.ColumnSpacing = 8;
        UiHelpers.AddToGrid(grid, new TextBlock { Text = label, VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap }, 0, 0, 1, 1);
        var problem = new TextBlock { FontSize = 12, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed,
            Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 196, 43, 28)) };
        UiHelpers.AddToGrid(grid, ChordBox(get, set, fallback, problem), 0, 1, 1, 1);
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        UiHelpers.AddToGrid(grid, problem, 1, 1, 2, 1);
        // The mouse box is added only when both the getter and the setter are given.
        if (getMouse != null && setMouse != null)
            UiHelpers.AddToGrid(grid, MouseBox(getMouse, setMouse), 0, 2, 1, 1);
        return grid;
    }

    /// <summary>The mouse binding: click a mouse button (with any modifiers held) into the box, or turn it off.</summary>
    private FrameworkElement MouseBox(Func<string?> get, Action<string?> set)
    {
        // Read-only, so typing never edits the text. The value only changes through the pointer
        // handler or the off button.
        var box = new TextBox { Text = get() ?? StringTable.CachedString117(), PlaceholderText = Loc.Localize(StringTable.StatusOff()), IsReadOnly = true, TextAlignment = TextAlignment.Left };
        var off = UiHelpers.CreateIconButton(StringTable.IconClose(), Loc.Localize(StringTable.ClickTriggerTurnOff()), 30, 11);

        // Focus both arms recording and switches the placeholder to a prompt. Losing focus
        // restores the "off" placeholder and drops recording.
        box.GotFocus += (_, _) => { box.PlaceholderText = Loc.Localize(StringTable.ClickAMouseButton()); Arm(box); };
        box.LostFocus += (_, _) => { box.PlaceholderText = Loc.Localize(StringTable.StatusOff()); Drop(box); };

        // Registered with handledEventsToo set to true, because TextBox handles pointer presses
        // itself and an ordinary subscription wouldn't see them.
        box.AddHandler(UIElement.PointerPressedEvent, new PointerEventHandler((_, e) =>
        {
            var point = e.GetCurrentPoint(box).Properties;
            // Only the middle, back (XButton1) and forward (XButton2) buttons can be bound. Left
            // and right clicks fall through, so the box still takes focus normally.
            MouseHook.MouseButton? mouse = point.IsMiddleButtonPressed ? MouseHook.MouseButton.Middle
                : point.IsXButton1Pressed ? MouseHook.MouseButton.Back
                : point.IsXButton2Pressed ? MouseHook.MouseButton.Forward : null;
            if (mouse == null) return;
            e.Handled = true;
            // Modifiers are read from the thread's key state at the moment of the click. Either
            // Windows key counts as Win.
            var combo = MouseHook.FormatCombo(
                IsKeyPressed(VirtualKey.Control), IsKeyPressed(VirtualKey.Menu), IsKeyPressed(VirtualKey.Shift), IsKeyPressed(VirtualKey.LeftWindows) || IsKeyPressed(VirtualKey.RightWindows),
                mouse.Value);
            set(combo);
            Prefs.Current.Save();
            box.Text = combo;
        }), true);

        // Turning the binding off stores null and saves it. Recorded then re-applies hotkeys while
        // keeping them suspended if a box is still recording.
        off.Click += (_, _) => { set(null); Prefs.Current.Save(); box.Text = StringTable.CachedString117(); Recorded(); };

        var row = UiHelpers.CreateColumnGrid(new[] { UiHelpers.Star, UiHelpers.Auto });
        row.ColumnSpacing = 4;
        UiHelpers.AddToGrid(row, box, 0, 0, 1, 1);
        UiHelpers.AddToGrid(row, off, 0, 1, 1, 1);
        return row;
    }

    /// <summary>Modifier keys on their own are being held, not chosen as a hotkey.</summary>
    private static bool Modifier(VirtualKey key) => key is VirtualKey.Control or VirtualKey.Shift or VirtualKey.Menu or
        VirtualKey.LeftWindows or VirtualKey.RightWindows or VirtualKey.LeftShift or VirtualKey.RightShift or
        VirtualKey.LeftControl or VirtualKey.RightControl or VirtualKey.LeftMenu or VirtualKey.RightMenu;

    /// <summary>
    /// Lists the five keyboard chords; mouse bindings are not included. TryCommit checks a new
    /// chord against this list.
    /// </summary>
    private static string[] OwnHotkeys() => new[]
    {
        Prefs.Current.TackHotkey, Prefs.Current.FloatHotkey, Prefs.Current.StackHotkey, Prefs.Current.BoardHotkey, Prefs.Current.CaptureHotkey,
    };

    private FrameworkElement ChordBox(Func<string> get, Action<string> set, string fallback, TextBlock problem)
    {
        var box = new TextBox { Text = get(), IsReadOnly = true, TextAlignment = TextAlignment.Left };
        var reset = UiHelpers.CreateIconButton(StringTable.IconReset(), Loc.Localize(StringTable.ResetHotkeyTooltip(), fallback), 30, 11);

        void ShowProblem(string? message)
        {
            problem.Text = message ?? StringTable.CachedString117();
            problem.Visibility = message == null ? Visibility.Collapsed : Visibility.Visible;
        }

        // Press a key and that's the binding. Esc puts back what it was.
        box.GotFocus += (_, _) => { box.PlaceholderText = Loc.Localize(StringTable.PressAKey()); Arm(box); };
        box.LostFocus += (_, _) => Drop(box);
        // Modifier state comes from the thread's key state, not from the event.
        box.PreviewKeyDown += (_, e) =>
        {
            var control = IsKeyHeld(VirtualKey.Control);
            var alt = IsKeyHeld(VirtualKey.Menu);
            var shift = IsKeyHeld(VirtualKey.Shift);
            var win = IsKeyHeld(VirtualKey.LeftWindows) || IsKeyHeld(VirtualKey.RightWindows);
            // Tab is reserved for navigation: it must still move focus out of the box.
            if (e.Key == VirtualKey.Tab && !(control || alt || win)) return;
            e.Handled = true;
            // Escape restores the stored chord and clears any problem text, without saving
            // anything.
            if (e.Key == VirtualKey.Escape) { box.Text = get(); ShowProblem(null); return; }
            if (Modifier(e.Key)) return;
            // A null result from FormatHotkey means the key can't be used. The message depends on
            // whether Ctrl, Alt or Win was held; Shift alone doesn't count as a modifier here.
            var combo = HotkeyParser.FormatHotkey(control, shift, alt, win, e.Key);
            if (combo == null) { ShowProblem(control || alt || win ? Loc.Localize(StringTable.PressALetterTooDotted()) : Loc.Localize(StringTable.HotkeysNeedAModifierDotted())); return; }
            TryCommit(combo);
        };

        // Reset runs the default chord through the same duplicate check as a pressed chord.
        reset.Click += (_, _) => TryCommit(fallback);

        // A combo already used by another of this app's hotkeys is refused; one taken by another app is kept, with a warning.
        void TryCommit(string combo)
        {
            // Re-committing the box's own current chord passes. For example, if Tack is bound to
            // some chord and the same chord is pressed in the Float box, it is refused and the
            // Float box goes back to its stored chord.
            if (combo != get() && OwnHotkeys().Any(t => string.Equals(t, combo, StringComparison.OrdinalIgnoreCase)))
            {
                box.Text = get();
                ShowProblem(Loc.Localize(StringTable.HotkeyInUseHere(), combo));
                return;
            }
            set(combo);
            Prefs.Current.Save();
            box.Text = combo;
            Recorded();
            ShowProblem(TrayWindow.Taken.Any(t => string.Equals(t, combo, StringComparison.OrdinalIgnoreCase)) ? Loc.Localize(StringTable.IsTakenByAnotherApp(), combo) : null);
        }

        var row = UiHelpers.CreateColumnGrid(new[] { UiHelpers.Star, UiHelpers.Auto });
        row.ColumnSpacing = 4;
        UiHelpers.AddToGrid(row, box, 0, 0, 1, 1);
        UiHelpers.AddToGrid(row, reset, 0, 1, 1, 1);
        return row;
    }

    private UIElement Sync()
    {
        var panel = new StackPanel { Spacing = 12 };
        panel.Children.Add(Section(Loc.Localize(StringTable.SettingsSaveNotesIn())));
        panel.Children.Add(Note(Loc.Localize(StringTable.SyncExplanation1()) + StringTable.Separator() + Loc.Localize(StringTable.SyncExplanation2()) + StringTable.Separator() + Loc.Localize(StringTable.SyncExplanation3())));

        var statusLine = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 13 };
        var folder = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 12, Opacity = 0.7 };
        // The button style is looked up from the application resources.
        var turnOn = new Button { Content = Loc.Localize(StringTable.TurnSyncOn()), Style = (Style)Application.Current.Resources[StringTable.CachedString344()] };
        var now = new Button { Content = Loc.Localize(StringTable.GetTheNewestNotesIn()) };
        var off = new Button { Content = Loc.Localize(StringTable.SettingsTurnOff()) };

        // Rebuilds the whole sync section from _sync. The "turn on" button is shown only while
        // sync is off, and "now" and "off" only while it is on. When on, the status line joins the
        // service status, an optional "at" and time-ago, then the device list.
        void RefreshStatus()
        {
            var enabled = _sync.Enabled;
            folder.Text = enabled ? Loc.Localize(StringTable.SaveIntoFolder(), Prefs.Current.SyncFolder) : StringTable.CachedString117();
            var others = _sync.OtherDevices.Count == 0 ? Loc.Localize(StringTable.OnlyThisDevice()) : Loc.Localize(StringTable.AlsoOnDevices(), string.Join(StringTable.CachedString140(), _sync.OtherDevices));
            statusLine.Text = enabled
                ? $"{_sync.Status}{(_sync.LastSync is { } t ? StringTable.StatusAt() + UiHelpers.FormatTimeAgo(t) : StringTable.CachedString117())}{StringTable.StatusSeparator()}{others}"
                : Loc.Localize(StringTable.SyncIsOff());
            turnOn.Visibility = enabled ? Visibility.Collapsed : Visibility.Visible;
            now.Visibility = off.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
        }

        // Sync status can change off the UI thread, so the refresh is marshalled to this window's
        // dispatcher. The sync service outlives the window, so the handler leaves with it.
        Action onStatus = () => _window.DispatcherQueue.TryEnqueue(RefreshStatus);
        _sync.StatusChanged += onStatus;
        _window.Closed += (_, _) => _sync.StatusChanged -= onStatus;

        // Picks a folder and decides whether this is joining an existing sync folder or moving
        // notes into a new one.
        turnOn.Click += async (_, _) =>
        {
            var picker = new Windows.Storage.Pickers.FolderPicker
            {
                SuggestedStartLocation = Windows.Storage.Pickers.PickerLocationId.DocumentsLibrary,
                FileTypeFilter = { StringTable.AnyFileFilter() },
            };
            // A WinUI desktop picker has to be tied to the owning window handle before it is
            // shown.
            InitializeWithWindow.Initialize(picker, _hwnd);
            var picked = (await picker.PickSingleFolderAsync())?.Path;
            // A cancelled picker gives null and ends the flow.
            if (picked == null) return;
            // The folder counts as joining when the sync copy file already exists inside its
            // TackNote subfolder. That choice sets the prompt's title and note, and the third
            // argument passes !joining.
            var joining = File.Exists(Path.Combine(picked, StringTable.TackNoteFolder(), StringTable.SyncCopy()));
            var choice = await DialogPrompts.PasswordPrompt(
                joining ? Loc.Localize(StringTable.ShareWhichNotesTitle()) : Loc.Localize(StringTable.MoveIntoThisFolderTitle()),
                joining ? Loc.Localize(StringTable.ShareWhichNotesNote()) : Loc.Localize(StringTable.MoveIntoThisFolderNote()),
                !joining);
            // A null or empty answer cancels the flow. Otherwise EnableSync returns an error
            // message, or null on success.
            if (string.IsNullOrEmpty(choice)) return;
            var error = _sync.EnableSync(picked, choice);
            // On error the message replaces the status line, and the buttons keep their current
            // visibility.
            if (error != null) { statusLine.Text = error; return; }
            RefreshStatus();
        };
        // Refreshes the status straight after asking for a refresh. Later changes arrive through
        // StatusChanged.
        now.Click += (_, _) => { _sync.ForceRefresh(); RefreshStatus(); };
        // Sync is only disabled after the confirmation prompt returns true.
        off.Click += async (_, _) =>
        {
            if (!await DialogPrompts.ConfirmPrompt(Loc.Localize(StringTable.StopSavingNotesTitle()), Loc.Localize(StringTable.StopSavingNotesMessage()), Loc.Localize(StringTable.TurnOffSyncingButton()))) return;
            _sync.DisableSync();
            RefreshStatus();
        };

        var syncButtons = new WrapPanel { HorizontalSpacing = 8, VerticalSpacing = 8 };
        syncButtons.Children.Add(turnOn);
        syncButtons.Children.Add(now);
        syncButtons.Children.Add(off);
        panel.Children.Add(statusLine);
        panel.Children.Add(folder);
        panel.Children.Add(syncButtons);
        panel.Children.Add(Note(Loc.Localize(StringTable.SyncNote())));
        // Fills the status once at build time, so the tab is correct before any StatusChanged
        // event arrives.
        RefreshStatus();
        return panel;
    }

    /// <summary>
    /// Builds the files tab. The import and export buttons show their result text, and a null
    /// result leaves the previous status untouched.
    /// </summary>
    private UIElement Files()
    {
        var panel = new StackPanel { Spacing = 10 };
        panel.Children.Add(Note(Loc.Localize(StringTable.FilesExplanation1()) + StringTable.Separator() + Loc.Localize(StringTable.FilesExplanation2())));
        var status = new TextBlock { FontSize = 12, TextWrapping = TextWrapping.Wrap };

        var projectFolder = new Button { Content = Loc.Localize(StringTable.CachedString368()) };
        projectFolder.Click += async (_, _) =>
        {
            var result = await FilePickers.ExportToFolderAsync(_hwnd, _manager);
            if (result != null) status.Text = result;
        };
        var projectFile = new Button { Content = Loc.Localize(StringTable.CachedString366()) };
        projectFile.Click += async (_, _) =>
        {
            var result = await FilePickers.ImportFileAsync(_hwnd, _manager);
            if (result != null) status.Text = result;
        };
        var projectFiles = new Button { Content = Loc.Localize(StringTable.CachedString367()) };
        projectFiles.Click += async (_, _) =>
        {
            var result = await FilePickers.ImportFilesAsync(_hwnd, _manager);
            if (result != null) status.Text = result;
        };
        var configFolder = new Button { Content = Loc.Localize(StringTable.CachedString369()) };
        // Opens NoteStore.Dir in the file explorer via shell execute. ArgumentList passes the path
        // as one argument, even if it contains spaces.
        configFolder.Click += (_, _) =>
        {
            var start = new ProcessStartInfo(StringTable.FileExplorer()) { UseShellExecute = true };
            start.ArgumentList.Add(NoteStore.Dir);
            Process.Start(start);
        };
        var restore = new Button { Content = Loc.Localize(StringTable.RestoreBackupButton()) };
        restore.Click += async (_, _) =>
        {
            // Restoring a backup requires a usable licence. The message tells a lapsed licence
            // apart from every other unusable state.
            if (!Licensing.IsUsable)
            {
                status.Text = Licensing.CheckInStanding.Kind == Licensing.StandingKind.Lapsed ? Loc.Localize(StringTable.LicenseLapsed()) : Loc.Localize(StringTable.LicenseNeeded());
                return;
            }
            // A null answer from the backup prompt cancels. Otherwise the chosen backup is
            // scheduled and the app restarted; if App.Restart is null, nothing restarts here.
            var backup = await DialogPrompts.BackupPrompt(BackupManager.ListBackups());
            if (backup == null) return;
            BackupManager.ScheduleRestore(backup);
            TackNote.App.Restart?.Invoke();
        };

        var buttons = new WrapPanel { HorizontalSpacing = 8, VerticalSpacing = 8 };
        buttons.Children.Add(restore);
        buttons.Children.Add(projectFolder);
        buttons.Children.Add(projectFile);
        buttons.Children.Add(projectFiles);
        buttons.Children.Add(configFolder);
        panel.Children.Add(buttons);
        panel.Children.Add(status);
        panel.Children.Add(Note(Loc.Localize(StringTable.FilesNote1()) + StringTable.Separator() + Loc.Localize(StringTable.FilesNote2()) + StringTable.Separator() + Loc.Localize(StringTable.FilesNote3())));
        return panel;
    }

    /// <summary>
    /// Used for options whose effect shows on the notes. It saves first, then asks the owner to
    /// restyle.
    /// </summary>
    private void Apply()
    {
        Prefs.Current.Save();
        _restyle();
    }

    /// <summary>
    /// Both helpers read the key state for the current (UI) thread, so they see modifiers that are
    /// held while a key or mouse button is pressed.
    /// </summary>
    internal static bool IsKeyPressed(VirtualKey key) => InputKeyboardSource.GetKeyStateForCurrentThread(key).HasFlag(Windows.UI.Core.CoreVirtualKeyStates.Down);
    internal static bool IsKeyHeld(VirtualKey key) => InputKeyboardSource.GetKeyStateForCurrentThread(key).HasFlag(Windows.UI.Core.CoreVirtualKeyStates.Down);
}
