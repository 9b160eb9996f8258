/*
 * NoteCard builds one note editor entirely in code: a six-row grid with a title bar, title row,
 * format bar, body, media strip and footer, plus a privacy cover laid over rows 1 to 4. The
 * constructor creates every control, wires its events to small handlers, and calls LoadNote only
 * at the end, once every control and handler exists. Most handlers just forward to methods
 * elsewhere in the partial class, such as SetViewMode, ApplyFormatToSelection or MoveToFolder.
 * Changes flow back through Note and NotifyNoteChanged, and window-level actions go through the
 * INoteActions host. The same class serves both a board card and a standalone window, chosen by
 * isCard, and a _loading flag keeps edits made while loading from being written into the note.
 */
namespace Board;

using System;
using System.Collections.Generic;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using TackNote;
using App.Resources;
using Shell;
using static Shell.UiHelpers;
using Windows.Foundation;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;

internal sealed partial class NoteCard : Grid
{
    /// <summary>
    /// Holds the media chips side by side; it is the content of the _media ScrollViewer, which
    /// scrolls only horizontally, so a long row of chips scrolls instead of wrapping.
    /// </summary>
    private readonly StackPanel _mediaRow = new() { Orientation = Orientation.Horizontal, Spacing = 6 };
    private RichTextBlock _markdownView = new()
    {
        TextWrapping = TextWrapping.Wrap,
        IsTextSelectionEnabled = false,
        Margin = new Thickness(10, 4, 10, 8),
    };
    /// <summary>
    /// Sits above _body inside _bodyHost and shows _markdownView. Its transparent brush, unlike a
    /// null background, makes it hit-testable across its whole area, so a tap anywhere on the
    /// rendered view reaches OnCoverTapped.
    /// </summary>
    private readonly Border _mdCover = new()
    {
        Background = new SolidColorBrush(Microsoft.UI.Colors.Transparent),
        Visibility = Visibility.Collapsed,
    };
    /// <summary>
    /// Stacks _body and then _mdCover in the same cell; the later child draws on top, so the cover
    /// hides the editor whenever it is visible.
    /// </summary>
    private readonly Grid _bodyHost = new();
    private bool _windowActive = true;
    /// <summary>
    /// Starts from the same preference that sets the format bar's initial visibility and the
    /// toggle's checked state in the constructor.
    /// </summary>
    private bool _formatOn = Prefs.Current.ShowFormatBar;
    private string _mediaShape = StringTable.CachedString117();
    /// <summary>
    /// One entry per voice memo, keyed by Guid, pairing the chip button with its memo so each memo
    /// has at most one chip.
    /// </summary>
    private readonly Dictionary<Guid, (Button, VoiceMemo)> _memoChips = new();
    /// <summary>
    /// The format bar's font list; "Segoe UI" is the default LoadNote selects.
    /// </summary>
    private static readonly List<string> Fonts = new() { "Segoe UI", "Arial", "Calibri", "Cambria", "Consolas", "Georgia", "Segoe Print", "Times New Roman", "Verdana" };
    /// <summary>
    /// Point sizes offered by the editable size box; a typed value outside this list is still
    /// accepted through OnSizeSubmitted.
    /// </summary>
    private static readonly List<int> Sizes = new() { 8, 9, 10, 11, 12, 13, 14, 16, 18, 20, 24, 28, 36, 48, 72 };
    /// <summary>
    /// Lowercased file extensions accepted as pictures, for drops and the picture picker.
    /// </summary>
    private static readonly HashSet<string> PictureTypes = new() { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp" };
    private static readonly List<string> Languages = new();
    private static readonly string LastMarkdownMode = StringTable.CachedString117();

    /// <summary>
    /// Builds the whole control tree, with cards and windows differing in three places: windows get
    /// a minimize button first in the lead panel, cards get open and expand buttons before the more
    /// menu, and only cards get rounded corners (radius 10 instead of 0).
    /// </summary>
    public NoteCard(Note note, INoteActions host, bool isCard)
    {
        Note = note;
        _host = host;
        IsCard = isCard;
        RequestedTheme = ElementTheme.Light;
        FlowDirection = Loc.Flow;
        CornerRadius = new CornerRadius(isCard ? 10 : 0);

        RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });  // toolbar (title bar)
        RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });  // title row
        RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });  // format toolbar
        RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }); // body
        RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });  // media
        RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });  // footer

        // Title bar: window commands on the left, tools on the right (RTL mirrors both).
        _toolbar = CreateColumnGrid(new[] { Auto, Star, Auto });
        // The transparent brushes on the toolbar and its panels make the gaps between buttons
        // hit-testable, so pointer input over empty toolbar space is still received there.
        _toolbar.Padding = new Thickness(4, 7, 4, 0);
        _toolbar.Background = new SolidColorBrush(Microsoft.UI.Colors.Transparent);
        var lead = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 1,
            Background = new SolidColorBrush(Microsoft.UI.Colors.Transparent) };
        var trail = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 1,
            Background = new SolidColorBrush(Microsoft.UI.Colors.Transparent) };

        if (!isCard)
        {
            Button minimize = CreateIconButton(StringTable.CachedString956(), Loc.Localize(StringTable.CachedString957()), 26, 13);
            minimize.Click += OnMinimizeClicked;
            lead.Children.Add(minimize);
            _minimizeTourTarget = minimize;
        }

        _tabNotes = CreateIconToggleButton(StringTable.CachedString958(), Loc.Localize(StringTable.CachedString959()), 26, 13);
        _tabTodo = CreateIconToggleButton(StringTable.CachedString960(), Loc.Localize(StringTable.CachedString961()), 26, 13);
        _tabSplit = CreateIconToggleButton(StringTable.CachedString962(), Loc.Localize(StringTable.CachedString963()), 26, 13);
        _tabSketch = CreateIconToggleButton(StringTable.CachedString964(), Loc.Localize(StringTable.CachedString965()), 26, 13);

        _tabNotes.Click += OnNotesTabClicked;
        _tabTodo.Click += OnTodoTabClicked;
        _tabSplit.Click += OnSplitTabClicked;
        _tabSketch.Click += OnSketchTabClicked;
        lead.Children.Add(_tabNotes);
        lead.Children.Add(_tabTodo);
        lead.Children.Add(_tabSplit);
        lead.Children.Add(_tabSketch);

        _formatButton = CreateIconToggleButton(StringTable.CachedString966(), Loc.Localize(StringTable.CachedString967()), 26, 13);
        _formatButton.Click += OnFormatToggled;

        _colorButton = CreateIconButton(StringTable.CachedString968(), Loc.Localize(StringTable.CachedString969()), 26, 13);
        _colorButton.Click += OnColorClicked;
        // A left click cycles colours through OnColorClicked, while this context flyout offers the
        // full colour choice on a right click.
        _colorButton.ContextFlyout = BuildColorFlyout();
        _bellButton = CreateIconButton(StringTable.CachedString970(), Loc.Localize(StringTable.CachedString971()), 26, 13);
        _bellButton.Flyout = CreateReminderFlyout();
        _micButton = CreateIconButton(StringTable.CachedString972(), Loc.Localize(StringTable.CachedString973()), 26, 13);
        _micButton.Click += OnMicClickedAsync;
        _captureButton = CreateIconButton(StringTable.CachedString974(), Loc.Localize(StringTable.CachedString975()), 26, 13);
        _captureButton.Click += OnCaptureClicked;
        _lockButton = CreateIconButton(StringTable.CachedString976(), Loc.Localize(StringTable.CachedString977()), 26, 13);
        _lockButton.Click += OnLockClickedAsync;
        _folderButton = CreateIconButton(StringTable.CachedString978(), Loc.Localize(StringTable.CachedString979()), 26, 13);
        // The project menu starts empty and is refilled by FillProjectMenu each time it opens, so
        // it reflects the current project list rather than the list at construction.
        _folderButton.Flyout = new MenuFlyout { ShouldConstrainToRootBounds = false };
        _folderButton.Flyout.Opening += OnProjectMenuOpening;
        _moreButton = CreateIconButton(StringTable.CachedString352(), Loc.Localize(StringTable.CachedString980()), 26, 13);
        // The more menu is owned by a separate handler object that holds a reference back to this
        // editor and fills the flyout on each Opening.
        var moreHandler = new MoreMenuHandler { Editor = this };
        moreHandler.moreMenu = new MenuFlyout { ShouldConstrainToRootBounds = false };
        moreHandler.moreMenu.Opening += moreHandler.FillMoreMenu;
        _moreButton.Flyout = moreHandler.moreMenu;
        _deleteButton = CreateIconButton(StringTable.CachedString311(), Loc.Localize(StringTable.CachedString981()), 26, 13);
        _deleteButton.Click += OnDeleteClicked;

        trail.Children.Add(_formatButton);
        trail.Children.Add(_colorButton);
        trail.Children.Add(_bellButton);
        trail.Children.Add(_micButton);
        trail.Children.Add(_captureButton);
        trail.Children.Add(_lockButton);
        trail.Children.Add(_folderButton);
        if (isCard)
        {
            Button openNote = CreateIconButton(StringTable.CachedString982(), Loc.Localize(StringTable.CachedString983()), 26, 13);
            openNote.Click += OnOpenNoteClicked;
            trail.Children.Add(openNote);
            Button expand = CreateIconButton(StringTable.CachedString984(), Loc.Localize(StringTable.CachedString985()), 26, 13);
            expand.Click += OnExpandClicked;
            trail.Children.Add(expand);
        }
        trail.Children.Add(_moreButton);
        trail.Children.Add(_deleteButton);

        // Lead goes in column 0 and trail in column 2; the star column between them takes the
        // spare width and pushes the two groups to opposite ends.
        AddToGrid(_toolbar, lead, 0, 0, 1, 1);
        AddToGrid(_toolbar, trail, 0, 2, 1, 1);
        AddToGrid(this, _toolbar, 0, 0, 1, 1);

        _titleRow = CreateColumnGrid(new[] { Star, Auto });
        _titleRow.Padding = new Thickness(6, 0, 8, 0);
        _titleRow.Background = new SolidColorBrush(Microsoft.UI.Colors.Transparent);
        _titleBox = new TextBox
        {
            PlaceholderText = Loc.Localize(StringTable.CachedString986()),
            FontSize = 15,
            FontWeight = Microsoft.UI.Text.FontWeights.SemiBold,
            Padding = new Thickness(4, 2, 4, 2),
            BorderThickness = new Thickness(0),
            MinHeight = 0,
        };
        ApplyThemeResources(_titleBox, InkColor);
        _titleBox.PreviewKeyDown += OnTitleKeyDown;
        _titleBox.TextChanged += OnTitleTextChanged;
        _titleBox.CopyingToClipboard += OnTitleCopying;
        _titleBox.CuttingToClipboard += OnTitleCutting;
        // Long pill text is cut at 150 pixels with an ellipsis so the pill cannot squeeze the
        // title box.
        _pillText = new TextBlock { FontSize = 11, MaxWidth = 150, TextTrimming = TextTrimming.CharacterEllipsis };
        _pill = new Border
        {
            Child = _pillText,
            Padding = new Thickness(8, 2, 8, 3),
            CornerRadius = new CornerRadius(9),
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(6, 0, 0, 0),
        };
        _pill.Tapped += OnPillTapped;
        AddToGrid(_titleRow, _titleBox, 0, 0, 1, 1);
        AddToGrid(_titleRow, _pill, 0, 1, 1, 1);
        AddToGrid(this, _titleRow, 1, 0, 1, 1);
        _titleRowEl = _titleRow;

        // Format toolbar — hidden unless the format bar preference is on.
        _formatBar = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 2,
            Padding = new Thickness(8, 2, 8, 4), Visibility = Prefs.Current.ShowFormatBar ? Visibility.Visible : Visibility.Collapsed };
        // Kept in step with the bar's initial visibility so the toggle and the bar agree before
        // any click.
        _formatButton.IsChecked = Prefs.Current.ShowFormatBar;
        Button bold = CreateIconButton(StringTable.CachedString987(), Loc.Localize(StringTable.CachedString988()), 26, 12);
        Button italic = CreateIconButton(StringTable.CachedString989(), Loc.Localize(StringTable.CachedString990()), 26, 12);
        Button underline = CreateIconButton(StringTable.CachedString991(), Loc.Localize(StringTable.CachedString992()), 26, 12);
        bold.Click += OnBoldClicked;
        italic.Click += OnItalicClicked;
        underline.Click += OnUnderlineClicked;
        _fontBox = new ComboBox
        {
            ItemsSource = Fonts,
            Width = 130,
            Height = 28,
            FontSize = 12,
            Padding = new Thickness(8, 0, 0, 0),
            MinHeight = 0,
        };
        _fontBox.SelectionChanged += OnFontChanged;
        _sizeBox = new ComboBox
        {
            ItemsSource = Sizes,
            Width = 72,
            Height = 28,
            FontSize = 12,
            Padding = new Thickness(8, 0, 0, 0),
            MinHeight = 0,
            IsEditable = true,  // also type any point size the list lacks
        };
        _sizeBox.TextSubmitted += OnSizeSubmitted;
        _sizeBox.SelectionChanged += OnSizeChanged;
        Button bullet = CreateIconButton(StringTable.CachedString993(), Loc.Localize(StringTable.CachedString994()), 26, 12);
        bullet.Click += OnBulletClicked;
        Button textColor = CreateIconButton(StringTable.CachedString995(), Loc.Localize(StringTable.CachedString996()), 26, 12);
        textColor.Flyout = BuildInkFlyout();
        // The size step buttons use OneLine for their width instead of the fixed 26 used by the
        // other format buttons.
        _smaller = CreateIconButton(StringTable.CachedString997(), Loc.Localize(StringTable.CachedString998()), OneLine, 11);
        _bigger = CreateIconButton(StringTable.CachedString365(), Loc.Localize(StringTable.CachedString999()), OneLine, 11);
        _smaller.Click += OnDecreaseSizeClicked;
        _bigger.Click += OnIncreaseSizeClicked;
        Button mark = CreateIconButton(StringTable.CachedString1000(), Loc.Localize(StringTable.CachedString1001()), 26, 12);
        // The null is passed where the other flyouts take a colour; the getter and setter
        // delegates read and write the selection's background.
        mark.Flyout = ColorSwatchFactory.CreateResetFlyout(Loc.Localize(StringTable.CachedString1002()), null,
            GetSelectionBackground, SetSelectionBackground);
        // Order here is the left-to-right order on the bar, with the size box placed between the
        // smaller and bigger buttons.
        foreach (FrameworkElement f in new FrameworkElement[]
            { bold, italic, underline, bullet, _fontBox, _smaller, _sizeBox, _bigger, textColor, mark })
            _formatBar.Children.Add(f);
        AddToGrid(this, _formatBar, 2, 0, 1, 1);

        // The page itself.
        _body = new RichEditBox
        {
            PlaceholderText = Loc.Localize(StringTable.CachedString1003()),
            Padding = new Thickness(10, 4, 10, 8),
            BorderThickness = new Thickness(0),
            IsSpellCheckEnabled = true,
            TextWrapping = TextWrapping.Wrap,
        };
        // The vertical scroll bar appears only when the page overflows.
        ScrollViewer.SetVerticalScrollBarVisibility(_body, ScrollBarVisibility.Auto);
        ApplyThemeResources(_body, InkColor);
        _body.PreviewKeyDown += OnBodyKeyDown;
        _mdCover.Child = new ScrollViewer { Content = _markdownView, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        _bodyHost.Children.Add(_body);
        _bodyHost.Children.Add(_mdCover);
        _mdCover.Tapped += OnCoverTapped;
        _body.GotFocus += OnBodyGotFocus;
        _body.LostFocus += OnBodyLostFocus;
        _body.TextChanged += OnBodyTextChanged;
        _body.CopyingToClipboard += OnBodyCopying;
        _body.CuttingToClipboard += OnBodyCutting;

        // IsPrivate is given the IsPrivateNote method itself, not a value, so the checklist reads
        // Note.IsPrivate afresh each time rather than a copy taken at construction.
        _checklist = new ChecklistView(note) { IsPrivate = IsPrivateNote };
        _checklist.Edited += NotifyNoteChanged;
        _sketch = new SketchPad(note);
        _sketch.Edited += NotifyNoteChanged;
        // Both the column and row definitions of this content grid start as Star, 0, 0, so at
        // first only cell (0,0) has any space; the other cells take space only when their sizes
        // change.
        _content = CreateColumnGrid(new[] { Star, PixelLength(0), PixelLength(0) });
        for (int i = 0; i < 3; i++)
            _content.RowDefinitions.Add(new RowDefinition { Height = i == 0 ? Star : PixelLength(0) });

        // Only horizontal scrolling is enabled, both for the bar and for touch or wheel input, so
        // the strip never grows taller than one row of chips.
        _media = new ScrollViewer
        {
            Content = _mediaRow,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Disabled,
            HorizontalScrollMode = ScrollMode.Auto,
            VerticalScrollMode = ScrollMode.Disabled,
            Padding = new Thickness(10, 2, 10, 4),
        };
        AddToGrid(this, _content, 3, 0, 1, 1);

        // Footer: flag and reminder on the left, note info on the right.
        var foot = CreateColumnGrid(new[] { Auto, Auto, Star, Auto });
        foot.Padding = new Thickness(6, 0, 10, 4);
        _flagButton = CreateIconButton(StringTable.CachedString1004(), Loc.Localize(StringTable.CachedString1005()), OneLine, 12);
        _flagButton.Click += OnPriorityClicked;
        _reminderChip = new Button
        {
            FontSize = 11,
            Padding = new Thickness(8, 1, 8, 2),
            MinHeight = 0,
            CornerRadius = new CornerRadius(9),
            BorderThickness = new Thickness(0),
            Margin = new Thickness(4, 0, 0, 0),
        };
        _reminderChip.Click += OnReminderClicked;
        _footerInfo = new TextBlock { FontSize = 11, Opacity = 0.55, VerticalAlignment = VerticalAlignment.Center };
        AddToGrid(foot, _flagButton, 0, 0, 1, 1);
        AddToGrid(foot, _reminderChip, 0, 1, 1, 1);
        AddToGrid(foot, _footerInfo, 0, 3, 1, 1);
        AddToGrid(this, _media, 4, 0, 1, 1);
        AddToGrid(this, foot, 5, 0, 1, 1);
        _footerEl = foot;
        // SizeChanged is subscribed twice, here and again below; both handlers run on each resize,
        // one for media visibility and one for the width layout.
        SizeChanged += OnMediaSizeChanged;

        // Privacy cover: everything except the title bar goes blank.
        var hint = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Spacing = 6,
        };
        hint.Children.Add(new FontIcon { Glyph = StringTable.CachedString392(), FontFamily = IconFont, FontSize = 44, Opacity = 0.55 });
        hint.Children.Add(new TextBlock
        {
            Text = Loc.Localize(StringTable.CachedString1006()),
            FontSize = 12,
            Opacity = 0.6,
            HorizontalAlignment = HorizontalAlignment.Center,
        });
        _privacyCover = new Border { Child = hint, Visibility = Visibility.Collapsed };
        _privacyCover.Tapped += OnPrivacyCoverTappedAsync;
        // With AddToGrid's argument order (row, column, column span, row span), this cover starts
        // at row 1 and spans rows 1 to 4: title row, format bar, body and media. The toolbar in
        // row 0 and the footer in row 5 stay uncovered.
        AddToGrid(this, _privacyCover, 1, 0, 1, 4);

        _body.Paste += OnPasteAsync;
        AllowDrop = true;
        // Registered with handledEventsToo set to true, so the note still sees drags and drops
        // that a child such as the RichEditBox has already marked handled. Every drag is offered
        // as a copy; filtering happens only on drop.
        AddHandler(DragOverEvent, new DragEventHandler((_, e) => e.AcceptedOperation = Windows.ApplicationModel.DataTransfer.DataPackageOperation.Copy), true);
        AddHandler(DropEvent, new DragEventHandler(OnDropAsync), true);
        // PlaybackChanged is routed through RequestMediaRefresh, which queues the chip update on
        // this element's dispatcher instead of running it in the raiser's context.
        VoiceRecorder.PlaybackChanged += RequestMediaRefresh;
        SizeChanged += OnWidthChanged;

        // Called last, so every control and handler that loading touches already exists.
        LoadNote();
    }

    /// <summary>
    /// UiHelpers.AddToGrid is an extension method, which using static does not offer as a plain call.
    /// </summary>
    static void AddToGrid(Grid grid, FrameworkElement el, int row, int col, int colSpan, int rowSpan) => UiHelpers.AddToGrid(grid, el, row, col, colSpan, rowSpan);

    bool IsPrivateNote() => Note.IsPrivate;

    void OnMinimizeClicked(object sender, RoutedEventArgs e) => _host.Collapse(Note);

    void OnNotesTabClicked(object sender, RoutedEventArgs e) => SetViewMode(false, false, false);

    void OnTodoTabClicked(object sender, RoutedEventArgs e) => SetViewMode(true, false, false);

    void OnSplitTabClicked(object sender, RoutedEventArgs e) => SetViewMode(false, true, false);

    void OnSketchTabClicked(object sender, RoutedEventArgs e) => SetViewMode(false, false, true);

    void OnFormatToggled(object sender, RoutedEventArgs e) => SetFormatBarVisible(_formatButton.IsChecked == true);

    void OnColorClicked(object sender, RoutedEventArgs e)
    {
        // A click moves to the next colour of the cycle; the colour flyout is on the right click.
        Note.ColorHex = ColorPalette.Current.Resolve(NextCycleColor(Note.ColorHex));
        // The new colour is first resolved through the current palette, then shown, then reported
        // as an edit.
        ApplyNoteAppearance();
        NotifyNoteChanged();
    }

    async void OnMicClickedAsync(object sender, RoutedEventArgs e) => await ToggleRecordingAsync();

    /// <summary>
    /// An async void wrapper so the recording toggle can be used where a plain method with no
    /// return value is expected.
    /// </summary>
    async void ToggleRecording() => await ToggleRecordingAsync();

    void OnCaptureClicked(object sender, RoutedEventArgs e) => CaptureTextAsync();

    /// <summary>
    /// Recognises the text in a screen selection and types it in at the caret.
    /// </summary>
    async void CaptureTextAsync()
    {
        string text = await TackNote.Desktop.ScreenCapture.RecognizeSelection();
        // Empty or whitespace-only recognition results are dropped, and nothing is inserted while
        // the body is read-only.
        if (string.IsNullOrWhiteSpace(text) || _body.IsReadOnly) return;
        // TypeText acts like typing, so the trimmed text replaces any current selection at the
        // caret.
        _body.Document.Selection.TypeText(text.Trim());
    }

    async void OnLockClickedAsync(object sender, RoutedEventArgs e) => await TogglePrivacyAsync();

    async void PickImages() => await PickImagesAsync();

    void OnProjectMenuOpening(object sender, object e) => FillProjectMenu((MenuFlyout)sender);

    /// <summary>
    /// Asks for a project name as the board's new-project button does, and files the note there.
    /// </summary>
    async void NewProjectAsync()
    {
        string? name = await DialogPrompts.TextPrompt(
            Loc.Localize(StringTable.NEW_PROJECT_TITLE), Loc.Localize(StringTable.NEW_PROJECT_CREATE), StringTable.CachedString117(),
            Loc.Localize(StringTable.NEW_PROJECT_INVALID));
        // A cancelled or blank prompt does nothing. Otherwise the name is trimmed, so "  Work "
        // becomes "Work" for the check, the store and the move.
        if (string.IsNullOrWhiteSpace(name)) return;
        // The project list is added to and saved only when the trimmed name is new, but the note
        // is moved in both cases.
        if (!Prefs.Current.Projects.Contains(name.Trim()))
        {
            Prefs.Current.Projects.Add(name.Trim());
            Prefs.Current.Save();
        }
        MoveToFolder(name.Trim(), null);
    }

    void RemoveFromProject() => MoveToFolder(null, null);

    void OnDeleteClicked(object sender, RoutedEventArgs e) => _host.TrashNote(Note);

    void OnOpenNoteClicked(object sender, RoutedEventArgs e) => _host.Open(Note);

    void OnExpandClicked(object sender, RoutedEventArgs e) => _host.OpenExpanded(Note);

    void OnTitleKeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Enter in the title goes on to the page instead of adding a line.
        if (e.Key != Windows.System.VirtualKey.Enter) return;
        // Marking Enter as handled in PreviewKeyDown stops the TextBox from ever receiving it.
        e.Handled = true;
        FocusEditor();
    }

    void OnTitleTextChanged(object sender, TextChangedEventArgs e)
    {
        // Text changes made while loading the note are not written back as edits.
        if (_loading) return;
        Note.Title = _titleBox.Text;
        NotifyNoteChanged();
    }

    void OnTitleCopying(TextBox sender, TextControlCopyingToClipboardEventArgs e)
    {
        // Setting Handled stops the built-in copy, so the clipboard gets what CopyTitleSelection
        // writes; its argument is true for a cut.
        e.Handled = true;
        CopyTitleSelection(false);
    }

    void OnTitleCutting(TextBox sender, TextControlCuttingToClipboardEventArgs e)
    {
        e.Handled = true;
        CopyTitleSelection(true);
    }

    void OnBodyCopying(RichEditBox sender, TextControlCopyingToClipboardEventArgs e)
    {
        // The built-in copy and cut of the page are replaced by CopyRichSelection, with true
        // meaning cut.
        e.Handled = true;
        CopyRichSelection(false);
    }

    void OnBodyCutting(RichEditBox sender, TextControlCuttingToClipboardEventArgs e)
    {
        e.Handled = true;
        CopyRichSelection(true);
    }

    void OnPillTapped(object sender, TappedRoutedEventArgs e) => ShowContextMenu();

    async void OnPrivacyCoverTappedAsync(object sender, TappedRoutedEventArgs e)
    {
        // Tapping the privacy cover asks to unlock private notes, then redraws the cover.
        await _host.CheckUnlockAsync();
        UpdatePrivacyCover();
    }

    /// <summary>
    /// The first delegate changes the character format of the selection; the second flips a boolean
    /// on its argument. Underline passes null for the second.
    /// </summary>
    void OnBoldClicked(object sender, RoutedEventArgs e) => ApplyFormatToSelection(f => f.Bold = Toggled(f.Bold), n => n.Bold = !n.Bold);

    void OnItalicClicked(object sender, RoutedEventArgs e) => ApplyFormatToSelection(f => f.Italic = Toggled(f.Italic), n => n.Italic = !n.Italic);

    /// <summary>
    /// Any underline type other than None, such as a double underline, is switched off; only None
    /// turns into a single underline.
    /// </summary>
    void OnUnderlineClicked(object sender, RoutedEventArgs e) =>
        ApplyFormatToSelection(f => f.Underline = f.Underline == Microsoft.UI.Text.UnderlineType.None ? Microsoft.UI.Text.UnderlineType.Single : Microsoft.UI.Text.UnderlineType.None, null);

    void OnFontChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_loading) return;
        SetNoteFont(_fontBox.SelectedItem as string);
    }

    void OnSizeChanged(object sender, SelectionChangedEventArgs e)
    {
        // Ignored while loading, and when the selection is not an int, for example when it has
        // been cleared.
        if (_loading || _sizeBox.SelectedItem is not int size) return;
        SetNoteSize(size);
    }

    void OnSizeSubmitted(ComboBox sender, ComboBoxTextSubmittedEventArgs e)
    {
        // A typed size is used as typed, within the 6..96 that ChangeFontSize keeps to.
        e.Handled = true;
        // Marking the text handled keeps the ComboBox from processing it further. Text that does
        // not parse, such as "abc", changes nothing; "120" becomes 96 and "4" becomes 6.
        if (int.TryParse(e.Text, out int size)) SetNoteSize(Math.Clamp(size, 6, 96));
    }

    void OnBulletClicked(object sender, RoutedEventArgs e) => ToggleTodoLine();

    void OnDecreaseSizeClicked(object sender, RoutedEventArgs e) => ChangeFontSize(-1);

    void OnIncreaseSizeClicked(object sender, RoutedEventArgs e) => ChangeFontSize(1);

    /// <summary>
    /// Tapping the rendered view gives the editor pointer focus, and that focus change refreshes
    /// the Markdown view through OnBodyGotFocus.
    /// </summary>
    void OnCoverTapped(object sender, TappedRoutedEventArgs e) => _body.Focus(FocusState.Pointer);

    void OnBodyGotFocus(object sender, RoutedEventArgs e) => RefreshMarkdownView();

    void OnBodyLostFocus(object sender, RoutedEventArgs e) => RefreshMarkdownView();

    /// <summary>
    /// Every change to the page is saved straight away through SaveBodyText.
    /// </summary>
    void OnBodyTextChanged(object sender, RoutedEventArgs e) => SaveBodyText();

    void OnSurfaceSizeChanged(object sender, SizeChangedEventArgs e) => EnsureSurfaceLayer();

    /// <summary>
    /// Priorities cycle 0, 1, 2 and back to 0; from 2, (2 + 1) % 3 gives 0. SetPriorityAction
    /// returns an action, which is invoked at once.
    /// </summary>
    void OnPriorityClicked(object sender, RoutedEventArgs e) => SetPriorityAction((Note.Priority + 1) % 3)();

    async void OnReminderClicked(object sender, RoutedEventArgs e) => await EditReminderAsync();

    void OnMediaSizeChanged(object sender, SizeChangedEventArgs e) => UpdateMediaVisibility();

    void OnWidthChanged(object sender, SizeChangedEventArgs e) => ApplyWidthLayout(e.NewSize.Width);

    async void OnPasteAsync(object sender, TextControlPasteEventArgs e)
    {
        // Pictures and files are taken by the note; a text paste goes on to the page.
        var view = Windows.ApplicationModel.DataTransfer.Clipboard.GetContent();
        // Content that HasPasteableContent rejects is left to the editor's own paste.
        if (!HasPasteableContent(view)) return;
        // Handled must be set before the first await, because the editor acts on the event
        // arguments as soon as this handler yields.
        e.Handled = true;
        await HandleDropAsync(view);
    }

    async void OnDropAsync(object sender, DragEventArgs e)
    {
        // Drops of content HasPasteableContent rejects are ignored; accepted ones go through the
        // same path as a paste.
        if (!HasPasteableContent(e.DataView)) return;
        await HandleDropAsync(e.DataView);
    }

    /// <summary>
    /// Queues UpdateMemoChips on this element's DispatcherQueue so the chips are updated through
    /// the UI dispatcher.
    /// </summary>
    void RequestMediaRefresh() => DispatcherQueue.TryEnqueue(UpdateMemoChips);

    void FinishLoading()
    {
        // Clears the loading guard, so later title, font and size changes are written to the note
        // again.
        _loading = false;
        // A body trimmed of surplus trailing breaks while loading is written back now.
        if (_repairPending)
        {
            // The flag is reset before saving, so the repaired body is written only once.
            _repairPending = false;
            SaveBodyText();
        }
        RefreshMarkdownView();
    }

    /// <summary>
    /// Replaces the body with the given plain text.
    /// </summary>
    void SetBodyText(string text)
    {
        Note.Text = text;
        // RichBody is cleared so that only the new plain text is left for LoadBodyContent to load.
        Note.RichBody = null;
        LoadBodyContent();
        NotifyNoteChanged();
    }

    /// <summary>
    /// Flashes the note three times in the alert red, then restores its appearance.
    /// </summary>
    public void FlashFillColor()
    {
        var timer = DispatcherQueue.CreateTimer();
        timer.Interval = TimeSpan.FromMilliseconds(300);
        // The alert colour is opaque red (alpha 255); FillColor is passed as the colour to return
        // to once the flashing ends.
        WireFlash(timer, Windows.UI.Color.FromArgb(255, 217, 58, 43), FillColor);
        timer.Start();
    }
}
