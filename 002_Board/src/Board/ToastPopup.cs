using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Windows.Graphics;
using WinRT.Interop;
using Loc = TackNote.Loc;

namespace Board;

/// <summary>
/// Toast that floats up at the bottom-centre over everything. A warm near-black
/// capsule with white text stays readable whatever colour is behind it.
/// Auto-dismisses after 6 seconds by default. One alert at a time — a new one
/// replaces the old.
/// </summary>
internal static class ToastPopup
{
    /// <summary>
    /// The button is added only when both a label and a handler are given; either missing gives a
    /// plain message with no action.
    /// </summary>
    public static void Show(string message, string? action, Action? then, int seconds = 6)
        => ShowWithActions(message, action != null && then != null ? new[] { (action, then) } : Array.Empty<(string, Action)>(), seconds);

    // One alert floats at a time.
    public static void ShowWithActions(string message, (string Label, Action Then)[] actions, int seconds)
    {
        // Closing the previous toast first keeps the one-at-a-time rule; its Closed handler clears
        // _current only when it still points at that window, so the assignment below is not
        // undone.
        _current?.Close();

        var window = new Window { Title = "TackNote Alert" };
        _current = window;

        var appWindow = window.AppWindow;
        var presenter = OverlappedPresenter.Create();
        presenter.SetBorderAndTitleBar(false, false);
        presenter.IsAlwaysOnTop = true;
        presenter.IsResizable = false;
        presenter.IsMaximizable = false;
        presenter.IsMinimizable = false;
        appWindow.SetPresenter(presenter);
        appWindow.IsShownInSwitchers = false;

        // Two or more actions make a block: the message above, the buttons below it.
        // Otherwise a tight single-row capsule with the message and its button side by side.
        bool blockLayout = actions.Length > 1;
        var row = new StackPanel { Orientation = Orientation.Horizontal,
            Spacing = blockLayout ? 6 : 14, VerticalAlignment = VerticalAlignment.Center,
            Padding = blockLayout ? new Thickness(0) : new Thickness(18, 0, 10, 0) };
        // Caption widths: Latin ~8px/char in the message, ~10 on a button; CJK ~15 / ~17.
        double Wide(char c) => c < 0x1100 || char.IsSurrogate(c) ? 8 : 15;
        double textWidth = message.Sum(Wide);
        // Each button adds 24px of padding plus its caption; one 24 is taken back so that, for
        // example, "Undo" alone is 24 + 4*10 - 24 = 40px wide.
        double wanted = actions.Sum(a => 24 + a.Item1.Sum(c => c >= 0x1100 ? 17d : 10)) - (actions.Length != 0 ? 24 : 0);
        // The message is plain text.
        var msg = new TextBlock { Text = message,
            Foreground = new SolidColorBrush(Colors.White), VerticalAlignment = VerticalAlignment.Center,
            FontSize = 14, TextWrapping = TextWrapping.Wrap };
        if (!blockLayout) row.Children.Add(msg);

        // The first action in gold, the rest in grey.
        foreach (var (label, handler) in actions)
        {
            // In the single-row layout the message is already child 0, so the first button is the
            // one that arrives at index 1; in the block layout it arrives at index 0.
            var primary = row.Children.Count == (blockLayout ? 0 : 1);
            var b = new Button { Content = label,
                Foreground = new SolidColorBrush(primary ? Windows.UI.Color.FromArgb(255, 255, 216, 77)
                                                         : Windows.UI.Color.FromArgb(255, 216, 210, 200)),
                Background = new SolidColorBrush(Colors.Transparent),
                BorderThickness = new Thickness(0),
                FontWeight = primary ? FontWeights.SemiBold : FontWeights.Normal };
            // Running the handler before Close lets it act while the toast still exists; the
            // window then closes, and its Closed handler stops the timer.
            b.Click += (_, _) => { handler(); window.Close(); };
            row.Children.Add(b);
        }
        UIElement body = row;
        if (blockLayout)
        {
            row.HorizontalAlignment = HorizontalAlignment.Right;
            var block = new StackPanel { Spacing = 6, Padding = new Thickness(18, 14, 10, 8),
                VerticalAlignment = VerticalAlignment.Center };
            block.Children.Add(msg);
            block.Children.Add(row);
            body = block;
        }
        window.Content = new Grid { Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 42, 39, 36)),
            Children = { body }, RequestedTheme = ElementTheme.Dark,
            FlowDirection = Loc.Flow };

        var wa = DisplayArea.Primary.WorkArea;
        double scale = WindowInterop.GetDpiScale(WindowNative.GetWindowHandle(window));
        double screen = wa.Width / scale - 120;
        if (blockLayout)
        {
            // Size to fit the message and the action row, and nothing beyond the screen.
            // Never narrower than 360px of message.
            double width = Math.Min(screen, Math.Max(Math.Min(620, Math.Max(textWidth, 360) + 36), wanted + 40));
            msg.MaxWidth = width - 36;
            // Line count is estimated from the character widths, not measured, so a height of 70px
            // plus 20px per line only approximates the wrapped text.
            int lines = (int)Math.Ceiling(textWidth / (width - 36));
            // Sizes are worked out in device-independent pixels and multiplied by the display
            // scale, because MoveAndResize takes physical pixels.
            int w = (int)(width * scale), h = (int)((70 + lines * 20) * scale);
            appWindow.MoveAndResize(new RectInt32(wa.X + (wa.Width - w) / 2,
                                                  wa.Y + wa.Height - h - (int)(28 * scale), w, h));
        }
        else
        {
            // A longer banner wraps onto more lines and widens up to the screen before it.
            double maxMessage = Math.Max(240, Math.Min(900, screen) - 60 - wanted);
            int lines = (int)Math.Ceiling(textWidth / maxMessage);
            msg.MaxWidth = maxMessage;
            // At least 260px wide; one line is 48px tall, and each extra line adds 20px.
            int w = (int)(Math.Max(260, 60 + Math.Min(textWidth, maxMessage) + wanted) * scale),
                h = (int)((48 + Math.Max(0, lines - 1) * 20) * scale);
            appWindow.MoveAndResize(new RectInt32(wa.X + (wa.Width - w) / 2,
                                                  wa.Y + wa.Height - h - (int)(28 * scale), w, h));
        }
        // Shown without activation so that the toast never takes focus from the window the user is
        // typing in.
        appWindow.Show(activateWindow: false);

        var timer = window.DispatcherQueue.CreateTimer();
        timer.Interval = TimeSpan.FromSeconds(seconds);
        timer.IsRepeating = false;
        timer.Tick += (_, _) => window.Close();
        timer.Start();
        // The timer is stopped on every close path (button, timeout or replacement), so a late
        // tick never closes an already closed window.
        window.Closed += (_, _) => { timer.Stop(); if (_current == window) _current = null; };
    }

    private static Window? _current; // the one alert on screen
}
