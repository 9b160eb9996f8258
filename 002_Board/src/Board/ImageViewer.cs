using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Shell;
using TackNote;
using Windows.Foundation;
using Windows.Graphics;
using Windows.Storage.Streams;
using Windows.System;
using Windows.UI;
using WinRT.Interop;

namespace Board;

/// <summary>
/// Full-size viewer for stored note images: shrink-to-fit, zoom, ◀ ▶ arrow keys to flip through the note's
/// pictures, plus copy-to-clipboard and open buttons. Only one viewer is open at a time — opening another one
/// replaces it.
/// </summary>
internal sealed class ImageViewer
{
    /// <summary>The single open viewer, if any (so a private note's switch can update its title & screen protection).</summary>
    private static ImageViewer? _open;

    private readonly Window _window;
    private readonly Image _image;
    private readonly ScrollViewer _scroll;
    private readonly TextBlock _count;
    private readonly Button _prev;
    private readonly Button _next;
    private readonly List<NoteImage> _images;
    private readonly Note _note;
    private int _index;
    private int _pixelW;
    private int _pixelH;
    private readonly nint _hwnd;

    private bool IsPrivate => _note.IsPrivate;

    /// <summary>Opens the note's images viewer, starting at <paramref name="start"/>, closing any viewer that is
    /// already open; does nothing while the note is locked.</summary>
    public static void Show(Note note, NoteImage start)
    {
        if (AppLock.IsNoteLocked(note)) return;
        _open?._window.Close();
        _open = new ImageViewer(note, start);
    }

    /// <summary>Re-applies screen-capture protection and the title to the open viewer, or closes it if its note is
    /// locked.</summary>
    public static void Refresh()
    {
        var viewer = _open;
        if (viewer is null) return;
        if (AppLock.IsNoteLocked(viewer._note)) { viewer._window.Close(); return; }
        CaptureProtection.SetCaptureExcluded(viewer._hwnd, viewer.IsPrivate);
        // A private note's title is replaced with the generic one, so it never appears in the
        // window caption; a note that is no longer private gets its own title back.
        viewer._window.Title = viewer.IsPrivate || string.IsNullOrWhiteSpace(viewer._note.Title) ? Loc.Localize("Image — tack note") : Loc.Localize("{0} — tack note", viewer._note.Title.Trim());
    }

    private ImageViewer(Note note, NoteImage start)
    {
        _images = note.Images.ToList();
        _note = note;
        // FindIndex returns -1 when the start image is no longer in the note's list, so the viewer
        // falls back to the first picture.
        _index = Math.Max(0, _images.FindIndex(i => i.Id == start.Id));
        _window = new Window
        {
            Title = note.IsPrivate || string.IsNullOrWhiteSpace(note.Title) ? Loc.Localize("Image — tack note") : Loc.Localize("{0} — tack note", note.Title.Trim()),
        };
        _window.AppWindow.SetIcon(Path.Combine(AppContext.BaseDirectory, "TackNote.ico"));
        _hwnd = WindowNative.GetWindowHandle(_window);
        CaptureProtection.SetCaptureExcluded(_hwnd, note.IsPrivate);

        // Fill works here because Fit sets Width and Height to the picture's own aspect ratio, so
        // nothing is distorted.
        _image = new Image { Stretch = Stretch.Fill };

        _scroll = new ScrollViewer
        {
            Content = _image,
            ZoomMode = ZoomMode.Enabled,
            MinZoomFactor = 0.2f,
            MaxZoomFactor = 8f,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            HorizontalScrollMode = ScrollMode.Auto,
            VerticalScrollMode = ScrollMode.Auto,
        };

        _count = new TextBlock { Foreground = new SolidColorBrush(Microsoft.UI.Colors.White), Opacity = 0.75, VerticalAlignment = VerticalAlignment.Center };
        _prev = NavButton(UiHelpers.IconBack, Loc.Localize("Previous picture"), -1);
        _next = NavButton(UiHelpers.IconForward, Loc.Localize("Next picture"), +1);

        var copy = new Button { Content = Loc.Localize("Copy") };
        copy.Click += async (_, _) =>
        {
            // The note may have been locked while the window stayed open, so the lock is checked
            // again before its image goes to the clipboard.
            if (AppLock.IsNoteLocked(_note)) { _window.Close(); return; }
            var file = await ImageHelper.OpenImageStreamAsync(ProjectFiles.ImagesDir, _images[_index].Filename);
            if (file is null) return;
            var package = new Windows.ApplicationModel.DataTransfer.DataPackage();
            package.SetBitmap(RandomAccessStreamReference.CreateFromStream(file));
            ClipboardHelper.CopyToClipboard(package, IsPrivate);
        };

        var bottom = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            Padding = new Thickness(12, 8, 12, 8),
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        bottom.Children.Add(_prev);
        bottom.Children.Add(_count);
        bottom.Children.Add(_next);
        bottom.Children.Add(copy);
        // Private notes get no Open button, because it writes the picture to a temp file and hands
        // it to another app.
        if (!IsPrivate)
        {
            var openExt = new Button { Content = Loc.Localize("Open") };
            ToolTipService.SetToolTip(openExt, Loc.Localize("Open this image in the default app"));
            openExt.Click += (_, _) =>
            {
                // The note may have been made private while the window stayed open.
                if (IsPrivate) return;
                var original = ImageHelper.SaveToTempFile(ProjectFiles.ImagesDir, _images[_index].Filename);
                if (original is not null)
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(original) { UseShellExecute = true });
            };
            bottom.Children.Add(openExt);
        }

        var root = UiHelpers.CreateRowGrid(new[] { UiHelpers.Star, UiHelpers.Auto });
        root.Background = new SolidColorBrush(Color.FromArgb(255, 26, 23, 20));
        root.RequestedTheme = ElementTheme.Dark;
        UiHelpers.AddToGrid(root, _scroll, 0, 0, 1, 1);
        UiHelpers.AddToGrid(root, bottom, 1, 0, 1, 1);
        // Focus the grid once the window content is loaded so the arrow-key handler sticks.
        root.Loaded += (_, _) => root.Focus(FocusState.Programmatic);

        root.KeyDown += (_, e) =>
        {
            if (e.Key == VirtualKey.Escape) _window.Close();
            else if (e.Key == VirtualKey.Left) NavigateBy(-1);
            else if (e.Key == VirtualKey.Right) NavigateBy(+1);
        };

        _window.Content = root;
        _window.Closed += (_, _) =>
        {
            // Only clears the slot if it still points at this viewer, so a late Closed event can't
            // forget a newer viewer opened by Show.
            if (ReferenceEquals(_open, this)) _open = null;
            _image.Source = null; // release the file handle
        };

        var area = DisplayArea.Primary.WorkArea;
        // The window takes three quarters of the work area, up to 1100×800, and is centred. A
        // 1920×1040 area gives 1100×780.
        int width = Math.Min(1100, area.Width * 3 / 4);
        int height = Math.Min(800, area.Height * 3 / 4);
        _window.AppWindow.MoveAndResize(new RectInt32(area.X + (area.Width - width) / 2, area.Y + (area.Height - height) / 2, width, height));
        _window.Activate();

        // Refits whenever the window resizes, and also on the first layout pass if the bitmap
        // loaded before the viewport had a size.
        _scroll.SizeChanged += (_, _) => Fit();
        _ = NavigateTo(_index);
    }

    /// <summary>Sizes the image to its pixel size at the window's scale and picks a fit-to-window zoom.</summary>
    private void Fit()
    {
        // Skipped until a bitmap has loaded and the viewport has been laid out. This prevents
        // dividing by a zero width.
        if (_pixelW <= 0 || _scroll.ViewportWidth <= 0) return;
        double scale = _window.Content?.XamlRoot?.RasterizationScale ?? 1; // the pixels the viewer renders at
        // Dividing by the rasterization scale makes zoom 1 show one image pixel per screen pixel.
        // At 150% scaling, a 1500 px image is 1000 units wide.
        _image.Width = _pixelW / scale;
        _image.Height = _pixelH / scale;
        // The fit zoom is capped at 1, so small pictures stay at native size and only larger ones
        // shrink. For example, a 4000 px wide picture at scale 2 is 2000 units wide; in a
        // 1000-unit viewport that gives a zoom of 0.5.
        float fit = (float)Math.Min(1d, Math.Min(_scroll.ViewportWidth / _image.Width, _scroll.ViewportHeight / _image.Height));
        // The zoom is kept at or above MinZoomFactor, which the ScrollViewer requires for
        // ChangeView.
        _scroll.ChangeView(0d, 0d, Math.Max(_scroll.MinZoomFactor, fit), true);
    }

    private Button NavButton(string glyph, string tooltip, int step)
    {
        var button = new Button
        {
            Content = new FontIcon { Glyph = glyph, FontFamily = UiHelpers.IconFont, FontSize = 14 },
        };
        ToolTipService.SetToolTip(button, tooltip);
        button.Click += (_, _) => NavigateBy(step);
        return button;
    }

    private void NavigateBy(int step)
    {
        // With zero or one picture there is nothing to flip to, and the modulo below would divide
        // by zero on an empty list.
        if (_images.Count < 2) return;
        // Adding Count keeps the left operand non-negative for a step of -1, so going back from
        // the first picture wraps to the last: with 3 images, (0 - 1 + 3) % 3 = 2.
        _index = (_index + step + _images.Count) % _images.Count;
        _ = NavigateTo(_index);
    }

    private async Task NavigateTo(int index)
    {
        bool canFlip = _images.Count > 1;
        // The arrows and counter are shown only when there is more than one picture to flip
        // through.
        _prev.Visibility = _next.Visibility = _count.Visibility = canFlip ? Visibility.Visible : Visibility.Collapsed;
        _count.Text = Loc.Localize("{0} / {1}", index + 1, _images.Count);
        if (_images.Count == 0) return;

        using var file = await ImageHelper.OpenImageStreamAsync(ProjectFiles.ImagesDir, _images[_index].Filename);
        if (file is null)
        {
            // The counter is forced visible so the error shows even for a single picture.
            _count.Visibility = Visibility.Visible;
            _count.Text = Loc.Localize("Couldn't load the image");
            return;
        }
        var bitmap = new BitmapImage();
        await bitmap.SetSourceAsync(file);
        _image.Source = bitmap;
        _pixelW = bitmap.PixelWidth;
        _pixelH = bitmap.PixelHeight;
        Fit();
    }
}
