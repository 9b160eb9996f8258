/*
 * Builds a window in code that shows the license status and lets the user activate a key, free a
 * seat when the key is full, deactivate, or check in. The constructor creates every control, sizes
 * and centers the window, subscribes Refresh to Licensing.Changed and draws once. Refresh posts
 * RefreshUi to the window's dispatcher queue, so the status text and button visibility are rebuilt
 * on the window's thread whichever thread raises Changed. Each action handler shows progress in
 * the message line, then awaits Licensing and shows its result. Closing the window sets the flag
 * behind IsOpen and removes the Changed subscription.
 */
using System.Diagnostics;
using App.Resources;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Shell;
using TackNote;
using Windows.Graphics;
using WinRT.Interop;
using Controls = Microsoft.UI.Xaml.Controls;
using Path_ = System.IO.Path;

namespace Board;

/// <summary>
/// License status, activation, and deactivation.
/// </summary>
internal sealed class ActivationWindow
{
    readonly Window _window;
    readonly nint _hwnd;

    readonly TextBlock _status, _message;
    readonly TextBox _key;
    readonly Controls.Button _activate, _deactivate, _checkIn;
    /// <summary>
    /// Set only by the Closed handler, so IsOpen turns false once and stays false for this
    /// instance.
    /// </summary>
    bool _closed;

    public bool IsOpen => !_closed;

    public ActivationWindow()
    {
        _status = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 14 };
        _key = new TextBox
        {
            PlaceholderText = LicenseStrings.KeyPlaceholder,
            FontFamily = new Microsoft.UI.Xaml.Media.FontFamily(
                "Consolas, Cascadia Mono, Lucida Console, Courier New"),
            TextWrapping = TextWrapping.Wrap,
            AcceptsReturn = false,
        };
        _message = new TextBlock { TextWrapping = TextWrapping.Wrap, FontSize = 12 };
        _activate = new Controls.Button { Content = Loc.Localize(LicenseStrings.Activate), MinWidth = 110 };
        _deactivate = new Controls.Button { Content = Loc.Localize(LicenseStrings.DeactivateUnlock) };
        _checkIn = new Controls.Button { Content = Loc.Localize(LicenseStrings.CheckInNow) };

        _window = new Window { Title = Loc.Localize(LicenseStrings.Title) };
        _hwnd = WindowNative.GetWindowHandle(_window);
        _window.AppWindow.SetIcon(Path_.Combine(AppContext.BaseDirectory, StringTable.CachedString318()));
        // Removing the handler on close stops Licensing.Changed from keeping this closed window
        // alive and from queuing refreshes to it.
        _window.Closed += (_, _) => { _closed = true; Licensing.Changed -= Refresh; };

        _activate.Style = (Microsoft.UI.Xaml.Style)Microsoft.UI.Xaml.Application.Current.Resources[
            "AccentButtonStyle"];
        // Null means no seat is being replaced; only the seat-picker retry in DoActivate passes a
        // seat id.
        _activate.Click += async (_, __) => await DoActivate(null);

        var purchase = new Controls.Button { Content = Loc.Localize(LicenseStrings.PurchaseOnline) };
        purchase.Click += (_, __) => Process.Start(new ProcessStartInfo(
            Licensing.BuyUrl) { UseShellExecute = true });
        _deactivate.Click += async (_, __) => await DoDeactivate();
        _checkIn.Click += async (_, __) => await DoCheckIn();

        var frame = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            HorizontalAlignment = HorizontalAlignment.Right,
            Children = { purchase, _activate },
        };

        var root = new StackPanel
        {
            Spacing = 14,
            Padding = new Microsoft.UI.Xaml.Thickness(24),
            Children =
            {
                new TextBlock { Text = Loc.Localize(LicenseStrings.Title), FontSize = 20, FontWeight = Microsoft.UI.Text.FontWeights.SemiBold },
                _status,
                new TextBlock
                {
                    Text = Loc.Localize(LicenseStrings.EnterKeyHint),
                    TextWrapping = TextWrapping.Wrap, FontSize = 13, Opacity = 0.75,
                },
                _key,
                frame,
                _message,
                _checkIn,
                _deactivate,
            },
        };

        _window.Content = new ScrollViewer
        {
            Content = root,
            Background = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.White),
            RequestedTheme = ElementTheme.Light,
            FlowDirection = Loc.Flow,
        };

        // The 520 by 460 size is scaled to physical pixels and centered on the primary work area;
        // at scale 1.5 on a 1920x1040 work area at the origin, w is 780, h is 690 and the window
        // lands at (570, 175).
        var scale = WindowInterop.GetDpiScale(_hwnd);
        var work = DisplayArea.Primary.WorkArea;
        var w = (int)(520 * scale);
        var h = (int)(460 * scale);
        _window.AppWindow.MoveAndResize(new RectInt32(
            work.X + (work.Width - w) / 2, work.Y + (work.Height - h) / 2, w, h));

        Licensing.Changed += Refresh;
        // Draws the initial state; later redraws follow Licensing.Changed.
        Refresh();
    }

    public void BringToFront()
    {
        _window.Activate();
        WindowInterop.ForceForeground(_hwnd);
    }

    /// <summary>
    /// RefreshUi is queued rather than run in place, so it runs on the window's dispatcher thread.
    /// </summary>
    void Refresh() => _window.DispatcherQueue.TryEnqueue(RefreshUi);

    void RefreshUi()
    {
        // The check-in button is shown only when the current standing asks for a check-in.
        var standing = Licensing.CheckInStanding;
        _checkIn.Visibility = standing.Wanted
            ? Microsoft.UI.Xaml.Visibility.Visible
            : Microsoft.UI.Xaml.Visibility.Collapsed;

        switch (Licensing.Status)
        {
            case Licensing.LicenseStatus.Licensed:
                // A DueSoon standing with DaysLeft of 1 or less, including zero or negative
                // values, shows the tomorrow text; DaysLeft 5 fills the plural template with 5;
                // any other standing shows plain Licensed.
                _status.Text = standing.Kind == Licensing.StandingKind.DueSoon
                    ? standing.DaysLeft <= 1
                        ? Loc.Localize(LicenseStrings.FreshCheckInTomorrow)
                        : Loc.Plural(LicenseStrings.FreshCheckInTemplate, standing.DaysLeft)
                    : Loc.Localize(LicenseStrings.Licensed);
                break;
            // Expired matches here only with a Lapsed standing; Expired with any other standing
            // falls to default, which picks its text by whether a key is saved.
            case Licensing.LicenseStatus.Expired when standing.Kind == Licensing.StandingKind.Lapsed:
                _status.Text = Loc.Localize(LicenseStrings.TrialEnded);
                break;
            case Licensing.LicenseStatus.Trial:
                var left = Licensing.TrialDaysLeft;
                _status.Text = Loc.Plural(LicenseStrings.TrialStatusTemplate, left);
                break;
            default:
                _status.Text = Licensing.LicenseKey == null
                    ? Loc.Localize(LicenseStrings.NoLicense)
                    : Loc.Localize(LicenseStrings.LicenseSaved);
                break;
        }
        _deactivate.Visibility = Licensing.LicenseKey == null
            ? Microsoft.UI.Xaml.Visibility.Collapsed
            : Microsoft.UI.Xaml.Visibility.Visible;
    }

    async System.Threading.Tasks.Task DoActivate(string? replacing)
    {
        // Disabling the button keeps a second click from starting another activation while this
        // one runs; it is enabled again before any result is shown.
        _activate.IsEnabled = false;
        _message.Text = Loc.Localize(LicenseStrings.Activating);
        var result = await Licensing.ActivateAsync(_key.Text, replacing);
        _activate.IsEnabled = true;
        _message.Text = result.Message;
        // Success, or a failure without a seat list, ends here with the result message left in
        // place.
        if (result.Ok || result.Seats == null || result.Seats.Count == 0) return;

        // This key is full on seats. Offer to free one and try again.
        var pick = await DialogPrompts.ChoicePrompt(
            Loc.Localize(LicenseStrings.FullTitle),
            Loc.Localize(LicenseStrings.FreeUpOne),
            result.Seats.Select(s => s.LastSeen is { } t
                ? Loc.Localize(LicenseStrings.LastSeenTemplate, new object[] { s.Name, UiHelpers.FormatDate(t.ToLocalTime()) })
                : s.Name).ToArray(),
            false);
        // Item1 is an index into Seats in the same order as the labels. The retry passes that
        // seat's Id as the one to replace, and a retry that is still full offers the picker again.
        // A cancelled pick ends without a retry.
        if (pick is { } choice)
            await DoActivate(result.Seats[choice.Item1].Id);
    }

    async System.Threading.Tasks.Task DoDeactivate()
    {
        // A declined confirmation returns before anything changes.
        if (!await DialogPrompts.ConfirmPrompt(
                Loc.Localize(LicenseStrings.DeactivateTitle),
                Loc.Localize(LicenseStrings.DeactivateConfirm),
                Loc.Localize(LicenseStrings.DeactivateConfirmButton)))
            return;
        await Licensing.SyncStoreAsync();
        // The deactivated message is set only after SyncStoreAsync completes.
        _message.Text = Loc.Localize(LicenseStrings.Deactivated);
    }

    async System.Threading.Tasks.Task DoCheckIn()
    {
        _checkIn.IsEnabled = false;
        _message.Text = Loc.Localize(LicenseStrings.CheckingIn);
        var result = await Licensing.CheckClockAsync();
        _checkIn.IsEnabled = true;
        // Ok shows the licensed text, ClockWrong the clock message, and any other result the
        // no-license text.
        _message.Text = result switch
        {
            Licensing.ClockCheckResult.Ok => Loc.Localize(LicenseStrings.Licensed),
            Licensing.ClockCheckResult.ClockWrong => Loc.Localize(LicenseStrings.FreshClockWrong),
            _ => Loc.Localize(LicenseStrings.FreshNoLicense),
        };
        // Redraws after the check-in, so the status text and check-in button match the new
        // standing.
        Refresh();
    }
}
