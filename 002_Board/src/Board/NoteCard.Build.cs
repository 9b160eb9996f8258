/*
 * Loads a note into its editing card, keeps body edits flowing back to the note, and lays out and
 * paints the card. LoadNote fills the title, body, checklist, sketch and font boxes while _loading
 * is set, which keeps SaveBodyText and NotifyNoteChanged from writing anything back. Body edits
 * pass through SaveBodyText, which maps editor paragraph marks back to newlines, keeps RTF only
 * for rich bodies and reports real changes to the host. Key handlers add formatting shortcuts, a
 * hotword that switches to split view, inline math results and checkbox-line continuation. The
 * appearance methods derive the background, border, paper surface and pill from the note's color
 * and the current palette.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Shell;
using TackNote;
using Windows.UI;

namespace Board;

internal sealed partial class NoteCard : Grid
{
    /// <summary>
    /// Hides toolbar parts step by step as the width shrinks. Example: a card at w=420 is compact
    /// (420&lt;430), so the folder, format, capture and mic buttons hide. The font boxes stay
    /// (420≥360), the font box narrows to 88 (420&lt;470) and the size steppers stay (420≥380).
    /// </summary>
    void ApplyWidthLayout ( double w )
    {
        // Cards switch to compact at a wider width than other hosts, 430 against 400.
        bool compact = w < ( IsCard ? 430 : 400 );
        Visibility show = compact ? Visibility.Collapsed : Visibility.Visible;
        ( _folderButton.Visibility, _formatButton.Visibility, _captureButton.Visibility,
          _micButton.Visibility ) = ( show, show, show, show );
        ( _fontBox.Visibility, _sizeBox.Visibility ) = w < 360 ? ( Visibility.Collapsed, Visibility.Collapsed )
            : ( Visibility.Visible, Visibility.Visible );
        _fontBox.Width = w < 470 ? 88 : 130;
        ( _smaller.Visibility, _bigger.Visibility ) = w < 380
            ? ( Visibility.Collapsed, Visibility.Collapsed ) : ( Visibility.Visible, Visibility.Visible );
        _compact = compact;
    }

    /// <summary>
    /// Pairs localization keys with toolbar controls and drops any pair whose control is null, so
    /// the tour only gets elements that exist.
    /// </summary>
    public List<(string Name, FrameworkElement Element)> TourTargets () => new List<(string Name, FrameworkElement Element)>
    {
        ( "Tour.Minimize", _minimizeTourTarget ),
        ( "Tour.Notes", _tabNotes ), ( "BarControl.Checklist", _tabTodo ),
        ( "BarControl.Split", _tabSplit ), ( "Tour.Sketch", _tabSketch ),
        ( "Note.Format.Title", _formatButton ),
        ( "Note.ColorButton", _colorButton ), ( "Note.Reminders.Title", _bellButton ),
        ( "BarControl.Dictate", _micButton ), ( "Note.Capture.Aria", _captureButton ),
        ( "BarControl.Lock", _lockButton ), ( "Tour.Pin", _folderButton ),
        ( "BarControl.MoreAria", _moreButton ), ( "Note.Delete", _deleteButton ),
    }.Where( e => e.Element != null ).Select( e => ( e.Name, e.Element! ) ).ToList();

    public FrameworkElement? DragStrip => _toolbar;
    /// <summary>
    /// Both the toolbar and the title row act as drag handles, while DragStrip exposes the toolbar
    /// alone.
    /// </summary>
    public IEnumerable<FrameworkElement> DragZones => new[] { _toolbar, _titleRow };

    /// <summary>
    /// Editing state depends on window activation, so the markdown overlay is re-evaluated on every
    /// change.
    /// </summary>
    public void SetWindowActive ( bool active )
    {
        _windowActive = active;
        RefreshMarkdownView();
    }

    /// <summary>Shows the rendered markdown over the editor unless the note is being edited.</summary>
    void RefreshMarkdownView ()
    {
        // A focused body in an inactive window does not count as editing, so the rendered markdown
        // shows again.
        bool editing = _windowActive && _body.FocusState != FocusState.Unfocused;
        // Rich bodies never get the overlay; a plain body gets it only when its text contains
        // markdown. The size is FontSize+1 to match ApplyDefaultFormat.
        bool showMarkdown = !_rich && !editing && MarkdownRenderer.HasMarkdown( Note.Text );
        if ( showMarkdown ) MarkdownRenderer.RenderMarkdown( _markdownView, Note.Text, new FontFamily( Note.FontName ?? "Segoe UI" ),
            Note.FontSize + 1, InkColor );
        _mdCover.Visibility = showMarkdown ? Visibility.Visible : Visibility.Collapsed;
        // The editor is hidden by opacity rather than collapsed, so it stays in layout under the
        // cover.
        _body.Opacity = showMarkdown ? 0 : 1;
    }

    public void LoadNote ()
    {
        // While set, SaveBodyText and NotifyNoteChanged return early, so filling the controls
        // neither rewrites the note nor touches it.
        _loading = true;
        try
        {
            _titleBox.Text = Note.Title;
            LoadBodyContent();
            _checklist.Refresh();
            _sketch.RedrawStrokes();
            _fontBox.SelectedItem = Note.FontName ?? "Segoe UI";
            // The size is truncated to an int. Example: 13.5 becomes 13; if 13 is not in Sizes,
            // the box is cleared and shows "13" as text.
            if ( Sizes.Contains( (int)Note.FontSize ) ) _sizeBox.SelectedItem = (int)Note.FontSize;
            else
            {
                _sizeBox.SelectedItem = null;
                _sizeBox.Text = ( (int)Note.FontSize ).ToString();
            }
            ApplyNoteAppearance();
            UpdateTabStates();
            UpdatePillText();
            UpdateIndicators();
            UpdatePrivacyCover();
            RebuildMediaRow();
            UpdateEditability();
        }
        finally
        {
            // Runs in finally, so FinishLoading is queued even if a step throws. It is queued at
            // low priority rather than called inline.
            DispatcherQueue.TryEnqueue( Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, FinishLoading );
        }
    }

    /// <summary>Trims trailing paragraph breaks the editor holds beyond the note's own trailing newlines.</summary>
    void TrimBodyTrailingBreaks ()
    {
        // Takes plain text, with paragraph marks as '\r', so trailing marks can be counted against
        // the note's '\n's.
        _body.Document.GetText( TextGetOptions.None, out string v );
        int editorBreaks = 0;
        while ( editorBreaks < v.Length && v[v.Length - 1 - editorBreaks] == '\r' ) editorBreaks++;
        int noteBreaks = 0;
        while ( noteBreaks < Note.Text.Length && Note.Text[Note.Text.Length - 1 - noteBreaks] == '\n' ) noteBreaks++;
        // The editor always keeps one final paragraph mark of its own, so it may hold one more
        // trailing '\r' than the note has '\n'. Example: note text "a\n\n" gives noteBreaks 2, want 3.
        int want = noteBreaks + 1;
        // A note with more than 20 trailing newlines is cut down to the editor's single final
        // mark, and _repairPending is flagged.
        if ( noteBreaks > 20 )
        {
            want = 1;
            _repairPending = true;
        }
        // Nothing is removed unless the editor holds more marks than wanted.
        if ( editorBreaks <= want ) return;
        int end = v.Length - 1;
        // Removes the surplus marks just before the final one. Example: editorBreaks 5 and want 3 clears
        // the range from end-2 to end, leaving the last mark in place.
        _body.Document.GetRange( end - ( editorBreaks - want ), end ).Text = string.Empty;
    }

    void LoadBodyContent ()
    {
        // The body is rich only when RichBody is non-null and non-empty.
        _rich = Note.RichBody is { Length: > 0 };
        if ( _rich )
        {
            // RichBody holds RTF as UTF-8 bytes, so it is decoded to a string for SetText.
            _body.Document.SetText( TextSetOptions.FormatRtf, System.Text.Encoding.UTF8.GetString( Note.RichBody! ) );
            TrimBodyTrailingBreaks();
            // _lastRtf is taken after trimming, from the editor's own serialization. SaveBodyText
            // compares against it, so an unedited body is not seen as changed.
            _body.Document.GetText( TextGetOptions.FormatRtf, out var s );
            _lastRtf = s;
            return;
        }
        // Reverse of SaveBodyText's mapping: note line separators become soft breaks and newlines
        // become '\r' paragraph marks. Plain bodies then get the note-level format because they
        // store none of their own.
        _body.Document.SetText( TextSetOptions.None, Note.Text.Replace( LineBreaks.LineSep, LineBreaks.Soft ).Replace( '\n', '\r' ) );
        ApplyDefaultFormat();
    }

    /// <summary>Applies the note's own font settings to the whole document.</summary>
    void ApplyDefaultFormat ()
    {
        // The range 0 to int.MaxValue covers the whole document.
        var range = _body.Document.GetRange( 0, int.MaxValue );
        var fmt = range.CharacterFormat;
        fmt.Name = Note.FontName ?? "Segoe UI";
        fmt.Size = (float)( Note.FontSize + 1 );
        fmt.Bold = Note.Bold ? FormatEffect.On : FormatEffect.Off;
        fmt.Italic = Note.Italic ? FormatEffect.On : FormatEffect.Off;
        fmt.ForegroundColor = InkColor;
        range.CharacterFormat = fmt;
        // Also set as the default, so newly typed text gets the same format.
        _body.Document.SetDefaultCharacterFormat( fmt );
    }

    void SaveBodyText ()
    {
        if ( _loading ) return;
        _body.Document.GetText( TextGetOptions.None, out string raw );
        // Drops only the one final paragraph mark the editor always keeps.
        if ( raw.EndsWith( '\r' ) ) raw = raw[..^1];
        // The order keeps the kinds apart: separators typed into the editor become newlines before
        // soft breaks are turned into separators, and only then do paragraph marks become '\n'.
        string text = raw.Replace( LineBreaks.LineSep, LineBreaks.Newline ).Replace( LineBreaks.Soft, LineBreaks.LineSep ).Replace( '\r', '\n' );
        byte[]? rich = null;
        if ( _rich )
        {
            _body.Document.GetText( TextGetOptions.FormatRtf, out var r );
            rich = System.Text.Encoding.UTF8.GetBytes( r );
        }
        // The RTF is decoded back from the bytes so it can be compared with _lastRtf.
        string? rtf = rich is null ? null : System.Text.Encoding.UTF8.GetString( rich );
        // Returns without notifying when the text is unchanged and, for rich bodies, the RTF is
        // too.
        if ( text == Note.Text && ( !_rich || rtf == _lastRtf ) ) return;
        _lastRtf = rtf;
        Note.Text = text;
        if ( _rich ) Note.RichBody = rich;
        NotifyNoteChanged();
    }

    /// <summary>Formats the selection, or else the note's own format or the whole document.</summary>
    void ApplyFormatToSelection ( Action<ITextCharacterFormat> edit, Action<Note>? noteLevel )
    {
        // Three cases. A non-empty selection is formatted alone and the body becomes rich. With no
        // selection, a plain body with a note-level action gets the action plus a reapplied
        // default format and stays plain. Otherwise the whole document is formatted, the
        // note-level action also runs, and the body turns rich only when there is none.
        var sel = _body.Document.Selection;
        if ( sel is { Length: not 0 } )
        {
            var fmt = sel.CharacterFormat;
            edit( fmt );
            sel.CharacterFormat = fmt;
            _rich = true;
        }
        else if ( noteLevel is not null && !_rich ) { noteLevel( Note ); ApplyDefaultFormat(); }
        else
        {
            var range = _body.Document.GetRange( 0, int.MaxValue );
            var fmt = range.CharacterFormat;
            edit( fmt );
            range.CharacterFormat = fmt;
            if ( noteLevel is not null ) noteLevel( Note );
            _rich = _rich || noteLevel is null;
        }
        // SaveBodyText notifies only when text or RTF changed. The explicit notify also covers
        // note-level changes that leave the body text as it was.
        SaveBodyText();
        NotifyNoteChanged();
    }

    public void UpdateEditability ()
    {
        // With Licensing.IsUsable false, both text boxes turn read-only and the checklist and
        // sketch ignore input.
        bool usable = Licensing.IsUsable;
        _body.IsReadOnly = !usable;
        _titleBox.IsReadOnly = !usable;
        _checklist.IsHitTestVisible = usable;
        _sketch.IsHitTestVisible = usable;
    }

    void NotifyNoteChanged ()
    {
        if ( _loading ) return;
        // Stamps the note through Touch, then passes it and this card to the host.
        Note.Touch();
        _host.ApplyChange( Note, this );
    }

    void OnBodyKeyDown ( object sender, KeyRoutedEventArgs e )
    {
        // Formatting shortcuts are tried first, and a handled one ends all processing here.
        if ( TryHandleFormatKey( e ) ) return;
        if ( e.Key != Windows.System.VirtualKey.Enter ) return;
        bool shift = Microsoft.UI.Input.InputKeyboardSource
            .GetKeyStateForCurrentThread( Windows.System.VirtualKey.Shift )
                .HasFlag( Windows.UI.Core.CoreVirtualKeyStates.Down );
        var sel = _body.Document.Selection;
        // Shift+Enter and Enter over a selection keep the editor's default behavior.
        if ( shift || sel.Length != 0 ) return;
        // Expands the caret to its paragraph. The end excludes a trailing '\r'. Example: "ab\r"
        // starting at 10 gives an end of 12 and a tail of "ab".
        var line = _body.Document.GetRange( sel.StartPosition, sel.StartPosition );
        line.Expand( TextRangeUnit.Paragraph );
        line.GetText( TextGetOptions.None, out var paraText );
        int end = line.EndPosition - ( paraText.EndsWith( '\r' ) ? 1 : 0 );
        var tail = paraText.TrimEnd( '\r' );
        var para = _body.Document.GetRange( line.StartPosition, end );

        var prefs = Prefs.Current;
        if ( prefs.TodoHotword && !Note.SplitView
            && tail.Trim().ToLowerInvariant() is "#todo" or "#list" )
        {
            e.Handled = true;
            para.Text = string.Empty;
            SetViewMode( false, true, false );
            return;
        }
        // When the evaluator returns a result, the line is rewritten as its trimmed text plus the
        // equals sign and the result, keeping the leading spaces and tabs. A line already ending
        // with that result is left alone. Unlike the other branches, this one does not mark the
        // key handled.
        if ( prefs.MathEval && UnitConverter.Evaluate( tail ) is { } math
            && !tail.TrimEnd().EndsWith( MathLine.EqualsSign + math ) )
        {
            var prefix = new string( tail.TakeWhile( c => c is ' ' or '\t' ).ToArray() );
            para.Text = prefix + tail.Trim() + MathLine.EqualsSign + math;
            sel.SetRange( para.EndPosition, para.EndPosition );
            return;
        }

        // Checkbox lines are leading tabs then "[]". Continuation applies only when the caret sits
        // past the marker.
        var pre = new string( tail.TakeWhile( c => c == '\t' ).ToArray() );
        string rest = tail[pre.Length..];
        if ( !rest.StartsWith( "[]" ) || sel.StartPosition - line.StartPosition < pre.Length + "[]".Length ) return;
        e.Handled = true;
        // A line holding only the marker loses the marker instead of starting a new line.
        if ( rest == "[]" )
        {
            _body.Document.GetRange( line.StartPosition + pre.Length, line.StartPosition + pre.Length + "[]".Length ).Text = string.Empty;
            return;
        }
        // Example: on "\t[]milk", Enter types a new paragraph beginning "\t[]".
        sel.TypeText( "\r" + pre + "[]" );
    }

    /// <summary>Ctrl+B/I/U and Ctrl+Shift+8 in the body.</summary>
    bool TryHandleFormatKey ( KeyRoutedEventArgs e )
    {
        // Ctrl counts only without Alt (Menu), so AltGr-style combinations are not taken as
        // shortcuts.
        bool ctrl = BoardCanvas.IsKeyDown( Windows.System.VirtualKey.Control ) && !BoardCanvas.IsKeyDown( Windows.System.VirtualKey.Menu );
        bool shift = BoardCanvas.IsKeyDown( Windows.System.VirtualKey.Shift );
        if ( ctrl && shift && e.Key == Windows.System.VirtualKey.Number8 ) { e.Handled = true; ToggleTodoLine(); return true; }
        // Any other Shift combination and any key without Ctrl fall through unhandled.
        if ( shift || !ctrl ) return false;
        Action<ITextCharacterFormat>? edit = e.Key switch
        {
            Windows.System.VirtualKey.B => f => f.Bold = Toggled( f.Bold ),
            Windows.System.VirtualKey.I => f => f.Italic = Toggled( f.Italic ),
            Windows.System.VirtualKey.U => f => f.Underline = f.Underline == UnderlineType.None ? UnderlineType.Single : UnderlineType.None,
            _ => null,
        };
        if ( edit is null ) return false;
        var sel = _body.Document.Selection;
        // With a selection the format applies there and the body becomes rich. Without one, the
        // key is left unhandled but _rich is set, and true still stops OnBodyKeyDown.
        if ( sel is { Length: not 0 } ) { e.Handled = true; ApplyFormatToSelection( edit, noteLevel: null ); }
        else _rich = true;
        return true;
    }

    /// <summary>
    /// Any value other than On, including Undefined, toggles to On.
    /// </summary>
    static FormatEffect Toggled ( FormatEffect f ) => f == FormatEffect.On ? FormatEffect.Off : FormatEffect.On;

    /// <summary>Adds or removes the checkbox marker at the start of the caret's line.</summary>
    void ToggleTodoLine ()
    {
        var sel = _body.Document.Selection;
        var para = _body.Document.GetRange( sel.StartPosition, sel.StartPosition );
        para.Expand( TextRangeUnit.Paragraph );
        para.GetText( TextGetOptions.None, out var t );
        t = t.TrimEnd( '\r' );
        // The marker goes after the leading tabs, so indented lines keep their indent.
        int indent = t.TakeWhile( c => c == '\t' ).Count();
        var range = _body.Document.GetRange( para.StartPosition + indent, para.StartPosition + indent );
        if ( t[indent..].StartsWith( "[]" ) )
        {
            range.SetRange( range.StartPosition, range.StartPosition + "[]".Length );
            range.Text = string.Empty;
        }
        else
        {
            range.Text = "[]";
            sel.SetRange( range.EndPosition, range.EndPosition );
        }
        // Refocuses the body and saves, because the edit is made through ranges and not typed.
        _body.Focus( FocusState.Programmatic );
        SaveBodyText();
    }

    void SetViewMode ( bool checklist, bool split, bool sketch )
    {
        // Sets all three view flags at once, so the previous mode is fully cleared.
        Note.TodoActive = checklist; Note.SplitView = split; Note.SketchActive = sketch;
        UpdateTabStates(); NotifyNoteChanged();
        if ( checklist ) _checklist.FocusEmptyRow();
    }

    void UpdateTabStates ()
    {
        // Precedence is sketch, then split, then checklist, then notes, and the tab checks follow
        // the same order.
        _tabNotes.IsChecked = !Note.TodoActive && !Note.SplitView && !Note.SketchActive;
        _tabTodo.IsChecked = Note.TodoActive && !Note.SplitView && !Note.SketchActive;
        _tabSplit.IsChecked = Note.SplitView && !Note.SketchActive;
        _tabSketch.IsChecked = Note.SketchActive;
        // The grid is emptied and every row reset on each call, so each mode rebuilds the layout
        // from scratch across three columns and three rows.
        _content.Children.Clear();
        var columns = _content.ColumnDefinitions;
        var rows = _content.RowDefinitions;
        rows[0].Height = UiHelpers.Star;
        rows[1].Height = UiHelpers.PixelLength( 0 );
        rows[2].Height = UiHelpers.PixelLength( 0 );

        if ( Note.SketchActive )
        {
            columns[0].Width = UiHelpers.Star;
            columns[1].Width = UiHelpers.PixelLength( 0 );
            columns[2].Width = UiHelpers.PixelLength( 0 );
            UiHelpers.AddToGrid( _content, _sketch, 0, 0, 1, 1 );
            // Strokes are redrawn after the sketch is re-added to the grid.
            _sketch.RedrawStrokes();
        }
        else if ( Note.SplitView && Prefs.Current.SplitSideBySide )
        {
            columns[0].Width = UiHelpers.Star;
            columns[1].Width = UiHelpers.PixelLength( 1 );
            columns[2].Width = UiHelpers.Star;
            UiHelpers.AddToGrid( _content, _bodyHost, 0, 0, 1, 1 );
            // Side by side: a 1-pixel column holds a translucent black divider between the editor
            // and the checklist.
            UiHelpers.AddToGrid( _content, new Border
            {
                Background = new SolidColorBrush( Color.FromArgb( 48, 0, 0, 0 ) ),
                Margin = new Thickness( 0, 6, 0, 6 ),
            }, 0, 1, 1, 1 );
            UiHelpers.AddToGrid( _content, _checklist, 0, 2, 1, 1 );
        }
        else if ( Note.SplitView )
        {
            columns[0].Width = UiHelpers.Star;
            columns[1].Width = UiHelpers.PixelLength( 0 );
            columns[2].Width = UiHelpers.PixelLength( 0 );
            rows[0].Height = UiHelpers.Star;
            rows[1].Height = UiHelpers.PixelLength( 1 );
            rows[2].Height = UiHelpers.Star;
            UiHelpers.AddToGrid( _content, _bodyHost, 0, 0, 1, 1 );
            // Stacked: the divider is a 1-pixel row, with the editor above and the checklist
            // below.
            UiHelpers.AddToGrid( _content, new Border { Background = new SolidColorBrush( Color.FromArgb( 48, 0, 0, 0 ) ),
                Margin = new Thickness( 8, 0, 8, 0 ) }, 1, 0, 1, 1 );
            UiHelpers.AddToGrid( _content, _checklist, 2, 0, 1, 1 );
        }
        else if ( Note.TodoActive )
        {
            columns[0].Width = UiHelpers.Star;
            columns[1].Width = UiHelpers.PixelLength( 0 );
            columns[2].Width = UiHelpers.PixelLength( 0 );
            UiHelpers.AddToGrid( _content, _checklist, 0, 0, 1, 1 );
        }
        else
        {
            columns[0].Width = UiHelpers.Star;
            columns[1].Width = UiHelpers.PixelLength( 0 );
            columns[2].Width = UiHelpers.PixelLength( 0 );
            UiHelpers.AddToGrid( _content, _bodyHost, 0, 0, 1, 1 );
        }
    }

    /// <summary>Puts keyboard focus where it belongs: the title for a new blank note when
    /// that is preferred, the checklist's empty row in todo view, otherwise the editor with
    /// the caret at the end.</summary>
    public void FocusEditor ()
    {
        // The title gets focus only for a completely blank note, when that preference is on and
        // the title box is already loaded.
        if ( Prefs.Current.NewNoteStartsInTitle && Note.Title.Length == 0 && Note.Text.Length == 0 && _titleBox.IsLoaded )
        {
            _titleBox.Focus( FocusState.Programmatic );
            return;
        }
        Control target = !Note.TodoActive || Note.SplitView ? _body : _titleBox;
        if ( Note.TodoActive && !Note.SplitView )
        {
            _checklist.FocusEmptyRow();
            return;
        }
        // Before load, a one-shot Loaded handler removes itself and then applies the same focus
        // and caret move.
        if ( !target.IsLoaded )
        {
            RoutedEventHandler? onLoaded = null;
            onLoaded = ( _, _ ) =>
            {
                target.Loaded -= onLoaded;
                target.Focus( FocusState.Programmatic );
                // Position int.MaxValue puts the caret at the end of the document.
                _body.Document.Selection.SetRange( int.MaxValue, int.MaxValue );
            };
            target.Loaded += onLoaded;
            return;
        }
        target.Focus( FocusState.Programmatic );
        _body.Document.Selection.SetRange( int.MaxValue, int.MaxValue );
    }

    public Color FillColor => UiHelpers.ParseColor( Note.ColorHex );
    void ApplyNoteAppearance ()
    {
        var fill = FillColor;
        var palette = ColorPalette.Current;
        // The background is the fill color tinted by the note's opacity. The corner radius is set
        // for cards only, and the theme follows the palette's DarkInk.
        Background = new SolidColorBrush( palette.WithTintAlpha( fill, Note.Opacity ) );
        var (strokeBrush, strokeThickness) = palette.CreateStrokeBrush( fill );
        BorderBrush = strokeBrush; BorderThickness = new Thickness( strokeThickness );
        if ( IsCard ) CornerRadius = new CornerRadius( palette.Radius );
        RequestedTheme = palette.DarkInk ? ElementTheme.Dark : ElementTheme.Light;
        EnsureSurfaceLayer();
        // Raised after the surface layer is rebuilt. The pill uses the fill scaled by 0.9, and the
        // privacy cover uses the plain fill.
        AppearanceChanged?.Invoke();
        _pill.Background = new SolidColorBrush( UiHelpers.ScaleColor( fill, 0.9 ) );
        _privacyCover.Background = new SolidColorBrush( fill );
    }
    public event Action? AppearanceChanged;

    void EnsureSurfaceLayer ()
    {
        // Created only once, as the first child, so it sits under the other children. It spans six
        // rows, takes no hits and subscribes to SizeChanged once.
        if ( _surface is null )
        {
            _surface = new Border { IsHitTestVisible = false };
            Grid.SetRowSpan( _surface, 6 );
            Children.Insert( 0, _surface );
            SizeChanged += OnSurfaceSizeChanged;
        }
        // The paper texture is rebuilt at the current size and color on every call.
        _surface.Child = ColorPalette.Current.BuildPaperTexture( new Windows.Foundation.Size( ActualWidth, ActualHeight ), FillColor );
    }

    static string NextCycleColor ( string current )
    {
        // An empty cycle list falls back to "Yellow". The names are resolved through the palette
        // before matching.
        List<string> source = Prefs.Current.CycleColors.Count <= 0 ? new List<string> { "Yellow" } : Prefs.Current.CycleColors;
        var colors = source.Select( ColorPalette.Current.Resolve ).ToList();
        // Matching ignores case. An unmatched color gives -1, so (−1+1)%n selects the first color.
        // Example: [A,B,C] with C gives index 2, then 0, which is A.
        int index = colors.FindIndex( c => string.Equals( c, current, StringComparison.OrdinalIgnoreCase ) );
        return colors[( index + 1 ) % colors.Count];
    }

    /// <summary>
    /// Uses the note's text color when set, else the preferred default, and passes the palette ink
    /// color as the second argument.
    /// </summary>
    Color InkColor => UiHelpers.ParseHexColor( Note.TextColorHex ?? Prefs.Current.DefaultTextColor, ColorPalette.Current.InkColor );

    void UpdatePillText ()
    {
        // Checked in order: needs a home, board only, anchorless, then the bound app or browser
        // host.
        if ( Note.NeedsHome )
        {
            // The trailing backslash is trimmed so GetFileName returns the last folder name.
            // Example: "C:\Docs\Plans\" gives "Plans".
            _pillText.Text = Note.FileGone
                ? Loc.Localize( "Pill.CheckBase", System.IO.Path.GetFileName( Note.DocumentPath.TrimEnd( '\\' ) ) )
                : Loc.Localize( "BarControl.CheckList" );
        }
        else if ( Note.BoardOnly )
            _pillText.Text = Loc.Localize( "Pill.Server" );
        else if ( Note.Anchorless )
            _pillText.Text = Note.FloatOnTop
                ? Loc.Localize( "Pill.FloatingOnTop" )
                : Loc.Localize( "Slides.DesktopTile.Title" );
        else
            _pillText.Text = Note.IsBrowser ? BrowserUrlReader.ExtractHost( Note.Url ) ?? Note.AppName : Note.AppName;
        // Anchorless or homeless notes get a tooltip only on cards; others get none. App-scoped
        // notes name only the app, and bound ones name the app and the bound title.
        ToolTipService.SetToolTip( _pill, Note.Anchorless || Note.Homeless
            ? ( IsCard ? Loc.Localize( "Note.Pin.NoCampLine" ) : null )
            : Note.AppScoped ? Loc.Localize( "Pill.ScopedTip", Note.AppName )
            : Loc.Localize( "Pill.BoundTip", Note.AppName, Note.BoundTitle ) );
    }
}
