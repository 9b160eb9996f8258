/*
 * Holds the controls of a note card, a Grid subclass bound to one Note, and works out how short
 * the card can get while staying usable. MinUsefulHeight adds the heights of the toolbar, title
 * row, format bar and footer, then adds the fixed OneLine allowance. VisibleHeight supplies each
 * of those heights and counts any part that is absent or hidden as zero.
 */
using System;
using System.Collections.Generic;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Shell;
using TackNote;

namespace Board
{
    internal sealed partial class NoteCard : Grid
    {
        private readonly INoteActions _host;
        private readonly Grid _toolbar;
        private readonly ToggleButton _tabNotes;
        private readonly ToggleButton _tabTodo;
        private readonly ToggleButton _tabSplit;
        private readonly ToggleButton _tabSketch;
        private readonly Button _colorButton;
        private readonly Button _bellButton;
        private readonly Button _lockButton;
        private readonly Button _folderButton;
        private readonly Button _micButton;
        private readonly Button _captureButton;
        private readonly ScrollViewer _media;
        /// <summary>
        /// Unlike the readonly toolbar and format bar, these two are not readonly and may still be
        /// null when MinUsefulHeight is read; VisibleHeight tolerates that.
        /// </summary>
        private FrameworkElement _titleRowEl;
        private FrameworkElement _footerEl;
        private bool _mediaHasItems;
        /// <summary>
        /// A fixed allowance that MinUsefulHeight adds on top of the visible chrome heights; it is
        /// public, so code outside the card can use the same value.
        /// </summary>
        public const double OneLine = 24d;
        private DispatcherQueueTimer _recordTimer;
        private readonly ToggleButton _formatButton;
        private readonly TextBox _titleBox;
        private readonly Border _pill;
        private readonly TextBlock _pillText;
        private readonly StackPanel _formatBar;
        private readonly ComboBox _fontBox;
        private readonly ComboBox _sizeBox;
        private readonly Button _smaller;
        private readonly Button _bigger;
        private readonly Grid _content;
        private readonly RichEditBox _body;
        private readonly RichTextBlock _md;
        private readonly ChecklistView _checklist;
        private readonly SketchPad _sketch;
        private readonly Button _flagButton;
        private readonly Button _reminderChip;
        private readonly TextBlock _footerInfo;
        private readonly Border _privacyCover;
        private bool _loading;
        private bool _rich;
        private bool _compact;
        private Button _moreButton;
        private Button _deleteButton;
        private Button _minimizeTourTarget;
        private Grid _titleRow;
        private string _lastRtf;
        private bool _repairPending;
        private const string Bullet = "• ";
        private Border _surface;
        private TextBlock _recordingLabel;
        private DispatcherQueueTimer _playTimer;
        private bool _recording;

        public Note Note
        {
            get;
        }

        public bool IsCard
        {
            get;
        }

        public double MinUsefulHeight
        {
            get
            {
                // Example: toolbar 40, title row 32, format bar collapsed (0), footer 28 gives 40
                // + 32 + 0 + 28 + 24 = 124.
                return VisibleHeight(_toolbar) + VisibleHeight(_titleRowEl) + VisibleHeight(_formatBar) + VisibleHeight(_footerEl) + OneLine;
            }
        }

        private static double VisibleHeight(FrameworkElement element)
        {
            // Null, Collapsed or otherwise not Visible parts count as 0, so hiding the format bar
            // or footer lowers the minimum.
            if (element == null || element.Visibility != Visibility.Visible)
            {
                return 0d;
            }
            return element.ActualHeight;
        }
    }
}
